// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A named shader. Nothing is compiled; Find hands out one object per name, and the
    /// property-name/id table and the global values are kept here for materials and blocks.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly List<string> idNames = new List<string>();
        private static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            lock (found)
            {
                Shader shader;
                if (!found.TryGetValue(name, out shader) || shader == null)
                {
                    // Any non-empty name gets a shader here; Unity's Find returns null for a
                    // shader it cannot find.
                    shader = new Shader(name);
                    found[name] = shader;
                }
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            if (name == null)
            {
                name = string.Empty;
            }
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id))
                {
                    id = idNames.Count;
                    idNames.Add(name);
                    ids[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value)
        {
            SetGlobal(PropertyToID(name), value);
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            SetGlobal(PropertyToID(name), value);
        }

        private static void SetGlobal(int id, object value)
        {
            lock (globals)
            {
                globals[id] = value;
            }
        }
    }
}
