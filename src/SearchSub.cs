/*
 * Keeps an enemy in a search state that never ends by itself, making it say its search comment at
 * random intervals. A timer built once in Start gets a fresh random length each time it has
 * stopped. Execute always returns RUNNING.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class SearchSub : RAINAction
{
    public Expression waitTimeFrom = new Expression();
    public Expression waitTimeTo = new Expression();

    EnemyDataScript eds = null;

    GARRINOTimer waitTimer = null;

    public SearchSub()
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
            // The bounds are read as literal number text, not evaluated expressions.
            waitTimer.SetTarget(Random.Range(System.Single.Parse(waitTimeFrom.ExpressionAsEntered), System.Single.Parse(waitTimeTo.ExpressionAsEntered)));
        }

        if (waitTimer.Count())
        {
            eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_SEARCH);
        }

        return ActionResult.RUNNING;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
