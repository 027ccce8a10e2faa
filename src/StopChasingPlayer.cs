/*
 * Clears the stored chase target, then succeeds only if the working-memory entry "moveLookTarget"
 * is the zero vector, and fails otherwise.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;

[RAINAction]
public class StopChasingPlayer : RAINAction
{
    EnemyDataScript eds;

    public StopChasingPlayer()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        if (!eds)   eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
    }

    public override ActionResult Execute(AI ai)
    {
        eds.targetChasePlayer = Vector3.zero;
        // The chase target is cleared even when this returns FAILURE.
        if (ai.WorkingMemory.GetItem<Vector3>("moveLookTarget") != Vector3.zero)
            return ActionResult.FAILURE;
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
