/*
 * Stores in "isInCautionState" whether the agent counts as cautious, treating permanent caution as
 * cautious even when the attention degree is NORMAL or ALERT.
 */
using RAIN.Core;
using RAIN.Action;

[RAINAction()]
public class CheckCautionState : RAINAction
{
    public CheckCautionState() : base() { actionName = "checkCautionState"; }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);


    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        EnemyDataScript eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        bool isInCautionState = eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION || eds.permanentCaution;
        ai.WorkingMemory.SetItem<bool>("isInCautionState", isInCautionState);
        // It always fails; callers read the flag rather than this result.
        return RAINAction.ActionResult.FAILURE;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
