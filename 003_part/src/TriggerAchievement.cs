using UnityEngine;

public class TriggerAchievement : SafeTrigger
{
    public GameManager.ACHIEVEMENTS achievement;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
    }

    /// <summary>
    /// This only marks the zone as fired and does not register it for reset.
    /// </summary>
    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        if (hasTriggered)
            return;

        hasTriggered = true;
    }

}
