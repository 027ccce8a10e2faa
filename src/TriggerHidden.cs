/*
 * On entry, plays a leaf particle burst. Unless the entering player is sprinting, it also enlarges
 * its own sphere or box collider by 10 percent, so the player must move farther out to leave.
 * While a non-sprinting player stays, they are marked invisible on every stay callback, and exit
 * restores the collider size. Entry and exit each have a 0.5 s cooldown, counted down in Update,
 * that ignores repeats within that time.
 */
using UnityEngine;

public class TriggerHidden : MonoBehaviour
{

    public ParticleSystem leavesParticleSystem;
    public Transform shakeTransform;

    private float lastEnterCd = 0f;
    private float lastExitCd = 0f;

    private float originalRadius = 1f;
    private Vector3 originalSize = Vector3.one;

    public void Start()
    {
        // Only one collider shape is handled: a sphere takes precedence, and a box is used only
        // when no sphere is present.
        if (gameObject.GetComponent<SphereCollider>() != null)
        {
            originalRadius = gameObject.GetComponent<SphereCollider>().radius;
        }
        else if (gameObject.GetComponent<BoxCollider>() != null)
        {
            originalSize = gameObject.GetComponent<BoxCollider>().size;
        }
    }

    private void Update()
    {
        if(lastEnterCd > 0)
        {
            lastEnterCd -= Time.deltaTime;
        }
        if(lastExitCd > 0)
        {
            lastExitCd -= Time.deltaTime;
        }
        
    }
    
    public void OnTriggerEnter(Collider c)
    {
        if(lastEnterCd > 0)
        {
            return;
        }
        lastEnterCd = 0.5f;
        if(leavesParticleSystem)
        {
            leavesParticleSystem.Play();
        }
        // Particles play even for a sprinting player, but the collider is not enlarged.
        if(c.GetComponent<PlayerController>().IsSprinting())
        {
            return;
        }
        if (gameObject.GetComponent<SphereCollider>() != null)
        {
            // Example: an original radius of 2 becomes 2.2; the value is always scaled from the
            // stored original, so repeated entries do not compound.
            gameObject.GetComponent<SphereCollider>().radius = originalRadius * 1.1f;
        }
        else if (gameObject.GetComponent<BoxCollider>() != null) {
            gameObject.GetComponent<BoxCollider>().size = originalSize * 1.1f;
        }
    }

    public void OnTriggerStay(Collider c)
    {
        if (c.GetComponent<PlayerController>().IsSprinting())
        {
            return;
        }
        c.GetComponent<ShadowSystemsController>().SetHiddenTrigger(ShadowSystemsController.HiddenStatus.INVISIBLE);
    }

    public void OnTriggerExit(Collider c)
    {
        if(lastExitCd > 0)
        {
            return;
        }
        lastExitCd = 0.5f;
        if (gameObject.GetComponent<SphereCollider>() != null)
        {
            gameObject.GetComponent<SphereCollider>().radius = originalRadius;
        }
        else if (gameObject.GetComponent<BoxCollider>() != null)
        {
            gameObject.GetComponent<BoxCollider>().size = originalSize;
        }
    }
}
