// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Per-renderer property overrides, kept per property id.</summary>
    public sealed class MaterialPropertyBlock
    {
        /// <summary>
        /// Unlike Unity's MaterialPropertyBlock, this stub has only these setters and GetFloat,
        /// with no Clear, isEmpty, GetColor or GetTexture.
        /// </summary>
        internal readonly PropertySheet sheet = new PropertySheet();

        public void SetFloat(string name, float value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            sheet.Set(nameID, value);
        }

        public float GetFloat(string name)
        {
            return sheet.Get<float>(Shader.PropertyToID(name));
        }

        public void SetColor(string name, Color value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            sheet.Set(nameID, value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            sheet.Set(nameID, value);
        }
    }

    /// <summary>Property values by id, shared by Material and MaterialPropertyBlock (not Unity API).
    /// Serializable so that Instantiate copies it instead of sharing it.</summary>
    [Serializable]
    internal sealed class PropertySheet
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal void Set(int id, object value)
        {
            values[id] = value;
        }

        internal T Get<T>(int id)
        {
            object value;
            if (values.TryGetValue(id, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        internal bool Has(int id)
        {
            return values.ContainsKey(id);
        }

        internal bool TryGet(int id, out object value)
        {
            return values.TryGetValue(id, out value);
        }

        internal void CopyFrom(PropertySheet other)
        {
            values.Clear();
            foreach (KeyValuePair<int, object> pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }
    }
}
