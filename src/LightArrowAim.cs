/*
 * Aims an archer at the ArcherTarget point in working memory and fires once the aim is ready. It
 * shoots a light arrow when not attacking, or a sniper arrow once the laser shot is ready when on
 * alert with a seen player. It returns RUNNING until a shot is fired and FAILURE when the target
 * is out of scope.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;

[RAINAction]
public class LightArrowAim : RAINAction
{
    private EnemyDataScript eds;
    private ArcherController ac;
    private float stopAimingTimer;
    private float stopAimingTime = 3f;
    
    public LightArrowAim()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }

        if (!ac)
        {
            ac = eds.enemyController as ArcherController;
        }
    }

    public override ActionResult Execute(AI ai)
    {
        Vector3 targetShoot = ai.WorkingMemory.GetItem<Vector3>("ArcherTarget");
        if (MonoSingleton<GameData>.instance.@global.AI_DEBUG.DRAW_ARCHER_LINES && targetShoot == Vector3.zero)
        {
            Debug.LogError(ai.Body.name + "- LightArrowAim: target==Vector3.zero !!");
        }

        // In caution, the target is raised by one unit when the latest caution source is not
        // SAKKAKU_SEEN.
        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION && eds.cautionInputs.Count > 0)
        {
            if (eds.cautionInputs[eds.cautionInputs.Count - 1].cautionSource != EnemyDataScript.CautionSources.SAKKAKU_SEEN)
            {
                targetShoot += Vector3.up;
            }
        }

        // On alert with a seen player the attack mode is 1, and the height offset is 0.75 units
        // for a boss archer or a crouching player and 1.2 otherwise. Anything else sets mode 0.
        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT && eds.closestPlayerSeen != null)
        {
            ai.WorkingMemory.SetItem<int>("archerAttack", 1);
            if (ac.eds.IsBoss())
            {
                targetShoot += Vector3.up * .75f;
            }
            else if (eds.closestPlayerSeen.pController.IsCrouching())
            {
                targetShoot += Vector3.up * .75f;
            }
            else
            {
                targetShoot += Vector3.up * 1.2f;
            }
        }
        else
        {
            ai.WorkingMemory.SetItem<int>("archerAttack", 0);
        }
        ArcherController.AIM_STATUS status = ac.AimPointUpdate_3(targetShoot);
        // While the controller is not aiming, the action keeps running whatever status was
        // returned.
        if (!ac.isAiming)
        {
            return ActionResult.RUNNING;
        }

        if (status == ArcherController.AIM_STATUS.READY)
        {
            stopAimingTimer = stopAimingTime;

            // The mode stored above picks the shot. In mode 1 with the sniper shot not ready, the
            // action falls through and keeps running.
            if (ai.WorkingMemory.GetItem<int>("archerAttack") == 0)
            {
                ac.ShootLightArrow();
                return ActionResult.SUCCESS;
            }
            else if (ai.WorkingMemory.GetItem<int>("archerAttack") == 1 && ac.sniperLaser_Mesh.sniperShotReady)
            {
                ac.ShootSniperArrow();
                return ActionResult.SUCCESS;
            }
        }
        else if (status == ArcherController.AIM_STATUS.OUT_OF_SCOPE)
        {
            return ActionResult.FAILURE;
        }

        return ActionResult.RUNNING;
    }
    
    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
