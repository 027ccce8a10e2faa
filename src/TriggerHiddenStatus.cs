/*
 * Applies a hidden status to colliders staying inside and turns stay callbacks into enter and exit
 * events with a per-step flag. OnTriggerStay sets the flag, and the next FixedUpdate compares it
 * with the previous step's result.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerHiddenStatus : MonoBehaviour {

    public ShadowSystemsController.HiddenStatus hiddenStatus = ShadowSystemsController.HiddenStatus.SHADOWS_NATURAL;
    public bool playerInsideFlag = false;
    public bool playerInside = false;
    public bool playerInsidePrevious = false;
    private Collider lastCollider;
    private readonly HashSet<Collider> stayedColliders = new HashSet<Collider>();
    public bool isEnabled = true;

    private void FixedUpdate()
    {
        if(!isEnabled)
        {
            return;
        }
        // The flag is reset after being read, so a step with no stay callback reads as an exit on
        // the next FixedUpdate.
        if (playerInsideFlag)
        {
            if (!playerInsidePrevious)
            {
                // Enter fires only on the first step inside, using the most recent collider seen.
                DoTriggerEnter(lastCollider);
            }
            playerInside = true;
            playerInsideFlag = false;
        }
        else  {
            if (playerInsidePrevious)
            {
                // Exit is applied to every collider that stayed.
                foreach (Collider col in stayedColliders)
                {
                    DoTriggerExit(col);
                }
                // Cleared so each collider gets its exit only once.
                stayedColliders.Clear();
            }
            playerInside = false;
        }
        playerInsidePrevious = playerInside;
    }

    public void DoTriggerEnter(Collider c)
    {
        c.GetComponent<ShadowSystemsController>().SetHiddenTrigger(hiddenStatus);
    }

    public void DoTriggerExit(Collider c)
    {
        c.GetComponent<ShadowSystemsController>().SetHiddenTrigger(ShadowSystemsController.HiddenStatus.NONE);
    }

    void OnTriggerStay(Collider c)
    {
        if(!isEnabled)
        {
            return;
        }
        playerInsideFlag = true;
        lastCollider = c;
        stayedColliders.Add(c);
        // The status is reapplied on every stay, not only on enter.
        lastCollider.GetComponent<ShadowSystemsController>().SetHiddenTrigger(hiddenStatus);
    }
}
