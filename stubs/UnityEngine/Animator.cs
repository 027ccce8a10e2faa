// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3
    }

    // A value holder: keeps parameters, layer weights and the state last played; nothing is animated.
    public class Animator : Behaviour
    {
        class Layer
        {
            public float weight;
            public int stateHash;
            public int stateFullHash;
            public float stateEnter;
            public int nextHash;
            public int nextFullHash;
            public float transitionStart;
            public float transitionEnd = -1f;
        }

        static uint[] crcTable;

        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly List<Layer> layers = new List<Layer>();
        readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        readonly Dictionary<int, float> ikWeights = new Dictionary<int, float>();

        public Animator()
        {
            layers.Add(new Layer { weight = 1f });
        }

        public static int StringToHash(string name)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        // ---- settings ----

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        // ---- parameters ----

        public void SetTrigger(string name)
        {
            // Triggers share the bool table. A set trigger stays true until ResetTrigger or
            // Rebind, because no transition here consumes it; Unity clears a trigger when a
            // transition uses it. Names need no declared parameter, and unknown ones read back as
            // false or zero without Unity's warning.
            bools[StringToHash(name)] = true;
        }

        public void SetTrigger(int id)
        {
            bools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[StringToHash(name)] = false;
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool v;
            return bools.TryGetValue(id, out v) && v;
        }

        public void SetInteger(string name, int value)
        {
            ints[StringToHash(name)] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int v;
            return ints.TryGetValue(id, out v) ? v : 0;
        }

        public void SetFloat(string name, float value)
        {
            floats[StringToHash(name)] = value;
        }

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            SetFloat(StringToHash(name), value, dampTime, deltaTime);
        }

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f)
            {
                floats[id] = value;
                return;
            }
            float current = GetFloat(id);
            float k = 1f - (float)Math.Exp(-deltaTime / dampTime);
            floats[id] = current + (value - current) * k;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float v;
            return floats.TryGetValue(id, out v) ? v : 0f;
        }

        // ---- layers ----

        Layer GetLayer(int index)
        {
            // Any index grows the list up to it with weight-0 layers, so layerCount rises. Unity
            // reports an invalid layer index instead.
            while (layers.Count <= index)
            {
                layers.Add(new Layer());
            }
            return layers[index];
        }

        public int layerCount
        {
            get { return layers.Count; }
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            GetLayer(layerIndex).weight = weight;
        }

        // ---- states ----

        void Settle(Layer l)
        {
            if (l.transitionEnd >= 0f && Time.time >= l.transitionEnd)
            {
                l.stateHash = l.nextHash;
                l.stateFullHash = l.nextFullHash;
                l.stateEnter = l.transitionEnd;
                l.nextHash = 0;
                l.nextFullHash = 0;
                l.transitionEnd = -1f;
            }
        }

        static void Hashes(string stateName, int layer, out int shortHash, out int fullHash)
        {
            int dot = stateName.LastIndexOf('.');
            if (dot >= 0)
            {
                shortHash = StringToHash(stateName.Substring(dot + 1));
                fullHash = StringToHash(stateName);
            }
            else
            {
                shortHash = StringToHash(stateName);
                // Unity takes the full path from the layer's name in the controller. Layers have
                // no names here, so state "Run" on layer 2 hashes as "Layer2.Run".
                fullHash = StringToHash((layer <= 0 ? "Base Layer" : "Layer" + layer) + "." + stateName);
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            int s, f;
            Hashes(stateName, layer, out s, out f);
            Enter(layer, s, f, normalizedTime);
        }

        void Enter(int layer, int shortHash, int fullHash, float normalizedTime)
        {
            // Layer -1 means "search every layer" in Unity, but here it always lands on layer 0.
            // The state is set at once and can be read in the same frame, whereas Unity applies
            // Play on the animator's next update.
            Layer l = GetLayer(Math.Max(0, layer));
            l.stateHash = shortHash;
            l.stateFullHash = fullHash;
            l.stateEnter = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
            l.transitionEnd = -1f;
            l.nextHash = 0;
            l.nextFullHash = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            Settle(l);
            // normalizedTime is the seconds since entry times the current speed, with each state
            // one second long. A state entered at Time.time 10 and read at 12.5 with speed 2 gives
            // 5. A later speed change rescales time already spent, unlike Unity.
            return new AnimatorStateInfo(l.stateHash, l.stateFullHash, (Time.time - l.stateEnter) * speed, speed);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            Settle(l);
            if (l.transitionEnd < 0f)
            {
                return new AnimatorStateInfo(0, 0, 0f, speed);
            }
            return new AnimatorStateInfo(l.nextHash, l.nextFullHash, (Time.time - l.transitionStart) * speed, speed);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            Settle(l);
            if (l.transitionEnd < 0f)
            {
                return new AnimatorTransitionInfo();
            }
            float duration = l.transitionEnd - l.transitionStart;
            float t = duration <= 0f ? 1f : (Time.time - l.transitionStart) / duration;
            return new AnimatorTransitionInfo(l.stateFullHash ^ l.nextFullHash, t, duration);
        }

        public bool IsInTransition(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            Settle(l);
            // Nothing in this stub starts a transition, so this answers false. The next-state and
            // transition queries return empty values.
            return l.transitionEnd >= 0f;
        }

        public void Rebind()
        {
            // Parameters go to zero rather than the controller's defaults, and layer weights and
            // behaviours stay.
            floats.Clear();
            ints.Clear();
            bools.Clear();
            foreach (Layer l in layers)
            {
                l.stateHash = 0;
                l.stateFullHash = 0;
                l.transitionEnd = -1f;
            }
        }

        // ---- state machine behaviours ----

        // Not Unity API: puts a behaviour on the animator, as the controller asset would.
        public void AddBehaviour(StateMachineBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in behaviours)
            {
                if (b is T)
                {
                    return (T)b;
                }
            }
            return null;
        }

        // ---- bones and IK ----

        static Transform FindBone(Transform t, string bone, bool exact)
        {
            foreach (Transform c in t.children)
            {
                string n = c.name;
                if (exact ? string.Equals(n, bone, StringComparison.OrdinalIgnoreCase) : n.EndsWith(bone, StringComparison.OrdinalIgnoreCase))
                {
                    return c;
                }
                Transform found = FindBone(c, bone, exact);
                if (!(found is null))
                {
                    return found;
                }
            }
            return null;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
            ikWeights[(int)goal] = value;
        }

        float lookAtWeight;
        Vector3 lookAtPosition;

        public void SetLookAtWeight(float weight)
        {
            lookAtWeight = weight;
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            this.lookAtPosition = lookAtPosition;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly int shortHash;
        readonly int fullHash;
        readonly float time;
        readonly float stateSpeed;

        internal AnimatorStateInfo(int shortHash, int fullHash, float time, float speed)
        {
            this.shortHash = shortHash;
            this.fullHash = fullHash;
            this.time = time;
            stateSpeed = speed;
        }

        public int fullPathHash
        {
            get { return fullHash; }
        }

        // States have no clips here: each counts as one second long.
        public float length
        {
            get { return 1f; }
        }

        public float normalizedTime
        {
            get { return time; }
        }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == shortHash || h == fullHash;
        }
    }

    public struct AnimatorTransitionInfo
    {
        readonly int hash;
        readonly float time;
        readonly float length;

        internal AnimatorTransitionInfo(int hash, float time, float length)
        {
            this.hash = hash;
            this.time = time;
            this.length = length;
        }

        public int fullPathHash
        {
            get { return hash; }
        }

        public float normalizedTime
        {
            get { return time; }
        }
    }
}
