/*
 * Decides whether a light slash is possible against the closest seen player. It succeeds within 2
 * units, or within mid range when there is enough light energy and a clear path. Otherwise it
 * fails.
 */
using System;
using RAIN.Action;
using RAIN.Core;
using RAIN.Minds;
using UnityEngine;

[RAINAction]
public class H_CheckLightSlash : RAINAction
{
    private EnemyDataScript eds;

    public H_CheckLightSlash()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
    }

    public override ActionResult Execute(AI ai)
    {
        if(eds.closestPlayerSeen != null)
        {
            // Under 2 units the slash is allowed without any energy or line checks.
            if(eds.closestPlayerSeen.distanceToPlayer < 2)
            {
                return ActionResult.SUCCESS;
            }
            else if(eds.closestPlayerSeen.distanceToPlayer < eds.w_midRangeDist && eds.lightEnergy >= eds.w_lightSlashEnergy)
            {

                RaycastHit rayEnemyLibera;
                Vector3 attackPoint = eds.closestPlayerSeen.pController.boneChest.position;
                Vector3 rayDir = attackPoint - eds.enemyController.attackPivot.position;
                rayDir.Normalize();

                // A sphere of radius 0.2 is swept toward the player's chest from 0.2 units behind
                // the attack pivot, up to the player's distance, against the AI vision layers. Any
                // hit means something blocks the slash.
                if(Physics.SphereCast(eds.enemyController.attackPivot.position - eds.enemyController.attackPivot.forward * .2f, .2f, rayDir, out rayEnemyLibera, eds.closestPlayerSeen.distanceToPlayer, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
                {
                    //Don't light slash
                }
                else
                {
                    return ActionResult.SUCCESS;
                }
                
            }
        }

        return ActionResult.FAILURE;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
