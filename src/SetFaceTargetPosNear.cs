/*
 * Keeps a warrior's close slash position on the closest seen player until the warrior's close
 * slash jump happens. Each run returns RUNNING until closeSlashJumped is set, then SUCCESS. A
 * timer created with 0.1 limits how often SetCloseSlashPos is called.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class SetFaceTargetPosNear : RAINAction
{
    WarriorController wc;

    GARRINOTimer updateTimer;

    public SetFaceTargetPosNear()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!wc) { wc = ai.WorkingMemory.GetItem<EnemyDataScript>("eds").enemyController as WarriorController; }
        if (updateTimer == null) { updateTimer = new GARRINOTimer(0.1f); }
    }

    public override ActionResult Execute(AI ai)
    {
        
        if (wc.closeSlashJumped)
        {
            return ActionResult.SUCCESS;
        }
        
        if (updateTimer.Count())
        {
            wc.SetCloseSlashPos(wc.eds.closestPlayerSeen);
        }

        return ActionResult.RUNNING;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
