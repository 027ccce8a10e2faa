/*
 * Turns particle hits into blood decals. On each collision with another object, up to MAX_DECALS
 * hit points are lifted 0.1 units off the surface along its normal. A ray is cast back from there
 * to find the surface, and a random splatter prefab is placed, scaled and spun at the hit. All
 * splatters go under one shared "Blood" object, which Awake finds or creates and moves under the
 * level's temporary folder.
 */
using UnityEngine;

public class ParticlesBloodDecal : MonoBehaviour
{
	private ParticleSystem theParticleSystem;
	private ParticleCollisionEvent[] collisionEvents;
	public int MAX_DECALS = 1;
	public BloodProjector bloodProjector;
    public GameObject[] BloodSplatters;
	public float sizeMin=0.5f;
	public float sizeMax=2f;
	private GameObject bloodContainer;

    void Awake()
    {
		theParticleSystem = GetComponent<ParticleSystem>();
		// Starts at 16 entries and is only ever grown, in OnParticleCollision, when the particle
		// system reports it needs more.
		collisionEvents = new ParticleCollisionEvent[16];

		bloodContainer=GameObject.Find("Blood");
		if (bloodContainer==null){
			bloodContainer=new GameObject("Blood");
		}
		bloodContainer.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
	}

	// This particle system makes some decals on the surface we've bumped into
    public void OnParticleCollision(GameObject other)
    {
		if (other.gameObject == gameObject){ //no trigger with self
			return;
		}

		int safeLength = theParticleSystem.GetSafeCollisionEventSize();
		if (collisionEvents.Length < safeLength)
			collisionEvents = new ParticleCollisionEvent[safeLength];

		int numCollisionEvents = theParticleSystem.GetCollisionEvents(other, collisionEvents);

		int i = 0;
		// With the default MAX_DECALS of 1, only the first event of each collision call makes a
		// decal.
		while (i < numCollisionEvents && i < MAX_DECALS) {
			Vector3 pos = collisionEvents[i].intersection + collisionEvents[i].normal * 0.1f;

			CreateBloodSplatter(pos, collisionEvents[i].normal);

			i++;
		}
	}

	private void CreateBloodSplatter(Vector3 origin, Vector3 normal){
		RaycastHit r;
		// The ray starts 0.1 above the hit and reaches 3 units back along the normal; if it hits
		// nothing, no splatter is made.
		if (Physics.Raycast(origin, -normal, out r, 3f)) {	// clipping through a thin layer?
			// The prefab is placed 0.01 above the hit point, with its forward axis turned to point
			// into the surface (-r.normal).
			GameObject go = Instantiate(BloodSplatters[Random.Range (0, BloodSplatters.Length)], r.point + r.normal*0.01f, Quaternion.FromToRotation(Vector3.forward, -r.normal)) as GameObject;
			go.transform.parent = bloodContainer.transform;
			float sizeChange=Random.Range(sizeMin, sizeMax);
			go.transform.localScale *= sizeChange;
			// This is the integer overload, so the spin is a whole number of degrees from 0 to
			// 359.
			float rotChange=Random.Range(0, 360);
			go.transform.RotateAround (r.point, r.normal, rotChange);
		}
	}
}
