/*
 * Once only, sets the entering collider's sword visibility to the opposite of disable, and
 * registers the trigger for reset.
 */
using UnityEngine;

public class TriggerDisableSword : SafeTrigger
{
    public bool disable = true;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        if (hasTriggered)
            return;

        hasTriggered = true;
        ReseteableTriggered();

        c.GetComponent<PlayerController>().SetSwordVisible(!disable);
    }
}
