/*
 * When no mixer is assigned, Start takes the mixer behind this object's AudioSource output group,
 * or leaves it null if either is missing, and then looks up a snapshot by name.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioDistanceEffectManager : MonoBehaviour {

    public bool m_medium;
    public bool m_close;
    public bool m_far;

    public AudioMixer m_mixer;
    public float[] m_weigths;
    public AudioMixerSnapshot[] m_snapshots;

	void Start () {
		if (m_mixer == null)
		{
			AudioSource source = GetComponent<AudioSource>();
			m_mixer =	(source != null && source.outputAudioMixerGroup != null) ? source.outputAudioMixerGroup.audioMixer : null;
			if (m_mixer != null)
			{
				m_mixer.FindSnapshot("MasterMixer");
			}
		}
	}
}
