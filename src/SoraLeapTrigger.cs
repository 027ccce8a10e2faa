/*
 * While the closest living player stays inside this trigger, it makes the boss fight's
 * SoraController leap to the assigned leap point. Clients that are in multiplayer but not the
 * master return early and do not drive the leap.
 */
using UnityEngine;

public class SoraLeapTrigger : SafeTrigger
{
    public SoraLeapPoint assignedSLP;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
    }

    protected override void DoTriggerStay(Collider c)
    {
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        SoraController sc = MonoSingleton<SoraBossFightManager>.instance.soraController;
        if (sc == null || sc.eds == null)
        {
            return;
        }
        if (sc.eds.closestPlayerAlive == null)
        {
            // Refreshes the cached perception data once if no player is cached, then checks again.
            sc.eds.UpdateCachedPlayerPerceptionData();
        }
        if (sc.eds.closestPlayerAlive == null)
        {
            return;
        }
        if (c.gameObject != sc.eds.closestPlayerAlive.player) // This is a hardset only-for-player implementation
        {
            return;
        }

        // The IsAtSLP check stops a new leap from being requested on every stay callback while
        // Sora is already at this point.
        if (!sc.IsAtSLP(assignedSLP))
        {
            sc.LeapToSLP(assignedSLP);
        }
    }
}
