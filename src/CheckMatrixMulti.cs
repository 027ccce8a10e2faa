/*
 * In multiplayer, fires Land on remote copies of a player once groundedTimer counts out its 0.8
 * target while they stay grounded. The timer is set again while they are airborne. Single-player
 * games and the owning client are skipped.
 */
using UnityEngine;
public class CheckMatrixMulti : StateMachineBehaviour {

    PlayerController pc;

    GARRINOTimer groundedTimer = new GARRINOTimer();
    public CheckMatrixMulti()
    {
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // pc is assigned only past this check. Update returns on the same condition, so it does
        // not read pc in single player.
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            return;
        }
        groundedTimer.SetTarget(0.8f);
        pc = animator.GetComponent<PlayerController>();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            return;
        }
        if (pc.isMine) return;
        if (pc.IsGrounded())
        {
            // Count() is called only while grounded. A single airborne frame sets the 0.8 target
            // again.
            if (groundedTimer.Count())
            {
                animator.SetTrigger("Land");
            }
        }
        else
        {
            groundedTimer.SetTarget(0.8f);
        }
    }
}
