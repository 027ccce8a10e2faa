// Stand-in for the Unity engine (UnityEngine.Audio), written for this game's calls.
namespace UnityEngine.Audio
{
    /// <summary>A group of a mixer, which an audio source sends its output to.</summary>
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
