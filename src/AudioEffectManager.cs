/*
 * Holds an effect choice hidden from the inspector, plus default and light-orb mixer snapshots set
 * in the inspector.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioEffectManager : MonoBehaviour {

	public enum MixerEffect
	{
		none,
		LightOrb
	}

	[HideInInspector] 
	public MixerEffect	m_mixerEffect;

	public AudioMixerSnapshot _default;
	public AudioMixerSnapshot _lightOrb;



	public void ApplyEffect(MixerEffect _effect)
	{
	}
}
