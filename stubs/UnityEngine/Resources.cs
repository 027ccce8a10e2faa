// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // There are no asset files: Load answers from what the host or a test registered with Register.
    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

        public static void Register(string path, Object asset)
        {
            List<Object> list;
            if (!assets.TryGetValue(path, out list))
            {
                list = new List<Object>();
                assets[path] = list;
            }
            list.Add(asset);
        }

        internal static void ResetState()
        {
            assets.Clear();
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            List<Object> list;
            if (path != null && assets.TryGetValue(path, out list))
            {
                foreach (Object o in list)
                {
                    if (o && systemTypeInstance.IsInstanceOfType(o))
                    {
                        return o;
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }
    }
}
