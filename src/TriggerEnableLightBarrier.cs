/*
 * Forces the assigned LightBarrier on or off when any collider enters.
 */
using UnityEngine;

public class TriggerEnableLightBarrier : SafeTrigger
{
    public LightBarrier barrier;
    public bool doEnable = true;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);

        // With no barrier assigned, the trigger stays unfired, so every later entry also returns
        // here.
        if (barrier == null)
            return;
        hasTriggered = true;

        if (doEnable)
        {
            barrier.ForceOn();
        }
        else
        {
            barrier.ForceOff();
        }
    }
}
