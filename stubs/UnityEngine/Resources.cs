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

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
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

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string prefix = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
            foreach (KeyValuePair<string, List<Object>> pair in assets)
            {
                if (pair.Key == path || pair.Key.StartsWith(prefix))
                {
                    foreach (Object o in pair.Value)
                    {
                        if (o && o is T)
                        {
                            found.Add((T)o);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            r.assetValue = Load(path, type);
            r.Complete();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object assetValue;

        public Object asset
        {
            get { return assetValue; }
        }
    }
}
