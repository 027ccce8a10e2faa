// Stand-in for the Unity engine (UnityEngine.Audio), written for this game's calls.
namespace UnityEngine.Audio
{
    /// <summary>A named group (bus) of a mixer.</summary>
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer, string groupName)
        {
            audioMixer = mixer;
            name = groupName;
        }

        public AudioMixer audioMixer { get; private set; }
    }
}
