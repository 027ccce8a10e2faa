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
    /// Marks the zone as fired and unlocks its achievement; the zone is not registered for reset.
    /// </summary>
    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        if (hasTriggered)
            return;

        hasTriggered = true;
        MonoSingleton<GameManager>.instance.TriggerAchievement(achievement);
    }

}
