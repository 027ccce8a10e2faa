// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Not Unity API: the engine's player loop, run by the host and the tests.
    public static class PlayerLoopDriver
    {
        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
            public bool cancelled;
        }

        class DestroyEntry
        {
            public Object target;
            public float due;
        }

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<DestroyEntry> destroyQueue = new List<DestroyEntry>();

        // Raised while a scene loads (after the old scene's objects are gone, before sceneLoaded): lets the host build it.
        public static event Action<Scene> BuildScene;

        public static bool QuitRequested
        {
            get { return Application.quitRequested; }
        }

        public static bool HasQuit { get; private set; }

        public static void SetDataFolders(string dataPath, string persistentDataPath)
        {
            Application.dataPathValue = dataPath;
            Application.persistentDataPathValue = persistentDataPath;
            PlayerPrefs.Reload();
        }

        // A prefab asset: a GameObject outside the scene (no messages, not found by Find or FindObjectsOfType,
        // kept across scene loads) to give to Instantiate. Children parented under it are part of the asset.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(name, false, true);
            go.isPrefabAsset = true;
            go.constructing = false;
            if (components != null)
            {
                foreach (Type t in components)
                {
                    go.AddComponent(t);
                }
            }
            return go;
        }

        public static void SetBuildScenes(params string[] sceneNames)
        {
            SceneManager.SetBuildScenes(sceneNames);
        }

        public static int Run(int maxFrames, float deltaTime = 1f / 60f)
        {
            int frames = 0;
            while (frames < maxFrames && !HasQuit)
            {
                Frame(deltaTime);
                frames++;
            }
            return frames;
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            RunStarts();

            // fixed steps for the time that passed (at most a third of a second's worth, as the engine caps it)
            if (Time.timeValue - Time.fixedTimeValue > 1f / 3f)
            {
                // The catch-up limit for fixed steps is a fixed third of a second here, while
                // Unity takes it from Time.maximumDeltaTime, which defaults to that value but can
                // be set.
                Time.fixedTimeValue = Time.timeValue - 1f / 3f;
            }
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-5f)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                ForEachStarted("FixedUpdate");
                ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
                Time.inFixedStep = false;
            }

            ForEachStarted("Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.WaitKind.None);
            SendAnimatorIK();
            ForEachStarted("LateUpdate");
            SceneManager.ProcessAsync();
            ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
            ProcessDestroyQueue();
            SceneManager.ProcessLoads();
            // Only OnApplicationQuit is sent here, and PlayerPrefs are saved. Unity also shuts
            // down the scene's objects on quit, so their behaviours get OnDisable and OnDestroy as
            // well.
            if (Application.quitRequested && !HasQuit)
            {
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.destroyed)
                    {
                        Messages.Send(mb, "OnApplicationQuit");
                    }
                }
                PlayerPrefs.SaveIfChanged();
                HasQuit = true;
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parentRef is null)
                {
                    DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in scriptables.ToArray())
            {
                DestroyNow(so);
            }
            gameObjects.Clear();
            behaviours.Clear();
            scriptables.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            HasQuit = false;
            Application.ResetState();
            Time.ResetState();
            Input.ResetState();
            SceneManager.ResetState();
            Resources.ResetState();
            Screen.ResetState();
            PlayerPrefs.Reload();
        }

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static void RegisterScriptable(ScriptableObject so)
        {
            scriptables.Add(so);
        }

        internal static List<GameObject> LiveGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in gameObjects)
            {
                if (!go.destroyed)
                {
                    list.Add(go);
                }
            }
            return list;
        }

        internal static List<Object> FindLive(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            // A type wider than GameObject, such as Object, returns components and
            // ScriptableObjects here but no GameObjects. Unity's FindObjectsOfType(typeof(Object))
            // returns the GameObjects too.
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in gameObjects)
            {
                if (go.destroyed || go.constructing || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (wantGo && type == typeof(GameObject))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            foreach (ScriptableObject so in scriptables)
            {
                if (!so.destroyed && type.IsInstanceOfType(so))
                {
                    found.Add(so);
                }
            }
            return found;
        }

        // ---- activation and messages ----

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.destroyed)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabledFlag && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void CollectTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.transform.children)
            {
                CollectTree(c.owner, list);
            }
        }

        internal static void ActivateTree(GameObject root)
        {
            if (root.constructing || !root.activeInHierarchy)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && go.activeInHierarchy)
                    {
                        AwakeAndEnable(mb);
                    }
                }
            }
        }

        internal static void DeactivateTree(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                if (go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null)
                    {
                        continue;
                    }
                    StopAllCoroutines(mb);
                    if (mb.enableCalled && !mb.destroyed)
                    {
                        mb.enableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
        }

        internal static void BehaviourEnabledChanged(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject is null || mb.gameObject.constructing || !mb.gameObject.activeInHierarchy || !mb.awoken)
            {
                return;
            }
            if (mb.enabledFlag && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!mb.enabledFlag && mb.enableCalled)
            {
                mb.enableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        any = true;
                        Messages.Send(mb, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        static void ForEachStarted(string message)
        {
            // Behaviours get each message in the order they were registered. Unity orders them by
            // the Script Execution Order settings and gives no fixed order otherwise.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    Messages.Send(mb, message);
                }
            }
        }

        // The animators' IK pass (the base layer's): OnAnimatorIK, with or without the layer index, to the started
        // behaviours on an object whose Animator is enabled.
        static void SendAnimatorIK()
        {
            // Each frame sends one call with layer index 0 to every started behaviour on an object
            // with an enabled Animator, whether or not IK Pass is set. Unity sends OnAnimatorIK
            // once for each layer that has IK Pass turned on.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled && Messages.Has(mb, "OnAnimatorIK"))
                {
                    Animator animator = mb.GetComponent<Animator>();
                    if (animator != null && animator.enabled)
                    {
                        Messages.Invoke(mb, "OnAnimatorIK", new object[] { 0 }, false);
                    }
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            foreach (DestroyEntry e in destroyQueue)
            {
                if (ReferenceEquals(e.target, obj))
                {
                    return;
                }
            }
            obj.destroyPending = true;
            destroyQueue.Add(new DestroyEntry { target = obj, due = t > 0f ? Time.timeValue + t : float.NegativeInfinity });
        }

        static void ProcessDestroyQueue()
        {
            foreach (DestroyEntry e in destroyQueue.ToArray())
            {
                if (e.due <= Time.timeValue)
                {
                    destroyQueue.Remove(e);
                    DestroyNow(e.target);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (!(go is null))
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (!(c is null))
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.enableCalled)
                    {
                        mb.enableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                    Forget(mb);
                }
                c.destroyed = true;
                if (!(c.owner is null))
                {
                    c.owner.components.Remove(c);
                }
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (!(so is null))
            {
                Messages.Invoke(so, "OnDisable", Messages.NoArgs, false);
                Messages.Invoke(so, "OnDestroy", Messages.NoArgs, false);
                scriptables.Remove(so);
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enableCalled && !mb.destroyed)
                    {
                        mb.enableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                }
            }
            Transform parent = root.transform.parentRef;
            if (!(parent is null))
            {
                parent.children.Remove(root.transform);
                root.transform.parentRef = null;
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Forget(mb);
                    }
                }
                go.destroyed = true;
                gameObjects.Remove(go);
            }
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            StopAllCoroutines(mb);
            CancelInvokes(mb, null);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.root = routine;
            co.methodName = methodName;
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine handle, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!ReferenceEquals(co.owner, owner))
                {
                    continue;
                }
                if ((routine != null && ReferenceEquals(co.root, routine))
                    || (handle != null && ReferenceEquals(co, handle))
                    || (methodName != null && co.methodName == methodName))
                {
                    Finish(co);
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            coroutines.Remove(co);
        }

        static void Step(Coroutine co)
        {
            co.wait = Coroutine.WaitKind.None;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                co.waitFrame = Time.frameCount;
                if (current == null)
                {
                    co.wait = Coroutine.WaitKind.NextFrame;
                    return;
                }
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    co.wait = Coroutine.WaitKind.Coroutine;
                    co.waitCoroutine = other;
                    return;
                }
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    co.wait = Coroutine.WaitKind.Seconds;
                    co.waitUntil = Time.timeValue + seconds.seconds;
                    return;
                }
                if (current is WaitForEndOfFrame)
                {
                    co.wait = Coroutine.WaitKind.EndOfFrame;
                    return;
                }
                if (current is WaitForFixedUpdate)
                {
                    co.wait = Coroutine.WaitKind.FixedUpdate;
                    return;
                }
                AsyncOperation op = current as AsyncOperation;
                if (op != null)
                {
                    co.wait = Coroutine.WaitKind.Async;
                    co.waitAsync = op;
                    return;
                }
                co.wait = Coroutine.WaitKind.NextFrame;
                return;
            }
        }

        // phase None = the update phase (next frame, seconds, other coroutines, async operations)
        static void ResumeCoroutines(Coroutine.WaitKind phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                bool resume;
                if (phase == Coroutine.WaitKind.None)
                {
                    bool later = Time.frameCount > co.waitFrame;
                    switch (co.wait)
                    {
                        case Coroutine.WaitKind.NextFrame:
                            resume = later;
                            break;
                        case Coroutine.WaitKind.Seconds:
                            resume = later && Time.timeValue >= co.waitUntil;
                            break;
                        case Coroutine.WaitKind.Coroutine:
                            resume = co.waitCoroutine.done;
                            break;
                        case Coroutine.WaitKind.Async:
                            resume = later && co.waitAsync.isDone;
                            break;
                        default:
                            resume = false;
                            break;
                    }
                }
                else
                {
                    resume = co.wait == phase;
                }
                if (resume)
                {
                    Step(co);
                }
            }
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.timeValue + Math.Max(0f, time), repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
                {
                    e.cancelled = true;
                    invokes.Remove(e);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled || e.due > Time.timeValue)
                {
                    continue;
                }
                if (e.owner.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.repeat > 0f)
                {
                    e.due += e.repeat;
                }
                else
                {
                    invokes.Remove(e);
                }
                object result = Messages.Invoke(e.owner, e.method, Messages.NoArgs, false);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && !e.owner.destroyed && e.owner.gameObject.activeInHierarchy)
                {
                    StartCoroutine(e.owner, routine, null);
                }
            }
        }

        // ---- scenes ----

        internal static void UnloadSceneObjects(int handle, bool keepDontDestroy)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parentRef is null && !go.isPrefabAsset && (!keepDontDestroy || !go.dontDestroyOnLoad)
                    && (handle < 0 || go.sceneHandle == handle))
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void RaiseBuildScene(Scene scene)
        {
            if (BuildScene != null)
            {
                BuildScene(scene);
            }
        }
    }
}
