/*
 * Turns particle hits into floor blood decals. On each collision with another object, up to
 * MAX_DECALS hit points are lifted 0.1 off the surface along its normal. A ray is then cast back
 * to find the surface, and a random floor splatter is placed there, scaled and turned. Splatters
 * go under a "Blood" object that Awake finds or creates.
 */
using UnityEngine;

public class ParticlesBloodDecalFloor : MonoBehaviour
{
	private ParticleSystem theParticleSystem;
	private ParticleCollisionEvent[] collisionEvents;
	public int MAX_DECALS = 1;
	public GameObject[] BloodSplatters_floor;
	private GameObject bloodContainer;

    void Awake()
    {
		theParticleSystem = GetComponent<ParticleSystem>();
		collisionEvents = new ParticleCollisionEvent[16];

		bloodContainer=GameObject.Find("Blood");
		if (bloodContainer==null){
			bloodContainer=new GameObject("Blood");
		}
	}

	// This particle system makes some decals on the surface we've bumped into
    public void OnParticleCollision(GameObject other)
    {
		if (other.gameObject == gameObject){ //no trigger with self
			return;
		}

		int safeLength = theParticleSystem.GetSafeCollisionEventSize();
		// The buffer only grows, to whatever size the particle system says is needed, so it is not
		// reallocated when it is already large enough.
		if (collisionEvents.Length < safeLength)
			collisionEvents = new ParticleCollisionEvent[safeLength];

		int numCollisionEvents = theParticleSystem.GetCollisionEvents(other, collisionEvents);

		int i = 0;
		while (i < numCollisionEvents && i < MAX_DECALS) {
			Vector3 pos = collisionEvents[i].intersection + collisionEvents[i].normal * 0.1f;

			CreateBloodSplatter(pos, collisionEvents[i].normal);

			i++;
		}
	}

	private void CreateBloodSplatter(Vector3 origin, Vector3 normal){
		RaycastHit r;
		// Reaches 3 units back from the lifted point; a miss places nothing.
		if (Physics.Raycast(origin, -normal, out r, 3f)) {	// clipping through a thin layer?
			// Forward is turned to face along r.normal, out of the surface, and the prefab sits
			// 0.01 above the hit.
			GameObject go = Instantiate(BloodSplatters_floor[Random.Range (0, BloodSplatters_floor.Length)], r.point + r.normal*0.01f, Quaternion.FromToRotation(Vector3.forward, r.normal)) as GameObject;
			// Passing true keeps the splatter's world position, rotation and scale when it is
			// re-parented.
			go.transform.SetParent(bloodContainer.transform, true);
			// Scale comes from this fixed 1.5 to 3 range, not from any field.
			float sizeChange=Random.Range(1.5f, 3f);	//trial and error....
			go.transform.localScale *= sizeChange;
			// Both bounds are 90, so every floor splatter turns a quarter turn about the hit
			// normal.
			float rotChange=Random.Range(90, 90);
			go.transform.RotateAround (r.point, r.normal, rotChange);
		}
	}
}
