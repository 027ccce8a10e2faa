// Stand-in for Fabric audio (Fabric), written for this game's calls.
using UnityEngine;

namespace Fabric
{
    /// <summary>
    /// A Fabric component that plays through a Unity AudioSource on its own object. It is active
    /// while that source plays.
    /// </summary>
    public class AudioComponent : MonoBehaviour
    {
        private AudioSource m_AudioSource;

        public AudioSource AudioSource
        {
            get
            {
                if (m_AudioSource == null)
                {
                    m_AudioSource = GetComponent<AudioSource>();
                    if (m_AudioSource == null)
                    {
                        m_AudioSource = gameObject.AddComponent<AudioSource>();
                    }
                }
                return m_AudioSource;
            }
        }

        public bool _isComponentActive
        {
            get { return AudioSource.isPlaying; }
        }
    }
}
