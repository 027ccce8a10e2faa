/*
 * Pauses an enemy's head look control for the middle part of an animator state and then restores
 * it. On entering the state it saves the current look target, unless the head is disabled or idle.
 * During the state, `state` steps from 0 to 1 to 2, so head control is switched off once when
 * normalized time passes disableStart and back on once after disableEnd, with the saved target
 * restored.
 */
using UnityEngine;

public class DisableEnemyIKBehaviour : StateMachineBehaviour {

    EnemyDataScript eds;

    // Anim times during which the head IK stays disabled. Default deactivates it from 10% to 90% of the animation
    public float disableStart = 0.1f;
    public float disableEnd = 0.9f;

    private Vector3 IKtarget;
    int state;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!eds) eds = animator.GetComponent<EnemyDataScript>();

        if (eds.enemyHeadController.headState != EnemyHeadController.HEAD_STATES.DISABLED && eds.enemyHeadController.headState != EnemyHeadController.HEAD_STATES.IDLE)
        {
            IKtarget = eds.enemyHeadController.GetLookTarget();
        }
        else
        {
            IKtarget = Vector3.zero;
        }

        state = 0;
    }
	
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > disableStart && state == 0)
        {
            state = 1;
            eds.enemyHeadController.Deactivate();
        }
        if (stateInfo.normalizedTime > disableEnd && state == 1)
        {
            state = 2;
            eds.enemyHeadController.Activate();

            // A zero target was stored on entry when the head was disabled or idle, so in that
            // case head control is switched back on without restoring a target.
            if (IKtarget != Vector3.zero)
            {
                eds.enemyHeadController.SetLookTarget(IKtarget, false, 2, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN, false, false);
            }
        }
	}
}
