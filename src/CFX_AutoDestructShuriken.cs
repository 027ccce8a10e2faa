/*
 * Stops emission after duration seconds when duration is positive; once the particle system stops
 * playing or emitting, it destroys the object five seconds later.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public float duration = -1;
	private ParticleSystem thisParticleSystem;
	private bool isDestroyed = false;


	void  Start()
	{
		thisParticleSystem = GetComponent<ParticleSystem>();

		if (duration > 0)
		{
			Invoke("StopEmission", duration);
		}
	}
	
	void Update()
	{
		if ((thisParticleSystem.isPlaying && thisParticleSystem.emission.enabled) || isDestroyed)
		{
			return;
		}
		
		// Set before Destroy so later frames return early and the destroy is scheduled only once.
		isDestroyed = true;
		//Destroy gameobject after 5sec to handle all trails (if trail abled)
		Destroy(gameObject, 5);
	}

	void StopEmission()
	{
		thisParticleSystem.EnableEmission(false);
	}
}
