// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip c;
                return overrides.TryGetValue(name, out c) ? c : null;
            }
            set { overrides[name] = value; }
        }
    }

    public class Avatar : Object
    {
        public bool isValid
        {
            get { return true; }
        }

        public bool isHuman
        {
            get { return true; }
        }
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

        public float length { get; set; } = 1f;

        public float frameRate { get; set; } = 30f;

        public bool legacy { get; set; }

        public AnimationEvent[] events
        {
            get { return clipEvents.ToArray(); }
            set
            {
                clipEvents.Clear();
                clipEvents.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            clipEvents.Add(evt);
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";

        public string stringParameter { get; set; } = "";

        public float floatParameter { get; set; }

        public int intParameter { get; set; }

        public Object objectReferenceParameter { get; set; }

        public float time { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; set; }

        public bool enabled { get; set; }

        public float weight { get; set; } = 1f;

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        public float normalizedTime { get; set; }

        public float length
        {
            get { return clip == null ? 1f : clip.length; }
        }

        public AnimationClip clip { get; set; }
    }

    // Legacy animation component: keeps its clips and which one plays.
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;

        public AnimationClip clip { get; set; }

        public bool playAutomatically { get; set; } = true;

        public bool isPlaying
        {
            get { return playing != null; }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState(name);
                    states[name] = s;
                }
                return s;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            this[newName].clip = clip;
        }

        public bool Play()
        {
            return Play(clip == null ? "" : clip.name);
        }

        public bool Play(string animation)
        {
            playing = animation;
            this[animation].enabled = true;
            this[animation].time = 0f;
            return true;
        }

        public bool Play(string animation, PlayMode mode)
        {
            return Play(animation);
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public bool IsPlaying(string name)
        {
            return playing == name;
        }

        public void Stop()
        {
            playing = null;
        }

        public void Stop(string name)
        {
            if (playing == name)
            {
                playing = null;
            }
        }

        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(states.Values).GetEnumerator();
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }
}
