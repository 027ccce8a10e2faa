/*
 * Keeps an enemy in a chase state that never ends by itself, making it say its chase comment at
 * random intervals. A timer, created once in Start, gets a fresh random length whenever it has
 * stopped. When Count reports true, the subtitle fires. Execute always returns RUNNING.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class PatrolSub : RAINAction
{
    public Expression waitTimeFrom = new Expression();
    public Expression waitTimeTo = new Expression();

    EnemyDataScript eds = null;

    GARRINOTimer waitTimer = null;

    public PatrolSub()
    {
    }

    public override void Start(AI ai)
    {
        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); };

        if (waitTimer == null) { waitTimer = new GARRINOTimer(); }

        base.Start(ai);

    }

    public override ActionResult Execute(AI ai)
    {
        if (waitTimer.Stopped())
        {
            // Both expressions are parsed as plain number text rather than evaluated, so each must
            // hold a literal such as 3 or 5.5.
            waitTimer.SetTarget(Random.Range(System.Single.Parse(waitTimeFrom.ExpressionAsEntered), System.Single.Parse(waitTimeTo.ExpressionAsEntered)));
        }

        if (waitTimer.Count())
        {
            eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_CHASE);
        }

        return ActionResult.RUNNING;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
