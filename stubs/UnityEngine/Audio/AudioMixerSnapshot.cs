// Stand-in for the Unity engine (UnityEngine.Audio), written for this game's calls.
namespace UnityEngine.Audio
{
    /// <summary>A mixer state; TransitionTo makes it its mixer's current snapshot.</summary>
    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot(AudioMixer mixer, string snapshotName)
        {
            audioMixer = mixer;
            name = snapshotName;
        }

        public AudioMixer audioMixer { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
            {
                audioMixer.currentSnapshot = this;
            }
        }
    }
}
