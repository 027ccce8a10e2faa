/*
 * Asks YamiBossFight for a flee nav point, based on the closest living player's position or, when
 * none is known, on the last sensed point. It makes that point Yami's current nav point and stores
 * its position as "leapPos".
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class Y_SetFleePoint : RAINAction
{
    private YamiController yc;
    private EnemyDataScript eds;

    public Y_SetFleePoint()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
        if (!yc)
        {
            yc = ai.WorkingMemory.GetItem<YamiController>("yc");
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        if (eds.closestPlayerAlive == null)
        {
            // The current nav point is assigned directly here, not through SetCurrentNavPoint as
            // in the hunt and wander actions.
            yc.currentNavPoint = MonoSingleton<YamiBossFight>.instance.GetFleePoint(eds.lastPointSensed);
        }
        else
        {
            yc.currentNavPoint = MonoSingleton<YamiBossFight>.instance.GetFleePoint(eds.closestPlayerAlive.player.transform.position);
        }
        ai.WorkingMemory.SetItem<Vector3>("leapPos", yc.currentNavPoint.transform.position);
        return RAINAction.ActionResult.SUCCESS;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
