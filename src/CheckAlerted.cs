/*
 * Condition action that succeeds when the shared aiBlackboard singleton holds an alert position
 * and fails otherwise.
 */
using RAIN.Core;
using RAIN.Action;

[RAINAction()]
public class CheckAlerted : RAINAction
{
    private aiBlackboard blackboard;

    public CheckAlerted() : base() { actionName = "checkAlerted"; }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        blackboard = MonoSingleton<aiBlackboard>.instance;
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        // A position of exactly Vector3.zero counts as no alert.
        if (blackboard.getAlertPos() != UnityEngine.Vector3.zero)
        {
            return RAINAction.ActionResult.SUCCESS;
        }
        
        return RAINAction.ActionResult.FAILURE;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
