/*
 * Turns an archer toward "rotateTarget" only while it is not aiming, using a wide threshold of
 * GEN_SPEED_MULTIPLIER times 70. It succeeds either way, so it never holds up the tree.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction]
public class RotateAnimArcherAttacks : RAINAction
{
    EnemyDataScript eds;
    ArcherController ac;

    public RotateAnimArcherAttacks()
    { }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
        if (!ac) { ac = eds.enemyController as ArcherController; }
    }

    public override ActionResult Execute(AI ai)
    {
        if (!ac.isAiming)
        {
            eds.RotateToPoint(ai.WorkingMemory.GetItem<Vector3>("rotateTarget"), Constants.GEN_SPEED_MULTIPLIER * 70.0f, false);
        }

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
