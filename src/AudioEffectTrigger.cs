/*
 * Changes mixer snapshots and posts audio events when the player crosses a trigger volume.
 * Entering moves to one snapshot and posts the enter event, and leaving moves to another snapshot
 * and posts the exit event. Each override calls the base handler first, and only colliders tagged
 * Player reach the audio calls.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioEffectTrigger : SafeTrigger {

    public string m_fabricEventNameEnter;
    public string m_fabricEventNameExit;

	public AudioMixerSnapshot m_enterTrigger;
	public float _timeToReachEnter;
	public AudioMixerSnapshot m_exitTrigger;
	public float _timeToReachExit;

	public override void Start () {
		// The target type is set after base.Start, so it replaces any value the base set.
		base.Start();
		typeTrigger = TRIGGER_TARGET.MINE;
	}

    protected override void DoTriggerEnter(Collider col)
    {
        base.DoTriggerEnter(col);

        if (col.CompareTag("Player"))
        {
			// TransitionTo blends the mixer into this snapshot over the given number of seconds.
			m_enterTrigger.TransitionTo(_timeToReachEnter);
			MonoSingleton<AudioManager>.instance.PostEvent(m_fabricEventNameEnter);
		}
    }

    protected override void DoTriggerExit(Collider col)
    {
        base.DoTriggerExit(col);

        if (col.CompareTag("Player"))
        {
			m_exitTrigger.TransitionTo(_timeToReachExit);
			MonoSingleton<AudioManager>.instance.PostEvent(m_fabricEventNameExit);
		}
    }

	/// <summary>
	/// Returns the mixer to the exit snapshot without posting the exit event.
	/// </summary>
	public void SetToDefaultMixer()
	{
		m_exitTrigger.TransitionTo(_timeToReachExit);
	}
}
