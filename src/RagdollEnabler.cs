using UnityEngine;

/// <summary>
/// Turns the ragdoll of an object on: its animator stops, and every rigidbody below it becomes
/// physical with its collider on.
/// </summary>
public class RagdollEnabler : MonoBehaviour
{
    public void EnableRagdoll()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.enabled = false;
        }
        foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = false;
            rb.detectCollisions = true;
            Collider coll = rb.GetComponent<Collider>();
            if (coll)
            {
                coll.enabled = true;
            }
        }
    }
}
