/*
 * Asks a warrior's controller to set up a close slash against the closest player seen, and clears
 * the controller's jumped flag when that succeeds. Start takes the controller from the data script
 * stored in working memory.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[RAINAction]
public class checkCloseSlash : RAINAction
{
    WarriorController wc;

    public checkCloseSlash()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        if (!wc)
        {
            // The "as" cast leaves wc null unless the controller is a WarriorController.
            wc = ai.WorkingMemory.GetItem<EnemyDataScript>("eds").enemyController as WarriorController;
        }
    }

    public override ActionResult Execute(AI ai)
    {
        //If we are suposed to hide, don't slash (this and next line)
        if (MonoSingleton<GameData>.instance.global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE == -1)
        {
            return ActionResult.FAILURE;
        }
        
        ActionResult a = wc.SetCloseSlashPosIfPossible(wc.eds.closestPlayerSeen);
        if(a == ActionResult.SUCCESS)
        {
            wc.closeSlashJumped = false;
        }
        return a;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
