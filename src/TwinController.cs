/*
 * Controls a summoned twin. setUp places it one unit ahead of the player and writes the
 * destination and speed into its RAIN AI rig's working memory. Each frame the twin's meshes and
 * aura fade in while it travels. Once it is within stoppingDistance + 0.1 of the destination, it
 * sets hasToWait both here and in AI memory and fades out. After timeToWait seconds it sets done
 * and clears hasToWait. The memory keys stoppingDistance, targetPoint, currentSpeed and hasToWait
 * are shared with the behaviour tree.
 */
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;

public class TwinController : MonoBehaviour
{

	public Vector3 destination = Vector3.zero;

	public float stoppingDistance = 0.5f;
	public float speed = 1.0f;
	private float currentSpeed;
	public bool hasToWait = false;
	public float timeToWait = 1.0f;
	public float timerWait = 0.0f;
	public bool done = false;

	public GameObject auraParticles;
	private Material auraMaterial;

	AIRig bt;
	Renderer[] renderers;

	void Awake()
	{
		// Get the BT in child
		bt = GetComponentInChildren<AIRig> ();

		// Get all renderers
		SkinnedMeshRenderer[] renderers1 = GetComponentsInChildren<SkinnedMeshRenderer> ();
		MeshRenderer[] renderers2 = GetComponentsInChildren<MeshRenderer> ();

		// Skinned and plain mesh renderers go into one array so every fade loop covers both.
		// Update reads renderer 0 as the reference value for all of them.
		renderers = new Renderer[renderers1.Length + renderers2.Length];
		renderers1.CopyTo (renderers, 0);
		renderers2.CopyTo (renderers, renderers1.Length);

		// I assume all materials have the same color // BaseColor
		for (int i = 0; i < renderers.Length; ++i)
		{
			// Reading renderer.material gives each renderer its own material instance, so the
			// fades do not change the shared asset. Every mesh starts fully transparent so the
			// twin can fade in.
			Color aux = renderers [i].material.GetColor ("_Color");
			aux.a = 0f;
			renderers [i].material.SetFloat ("_GlobalAlpha", 0f);
			renderers [i].material.SetColor ("_Color", aux);
		}

		// Get the aura material
		auraMaterial = auraParticles.GetComponent<Renderer>().material;
	}

	// Use this for initialization
	void Start()
	{
		bt.AI.WorkingMemory.SetItem<float> ("stoppingDistance", stoppingDistance);
	}

	// Update is called once per frame
	void Update()
	{
		if (hasToWait)
		{
			// Decrease material transition

			float alpha = renderers [0].material.GetFloat ("_GlobalAlpha");
			// Fades out at 0.6 per second, starting from renderer 0's current alpha. With the
			// default timeToWait of 1 second, a twin at alpha 1 only gets down to about 0.4 before
			// the wait ends.
			Color auxColor = renderers [0].material.GetColor ("_Color");
			alpha -= Time.deltaTime * 0.6f;
			auxColor.a = alpha;
			if (alpha <= 0f)
                 alpha = 0f;

			for (int i = 0; i < renderers.Length; ++i)
			{
				renderers [i].material.SetFloat ("_GlobalAlpha", alpha);
				renderers [i].material.SetColor ("_Color", auxColor);
			}

			// Decrease aura emision
			Color c = auraMaterial.GetColor ("_TintColor");
			// The aura fades out at 0.5 per second and is held at 0.
			c.a -= Time.deltaTime * 0.5f;
			if (c.a < 0) c.a = 0;
			auraMaterial.SetColor ("_TintColor", c);

			// update timer
			timerWait += Time.deltaTime;

			// I have waited
			if (timerWait > timeToWait)
			{
				// Resetting the timer and clearing hasToWait sends the next frame into the fade-in
				// branch.
				done = true;
				timerWait = 0.0f;
				hasToWait = false;

				bt.AI.WorkingMemory.SetItem<bool> ("hasToWait", false);
			}
		}
		else
		{
			// Increase material transition
			float alpha = renderers [0].material.GetFloat ("_GlobalAlpha");

			Color auxColor = renderers [0].material.GetColor ("_Color");
			// Fades in at 0.4 per second, so going from 0 to 1 takes 2.5 seconds. The aura rises
			// faster, at 0.6 per second.
			alpha += Time.deltaTime * 0.4f;
			auxColor.a = alpha;
			if (alpha >= 1f)
                alpha = 1f;

			for (int i = 0; i < renderers.Length; ++i)
			{
				renderers [i].material.SetFloat ("_GlobalAlpha", alpha);
				renderers [i].material.SetColor ("_Color", auxColor);
			}

			// Increse aura emision
			Color c = auraMaterial.GetColor ("_TintColor");
			c.a += Time.deltaTime * 0.6f;
			if (c.a > 1) c.a = 1;
			auraMaterial.SetColor ("_TintColor", c);

			// The arrival check uses stoppingDistance plus 0.1, slightly wider than the
			// stoppingDistance written to AI memory in Start.
			if (GARRINO.CloserThanDistance (transform.position, destination, stoppingDistance+0.1f))
			{
				hasToWait = true;
				bt.AI.WorkingMemory.SetItem<bool> ("hasToWait", true);
				// Writes a speed of 0 to AI memory on arrival. setUp writes speed back for the
				// next trip.
				currentSpeed = 0f;
				bt.AI.WorkingMemory.SetItem<float> ("currentSpeed", currentSpeed);
			}
		}
	}

	public void setUp(Transform player, Vector3 dest, float twinTime)
	{
		transform.position = player.position;
		transform.rotation = player.rotation;
		transform.position += player.forward;

		// Clearing hasToWait both here and in AI memory puts Update back on the fade-in branch.
		// Resetting done marks the new trip as unfinished.
		hasToWait = false; //Force no wait
		bt.AI.WorkingMemory.SetItem<bool> ("hasToWait", false);
		done = false;

		destination = dest;
		bt.AI.WorkingMemory.SetItem<Vector3> ("targetPoint", dest);
		bt.AI.WorkingMemory.SetItem<float> ("currentSpeed", speed);
	}
}
