// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Instantiate: copies an object, its children and its components' fields, remapping references inside the copy.
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(object);
        }

        /// <summary>
        /// Gathers every instance field, public or private, serialized or not, of the type and its
        /// bases up to the engine classes, so a clone copies more than Unity's Instantiate, which
        /// copies only serialized fields and leaves the rest as the new object's constructor set
        /// them.
        /// </summary>
        internal static List<FieldInfo> CopiedFields(Type type)
        {
            List<FieldInfo> list;
            if (fieldCache.TryGetValue(type, out list))
            {
                return list;
            }
            list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!f.IsLiteral)
                    {
                        list.Add(f);
                    }
                }
            }
            fieldCache[type] = list;
            return list;
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3 position, Quaternion rotation, bool hasPose)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            if (srcGo is null && original is Component)
            {
                srcGo = ((Component)original).gameObject;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo is null)
            {
                Object copy = original.ShallowCopy();
                copy.NewIdentity();
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                ScriptableObject so = copy as ScriptableObject;
                if (!(so is null))
                {
                    PlayerLoopDriver.RegisterScriptable(so);
                    Messages.Invoke(so, "Awake", Messages.NoArgs, false);
                    Messages.Invoke(so, "OnEnable", Messages.NoArgs, false);
                }
                return copy;
            }

            List<GameObject> created = new List<GameObject>();
            GameObject clone = CloneTree(srcGo, map, created);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                else if (pair.Key is RectTransform)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = srcGo.name + "(Clone)";
            Transform ct = clone.transform;
            Transform st = srcGo.transform;
            if (hasPose)
            {
                ct.SetParentRaw(parent);
                ct.position = position;
                ct.rotation = rotation;
            }
            else if (parent is null)
            {
                ct.localPositionValue = st.position;
                ct.localRotationValue = st.rotation;
                ct.localScaleValue = st.lossyScale;
            }
            else if (worldSpace)
            {
                ct.SetParentRaw(parent);
                ct.position = st.position;
                ct.rotation = st.rotation;
            }
            else
            {
                ct.SetParentRaw(parent);
            }
            foreach (GameObject go in created)
            {
                go.constructing = false;
            }
            PlayerLoopDriver.ActivateTree(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> created)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform, true);
            created.Add(go);
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            go.hideFlags = src.hideFlags;
            go.activeFlag = src.activeFlag;
            go.transform.localPositionValue = src.transform.localPositionValue;
            go.transform.localRotationValue = src.transform.localRotationValue;
            go.transform.localScaleValue = src.transform.localScaleValue;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = Create(c.GetType());
                Behaviour b = copy as Behaviour;
                if (b != null)
                {
                    b.enabledFlag = ((Behaviour)c).enabledFlag;
                }
                map[c] = copy;
                go.AddClonedComponent(copy);
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.owner.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CloneTree(child.owner, map, created);
                childCopy.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static Component Create(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType || value is Delegate || value is Type)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                {
                    return array.Clone();
                }
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // The copy constructor gives a new dictionary holding the same keys and values,
                // not copies of them; Unity does not serialize dictionaries, so its clone keeps
                // the one the constructor made.
                object copy = Activator.CreateInstance(t, value);
                map[value] = copy;
                return copy;
            }
            if (t.IsSerializable && !(value is IEnumerable) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                // Registering the copy before filling its fields keeps shared and cyclic
                // references shared within the clone; Unity serializes such classes inline, so
                // each field referring to one object gets its own copy.
                map[value] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(Fields))
                    {
                        if (!f.IsLiteral)
                        {
                            f.SetValue(copy, CopyValue(f.GetValue(value), map));
                        }
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
