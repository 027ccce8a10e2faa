// Stand-in for the Unity engine (UnityEngine.Audio), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer: exposed parameters kept by name (GetFloat answers false for one never set or
    /// cleared), snapshots and groups by name created on demand and remembered, and the snapshot
    /// last transitioned to. Nothing is mixed.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixer()
        {
            name = string.Empty;
        }

        /// <summary>The snapshot last transitioned to (not Unity API; the editor shows it).</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            if (name == null)
            {
                return false;
            }
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && exposed.TryGetValue(name, out value))
            {
                return true;
            }
            value = 0f;
            return false;
        }

        public bool ClearFloat(string name)
        {
            return name != null && exposed.Remove(name);
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (name == null)
            {
                return null;
            }
            AudioMixerSnapshot snapshot;
            if (!snapshots.TryGetValue(name, out snapshot))
            {
                snapshot = new AudioMixerSnapshot(this, name);
                snapshots[name] = snapshot;
            }
            return snapshot;
        }
    }
}
