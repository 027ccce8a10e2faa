/*
 * Counts down the shinnen cooldown each tick and decides whether Yami should create a shinnen now.
 * It succeeds only when the cooldown is spent, she is covered, fewer than maxShinnens exist, and
 * her current nav point is not the wander target. The computed spot must also pass
 * ValidPosForShinnen. On success, it restarts the cooldown and publishes the spot as "shinnenPos".
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class Y_CheckCreateShinen : RAINAction
{
    private YamiController yc;

    public Y_CheckCreateShinen()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!yc)
        {
            yc = (YamiController)ai.WorkingMemory.GetItem<EnemyDataScript>("eds").enemyController;
        }       
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        // The timer is held at 0 so the exact equality test below can match after it crosses zero.
        yc.shinnenTimer -= Time.deltaTime;
        if (yc.shinnenTimer < 0)
        {
            yc.shinnenTimer = 0;
        }

        if (yc.currentNavPoint != null && 
            yc.wanderNavTarget != null && 
            yc.currentNavPoint == yc.wanderNavTarget)
        {
            return RAINAction.ActionResult.FAILURE;
        }

        if (yc.shinnenTimer == 0 && yc.covered && yc.createdShinnens.Count < yc.maxShinnens)
        {
            // The spot lies 0.6 units behind the current nav point, along its backward direction.
            Vector3 currentShinnenPos = yc.currentNavPoint.transform.position - yc.currentNavPoint.transform.forward * 0.6f;

            if (yc.ValidPosForShinnen(currentShinnenPos))
            {
                yc.shinnenTimer = yc.shinnenCooldown;
                yc.shinnenPos = currentShinnenPos;
                yc.eds.AI.WorkingMemory.SetItem<bool>("createShinnen", true);
                ai.WorkingMemory.SetItem<Vector3>("shinnenPos", yc.shinnenPos);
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
