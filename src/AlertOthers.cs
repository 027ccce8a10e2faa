/*
 * Behaviour tree action that raises an alarm: it stores this agent's position under "alertPos" and
 * its playground id under "alertPG" in working memory, fires the "AlertSignal" trigger and always
 * succeeds.
 */
using RAIN.Core;
using RAIN.Action;

[RAINAction()]
public class AlertOthers : RAINAction
{
    private EnemyDataScript eds;

    public AlertOthers()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        // The EnemyDataScript is looked up only while the cached field is empty.
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {

        ai.WorkingMemory.SetItem<UnityEngine.Vector3>("alertPos", ai.Body.transform.position);
        ai.WorkingMemory.SetItem<int>("alertPG", eds.playgroundId);
        eds.SetTrigger("AlertSignal");
        eds.PrintDebugMsg("Alert signal BT");

        return RAINAction.ActionResult.SUCCESS;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
