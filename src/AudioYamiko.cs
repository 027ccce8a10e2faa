using UnityEngine;

/// <summary>
/// Yamiko's sounds as she changes form. The body and the spirit orb each have a loop, played on
/// the object given; a new state stops the previous loop, INVISIBLE leaves none. Transform is the
/// one-shot of the change itself. The event names are set on the component.
/// </summary>
public class AudioYamiko : MonoBehaviour
{
    public enum YAMIKO_AUDIO_STATE
    {
        INVISIBLE,
        BODY,
        SPIRIT,
        Transform,
    }

    public string m_bodyLoopEventName = string.Empty;
    public string m_spiritLoopEventName = string.Empty;
    public string m_transformEventName = string.Empty;

    private YAMIKO_AUDIO_STATE m_currentState = YAMIKO_AUDIO_STATE.INVISIBLE;
    private string m_currentLoopEventName = string.Empty;
    private GameObject m_currentLoopObject;

    public void YamikoOrbAudio(YAMIKO_AUDIO_STATE state, GameObject go)
    {
        AudioManager audioManager = MonoSingleton<AudioManager>.instance;

        if (state == YAMIKO_AUDIO_STATE.Transform)
        {
            audioManager.PostEvent(m_transformEventName, go);
            return;
        }

        if (state == m_currentState && go == m_currentLoopObject)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_currentLoopEventName))
        {
            audioManager.PostEvent(m_currentLoopEventName, AudioManager.EventAction.Stop, m_currentLoopObject);
        }

        m_currentState = state;
        m_currentLoopObject = go;

        switch (state)
        {
            case YAMIKO_AUDIO_STATE.BODY:
                m_currentLoopEventName = m_bodyLoopEventName;
                break;
            case YAMIKO_AUDIO_STATE.SPIRIT:
                m_currentLoopEventName = m_spiritLoopEventName;
                break;
            default:
                m_currentLoopEventName = string.Empty;
                break;
        }

        audioManager.PostEvent(m_currentLoopEventName, go);
    }
}
