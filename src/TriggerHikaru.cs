/*
 * Trigger whose reset only defers to the base reset.
 */
using UnityEngine;

public class TriggerHikaru : SafeTrigger
{
    private GameObject Hikaru;

    public override void TriggerReset()
    {
        base.TriggerReset();
    }
}
