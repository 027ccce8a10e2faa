// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeFlag = true;
        internal bool dontDestroyOnLoad;
        internal int sceneHandle;
        internal bool constructing;
        internal bool isPrefabAsset;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManager.CurrentHandle;
            bool rect = false;
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t == typeof(RectTransform))
                    {
                        rect = true;
                    }
                }
            }
            constructing = true;
            transformRef = rect ? new RectTransform() : new Transform();
            transformRef.owner = this;
            this.components.Add(transformRef);
            PlayerLoopDriver.RegisterGameObject(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
            constructing = false;
            PlayerLoopDriver.ActivateTree(this);
        }

        // Clone construction: no components besides the transform, no messages.
        internal GameObject(string name, bool rect, bool cloning)
        {
            this.name = name;
            sceneHandle = SceneManager.CurrentHandle;
            constructing = true;
            transformRef = rect ? new RectTransform() : new Transform();
            transformRef.owner = this;
            components.Add(transformRef);
            PlayerLoopDriver.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return transformRef; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted as a tag, and null or empty is stored as Untagged; Unity only
            // accepts tags defined in the project's tag list.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// Any int is kept here; Unity only accepts layers 0 through 31.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison; Unity treats a tag that is missing from the
            // project's list as an error.
            return tagValue == tag;
        }

        // ---- active state ----

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                for (Transform t = transformRef; !(t is null); t = t.parentRef)
                {
                    if (!t.owner.activeFlag || t.owner.isPrefabAsset)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value || destroyed)
            {
                return;
            }
            bool parentActive = transformRef.parentRef is null || transformRef.parentRef.owner.activeInHierarchy;
            activeFlag = value;
            if (!parentActive)
            {
                return;
            }
            if (value)
            {
                PlayerLoopDriver.ActivateTree(this);
            }
            else
            {
                PlayerLoopDriver.DeactivateTree(this);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (destroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformRef is RectTransform))
                {
                    RectTransform rt = new RectTransform();
                    transformRef.CopyTo(rt);
                    rt.owner = this;
                    components[0] = rt;
                    transformRef = rt;
                }
                return transformRef;
            }
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent req = (RequireComponent)attr;
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && needed != componentType && GetComponent(needed) is null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            if (c is MonoBehaviour)
            {
                Serialization.FillDefaults(c);
            }
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                PlayerLoopDriver.RegisterBehaviour(mb);
                if (!constructing && activeInHierarchy)
                {
                    PlayerLoopDriver.AwakeAndEnable(mb);
                }
            }
            return c;
        }

        internal void AddClonedComponent(Component c)
        {
            c.owner = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                PlayerLoopDriver.RegisterBehaviour(mb);
            }
        }

        static bool Live(Component c)
        {
            return !c.destroyed;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && Live(c))
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && Live(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            foreach (Component c in go.components)
            {
                if (c is T && Live(c))
                {
                    list.Add((T)(object)c);
                }
            }
        }

        static void CollectChildren<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            Collect(go, list);
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                CollectChildren(child.owner, list, includeInactive);
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectChildren(this, list, includeInactive);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectChildren(this, list, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformRef; !(t is null); t = t.parentRef)
            {
                if (!t.owner.activeInHierarchy)
                {
                    continue;
                }
                T found = t.owner.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = SendTo(this, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            bool any = SendTo(go, methodName, parameter);
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                any |= Broadcast(child.owner, methodName, parameter);
            }
            return any;
        }

        static bool SendTo(GameObject go, string methodName, object value)
        {
            bool any = false;
            object[] args = value == null ? Messages.NoArgs : new object[] { value };
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed)
                {
                    continue;
                }
                bool found;
                Messages.Invoke(c, methodName, args, false, out found);
                any |= found;
            }
            return any;
        }

        // ---- finding ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string path = name.StartsWith("/") ? name.Substring(1) : name;
            string[] parts = path.Split('/');
            foreach (GameObject go in PlayerLoopDriver.LiveGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.transformRef;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parentRef;
                    if (t is null || t.owner.name != parts[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match && name.StartsWith("/") && !(t.parentRef is null))
                {
                    match = false;
                }
                if (match)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        /// <summary>
        /// A tag that no live, active object carries gives null here; Unity throws when the tag is
        /// not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in PlayerLoopDriver.LiveGameObjects())
            {
                if (go.activeInHierarchy && go.tagValue == tag)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in PlayerLoopDriver.LiveGameObjects())
            {
                if (go.activeInHierarchy && go.tagValue == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Cylinder gets a MeshCollider here, while Unity gives its cylinder a CapsuleCollider.
            // Any of the three component types that is not defined in this assembly is skipped
            // without an error.
            string collider = type == PrimitiveType.Sphere ? "SphereCollider"
                : type == PrimitiveType.Capsule ? "CapsuleCollider"
                : type == PrimitiveType.Cube ? "BoxCollider" : "MeshCollider";
            foreach (string typeName in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                Type t = typeof(GameObject).Assembly.GetType("UnityEngine." + typeName);
                if (t != null)
                {
                    go.AddComponent(t);
                }
            }
            return go;
        }
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
