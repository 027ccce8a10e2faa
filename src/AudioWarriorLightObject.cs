using UnityEngine;

/// <summary>
/// The loop of a warrior's light attack, played on the attack object while it flies. It stops
/// when the attack hits the player (StopLightObjectAudio).
/// </summary>
public class AudioWarriorLightObject : MonoBehaviour
{
    public string m_loopEventName = "Enemies/Warrior/Attacks/LightAttack/Loop";

    private bool m_isPlaying;

    void Start()
    {
        MonoSingleton<AudioManager>.instance.PostEvent(m_loopEventName, gameObject);
        m_isPlaying = true;
    }

    public void StopLightObjectAudio()
    {
        if (!m_isPlaying)
        {
            return;
        }

        MonoSingleton<AudioManager>.instance.PostEvent(m_loopEventName, AudioManager.EventAction.Stop, gameObject);
        m_isPlaying = false;
    }
}
