/*
 * Writes to "isInAlertState" whether the agent's attention degree is ALERT.
 */
using RAIN.Core;
using RAIN.Action;

[RAINAction()]
public class CheckAlertState : RAINAction
{
    private EnemyDataScript eds;
    public CheckAlertState() : base() { actionName = "checkAlertState"; }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        bool isInAlertState = eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT;
        ai.WorkingMemory.SetItem<bool>("isInAlertState", isInAlertState);

        // It always returns FAILURE, so the answer lives only in the working memory flag, not in
        // the action's result.
        return RAINAction.ActionResult.FAILURE;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
