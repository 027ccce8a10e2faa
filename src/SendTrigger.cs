/*
 * Passes the string stored under "trigger" in working memory to eds.SetTrigger, then succeeds.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;


[RAINAction]
public class SendTrigger : RAINAction
{
    EnemyDataScript eds;

    public SendTrigger()
    { }

    public override void Start(AI ai)
    {
        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }

        base.Start(ai);
    }

    public override ActionResult Execute(AI ai)
    {
        eds.SetTrigger(ai.WorkingMemory.GetItem<string>("trigger"));

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
