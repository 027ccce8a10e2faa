/*
 * Starts the assigned spirit path once, delay seconds after something first stays in the trigger;
 * StartPath is invoked by name.
 */
using UnityEngine;

public class TriggerSpiritPath : SafeTrigger
{
    public float delay = 0f;
    public SpiritPath path;

    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);
        if (hasTriggered)
        {
            return;
        }
        hasTriggered = true;
        ReseteableTriggered();
        Invoke("StartPath", delay);
    }

    public void StartPath()
    {
        path.TriggerPath();
    }
}
