/*
 * Condition action that decides whether an agent should go and alert others. It succeeds only when
 * the agent's playground is not already in ALERT state and the agent has lost contact with
 * players. A warrior must also be unsheathed, and any agent that is neither warrior nor archer
 * fails.
 */
using RAIN.Core;
using RAIN.Action;

[RAINAction()]
public class CheckAlertOthers : RAINAction
{
    private EnemyDataScript eds;

    public CheckAlertOthers()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }

    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        
        if(eds.IsWarrior())
        {
            if ((!MonoSingleton<LevelState>.instance.CheckAlertState(eds.playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT))
            && eds.w_unsheathed)
            {
                // A warrior passes if either no player is in close range or no closest seen player
                // exists; having both a close player and a seen player fails.
                if (eds.IsAnyPlayerCloseRange() == null || eds.closestPlayerSeen == null)
                {
                    return RAINAction.ActionResult.SUCCESS;
                }                
            }
            return RAINAction.ActionResult.FAILURE;
        }
        else if (eds.IsArcher())
        {
            if ((!MonoSingleton<LevelState>.instance.CheckAlertState(eds.playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT))
                && eds.closestPlayerSeen == null)
            {
                    return RAINAction.ActionResult.SUCCESS;
            }            
        }

        return RAINAction.ActionResult.FAILURE;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
