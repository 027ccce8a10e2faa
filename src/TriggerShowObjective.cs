/*
 * Shows the current objective immediately the first time the local player enters; a reset clears
 * the used flag so it can show again.
 */
using UnityEngine;

public class TriggerShowObjective : SafeTrigger
{
    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.MINE;
    }

    public override void TriggerReset()
    {
        base.TriggerReset();
        hasTriggered = false;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        if (hasTriggered)
        {
            return;
        }
        hasTriggered = true;
        ReseteableTriggered();
        ObjectiveManager.instance.ShowObjective(0.0f, false);
    }
}
