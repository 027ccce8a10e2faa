/*
 * Keeps an archer enemy's isAiming flag in step with the animator's Aim state: true while the
 * state runs with no layer-0 transition, false once one starts. On exit, unless the pending next
 * state was Aim.Shoot, aiming, look-at and AimPitch are reset; in multiplayer only the master does
 * any of this.
 */
using UnityEngine;

/// <summary>
/// Aim behaviour, attached to the Aim State.
/// </summary>
public class AimSoraBehaviour : StateMachineBehaviour
{
    int ShootHash = 0;
    bool toShoot = false;
    EnemyDataScript eds;
    ArcherController ac = null;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //get the hashes
        if (ShootHash==0) ShootHash = Animator.StringToHash("Base Layer.Aim.Shoot");
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Both lookups retry on each update until the EnemyDataScript and its ArcherController are
        // found; until then the update does nothing.
        if (!eds)
            eds = animator.transform.GetComponent<EnemyDataScript>();
        if (!eds)
            return;

        if (!ac)
            ac = eds.enemyController as ArcherController;
        if (!ac)
            return;

        //non-masters don't drive the aiming
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        //conditional start
        if (animator.GetAnimatorTransitionInfo(0).normalizedTime == 0f)
            ac.isAiming=true;
        else ac.isAiming = false;

        //conditional end => defer for readability
        if (animator.GetNextAnimatorStateInfo(0).fullPathHash == ShootHash)
            toShoot = true;
        else toShoot = false;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //non-masters don't drive the aiming
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        // toShoot holds what the last update saw, so a transition into Aim.Shoot leaves aiming set
        // for the shot.
        if (!toShoot){
            if (ac)
            {
                ac.isAiming = false;
                ac.doAimTLookAt = false;
            }
            animator.SetFloat("AimPitch", 0);
        }
    }
}
