// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity's serializer gives a new script's serialized fields their defaults: strings, arrays and lists
    /// are empty, never null, and fields of [Serializable] classes hold a new instance. Internal to the stand-in.
    /// </summary>
    internal static class Serialization
    {
        /// <summary>
        /// A field the serializer keeps: public or [SerializeField], neither readonly nor [NonSerialized].
        /// </summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
        }

        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in Cloner.CopiedFields(target.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(target) != null)
                {
                    continue;
                }
                Type ft = f.FieldType;
                if (ft == typeof(string))
                {
                    f.SetValue(target, string.Empty);
                }
                else if (ft.IsArray && ft.GetArrayRank() == 1)
                {
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                {
                    f.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                    && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null && ft != target.GetType())
                {
                    object value = Activator.CreateInstance(ft);
                    f.SetValue(target, value);
                    FillDefaults(value, depth + 1);
                }
            }
        }
    }
}
