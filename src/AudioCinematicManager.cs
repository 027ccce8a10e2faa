using UnityEngine;

/// <summary>
/// Watches the Fabric component that plays the cinematic's audio. While it plays, a cinematic that
/// ends early queues its end music here (QueCinematicMusicEvent); the music starts when the audio
/// is over.
/// </summary>
public class AudioCinematicManager : MonoBehaviour
{
    public Fabric.AudioComponent m_cinematicComponent;

    public bool m_isComponentActive;

    private string m_queuedMusicEventName = string.Empty;

    void Awake()
    {
        if (m_cinematicComponent == null)
        {
            m_cinematicComponent = GetComponent<Fabric.AudioComponent>();
        }
    }

    void Update()
    {
        m_isComponentActive = m_cinematicComponent != null && m_cinematicComponent._isComponentActive;

        if (!m_isComponentActive && !string.IsNullOrEmpty(m_queuedMusicEventName))
        {
            string musicEventName = m_queuedMusicEventName;
            m_queuedMusicEventName = string.Empty;
            MonoSingleton<AudioManager>.instance.PlayMusic(musicEventName);
        }
    }

    public void QueCinematicMusicEvent(string musicEventName)
    {
        m_queuedMusicEventName = musicEventName;
    }
}
