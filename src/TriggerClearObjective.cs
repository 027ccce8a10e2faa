/*
 * Clears the current objective the first time any collider enters. It registers the trigger for
 * reset first, so a reset can bring the trigger back.
 */
using UnityEngine;

public class TriggerClearObjective : SafeTrigger
{
    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        if (hasTriggered)
        {
            return;
        }
        ReseteableTriggered();
        hasTriggered = true;
        MonoSingleton<ObjectiveManager>.instance.ClearObjective();
    }

}
