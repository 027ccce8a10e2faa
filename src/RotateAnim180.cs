/*
 * Turns the enemy around by rotating toward the point one unit behind its current position, using
 * the default threshold of GEN_SPEED_MULTIPLIER times 5. It always succeeds.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;
using RAIN.Navigation;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation.Graph;

[RAINAction]
public class RotateAnim180 : RAINAction
{
    EnemyDataScript eds;

    public RotateAnim180()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {

        eds.RotateToPoint(eds.transform.position - eds.transform.forward, Constants.GEN_SPEED_MULTIPLIER * 5.0f, false);

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
