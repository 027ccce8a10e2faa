// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Per-renderer property overrides, kept per property id.</summary>
    public sealed class MaterialPropertyBlock
    {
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

        public float GetFloat(int nameID)
        {
            return sheet.Get<float>(nameID);
        }

        public void SetColor(string name, Color value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            sheet.Set(nameID, value);
        }

        public Color GetColor(string name)
        {
            return sheet.Get<Color>(Shader.PropertyToID(name));
        }

        public Color GetColor(int nameID)
        {
            return sheet.Get<Color>(nameID);
        }

        public void SetVector(string name, Vector4 value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            sheet.Set(nameID, value);
        }

        public Vector4 GetVector(string name)
        {
            return sheet.Get<Vector4>(Shader.PropertyToID(name));
        }

        public Vector4 GetVector(int nameID)
        {
            return sheet.Get<Vector4>(nameID);
        }

        public void SetTexture(string name, Texture value)
        {
            sheet.Set(Shader.PropertyToID(name), value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            sheet.Set(nameID, value);
        }

        public Texture GetTexture(string name)
        {
            return sheet.Get<Texture>(Shader.PropertyToID(name));
        }

        public Texture GetTexture(int nameID)
        {
            return sheet.Get<Texture>(nameID);
        }
    }

    /// <summary>Property values by id, shared by Material and MaterialPropertyBlock (not Unity API).
    /// Serializable so that Instantiate copies it instead of sharing it.</summary>
    [Serializable]
    internal sealed class PropertySheet
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal int Count
        {
            get { return values.Count; }
        }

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

        internal void Clear()
        {
            values.Clear();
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
