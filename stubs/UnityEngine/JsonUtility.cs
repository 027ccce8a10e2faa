// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>
    /// JSON of an object's serialized fields (public, not [NonSerialized]; no properties), numbers as numbers and
    /// NaN or infinities as strings. Read objects are made with their parameterless constructor, or without
    /// running one when they have none.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = Options(false);
        static readonly JsonSerializerOptions pretty = Options(true);

        static JsonSerializerOptions Options(bool prettyPrint)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FieldsOnly);
            JsonSerializerOptions options = new JsonSerializerOptions();
            options.IncludeFields = true;
            options.WriteIndented = prettyPrint;
            options.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals;
            options.TypeInfoResolver = resolver;
            return options;
        }

        static void FieldsOnly(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
            {
                FieldInfo field = typeInfo.Properties[i].AttributeProvider as FieldInfo;
                if (field == null || !Serialization.IsSerialized(field))
                {
                    typeInfo.Properties.RemoveAt(i);
                }
            }
            Type type = typeInfo.Type;
            if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null)
            {
                typeInfo.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, compact);
        }
    }
}
