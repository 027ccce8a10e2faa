// Stand-in for the Unity engine (UnityEngine.SceneManagement), written for this game's calls.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        internal class SceneInfo
        {
            public int handle;
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        class LoadRequest
        {
            public string name;
            public int buildIndex;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        internal const int DontDestroyHandle = -1;

        static readonly List<string> buildScenes = new List<string>();
        static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        static readonly List<SceneInfo> loadedOrder = new List<SceneInfo>();
        static readonly List<LoadRequest> requests = new List<LoadRequest>();
        static readonly List<LoadRequest> asyncRequests = new List<LoadRequest>();
        static int nextHandle = 1;
        static int activeHandle;
        static int loadingHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            ResetState();
        }

        internal static void ResetState()
        {
            scenes.Clear();
            loadedOrder.Clear();
            requests.Clear();
            asyncRequests.Clear();
            nextHandle = 1;
            loadingHandle = 0;
            sceneLoaded = null;
            if (buildScenes.Count == 0)
            {
                buildScenes.Add("Main");
            }
            SceneInfo first = NewScene(buildScenes[0], 0);
            first.loaded = true;
            loadedOrder.Add(first);
            activeHandle = first.handle;
        }

        internal static void SetBuildScenes(string[] names)
        {
            buildScenes.Clear();
            buildScenes.AddRange(names);
            SceneInfo active;
            if (buildScenes.Count > 0 && scenes.TryGetValue(activeHandle, out active) && active.buildIndex == 0)
            {
                active.name = buildScenes[0];
            }
        }

        static SceneInfo NewScene(string name, int buildIndex)
        {
            SceneInfo info = new SceneInfo { handle = nextHandle++, name = name, buildIndex = buildIndex };
            scenes[info.handle] = info;
            return info;
        }

        internal static SceneInfo Info(int handle)
        {
            SceneInfo info;
            if (handle == DontDestroyHandle)
            {
                return new SceneInfo { handle = DontDestroyHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            }
            return scenes.TryGetValue(handle, out info) ? info : null;
        }

        internal static int CurrentHandle
        {
            get { return loadingHandle != 0 ? loadingHandle : activeHandle; }
        }

        static int IndexOf(string name)
        {
            for (int i = 0; i < buildScenes.Count; i++)
            {
                if (buildScenes[i] == name || System.IO.Path.GetFileNameWithoutExtension(buildScenes[i]) == name)
                {
                    return i;
                }
            }
            // A name not in the build list is appended here and then loads like any other; Unity
            // instead refuses a scene that is missing from the build settings and logs an error.
            buildScenes.Add(name);
            return buildScenes.Count - 1;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeHandle);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            requests.Add(new LoadRequest { name = sceneName, buildIndex = IndexOf(sceneName), mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadRequest r = new LoadRequest { name = sceneName, buildIndex = IndexOf(sceneName), mode = mode, op = new AsyncOperation() };
            // An async load is done on the next frame at the earliest, once activation is allowed;
            // in Unity, the number of frames a load takes is not fixed.
            r.op.completeFrame = Time.frameCount + 1;
            asyncRequests.Add(r);
            return r.op;
        }

        static void Unload(SceneInfo info)
        {
            PlayerLoopDriver.UnloadSceneObjects(info.handle, true);
            info.loaded = false;
            loadedOrder.Remove(info);
        }

        // Async loads whose frame has come join the end-of-frame loads (when activation is allowed).
        internal static void ProcessAsync()
        {
            foreach (LoadRequest r in asyncRequests.ToArray())
            {
                if (Time.frameCount >= r.op.completeFrame && r.op.allowSceneActivation)
                {
                    asyncRequests.Remove(r);
                    requests.Add(r);
                }
            }
        }

        internal static void ProcessLoads()
        {
            while (requests.Count > 0)
            {
                LoadRequest r = requests[0];
                requests.RemoveAt(0);
                Load(r);
            }
        }

        static void Load(LoadRequest r)
        {
            if (r.mode == LoadSceneMode.Single)
            {
                foreach (SceneInfo old in loadedOrder.ToArray())
                {
                    Unload(old);
                }
            }
            SceneInfo info = NewScene(r.name, r.buildIndex);
            info.loaded = true;
            loadedOrder.Add(info);
            Scene scene = new Scene(info.handle);
            if (r.mode == LoadSceneMode.Single)
            {
                activeHandle = info.handle;
                Time.MarkLevelLoad();
            }
            loadingHandle = info.handle;
            try
            {
                PlayerLoopDriver.RaiseBuildScene(scene);
            }
            finally
            {
                loadingHandle = 0;
            }
            if (r.op != null)
            {
                r.op.Complete();
            }
            if (sceneLoaded != null)
            {
                // As in the engine, a handler's exception is logged and the other handlers still run.
                foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                {
                    try
                    {
                        handler(scene, r.mode);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
