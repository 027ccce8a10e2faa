using UnityEngine;

/// <summary>
/// A zone that changes the music when the player enters it. With a screen object (an
/// AudioOnScreenObject, which registers itself here), entering only arms the change: the object is
/// switched on and the stinger and the music start when it comes into view.
/// </summary>
public class MusicOnTrigger : SafeTrigger
{
    public string m_musicEventName = string.Empty;
    public string m_stingerEventName = string.Empty;

    [HideInInspector] public GameObject m_screenObject;

    private bool m_waitingForScreenObject;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.MINE;
    }

    public override void TriggerReset()
    {
        base.TriggerReset();

        if (resetteable)
        {
            m_waitingForScreenObject = false;
            if (m_screenObject != null)
            {
                m_screenObject.SetActive(false);
            }
        }
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);

        if (hasTriggered || !c.CompareTag("Player"))
        {
            return;
        }

        hasTriggered = true;
        ReseteableTriggered();

        if (m_screenObject != null)
        {
            m_waitingForScreenObject = true;
            m_screenObject.SetActive(true);
        }
        else
        {
            PlayMusicChange();
        }
    }

    /// <summary>
    /// Sent by the screen object when it becomes visible (seen true) or invisible.
    /// </summary>
    public void OnStingerObjectSeen(GameObject screenObject, bool seen)
    {
        if (!seen || !m_waitingForScreenObject)
        {
            return;
        }

        m_waitingForScreenObject = false;
        screenObject.SetActive(false);

        PlayMusicChange();
    }

    void PlayMusicChange()
    {
        if (!string.IsNullOrEmpty(m_stingerEventName))
        {
            MonoSingleton<AudioManager>.instance.PostEvent(m_stingerEventName);
        }

        if (!string.IsNullOrEmpty(m_musicEventName))
        {
            MonoSingleton<AudioManager>.instance.PlayMusic(m_musicEventName);
        }
    }
}
