/*
 * Steers a warrior toward its close-slash target early in the attack animation and starts the jump
 * partway through. While normalized time is below closeSlashJumpEndNorm and a target exists, the
 * enemy turns toward the flattened target direction, offset by closeSlashAngleOffset, at up to 300
 * degrees per second. Once past closeSlashJumpStartNorm and not yet jumped, it calls
 * CloseSlashJump.
 */
using UnityEngine;

public class CloseAttackBehaviour : StateMachineBehaviour {
    EnemyDataScript eds;
    WarriorController wc;
    public float closeSlashJumpStartNorm = 0.31f;
    public float closeSlashJumpEndNorm = 0.45f;
    public float closeSlashAngleOffset = -20.0f;

    Vector3 toCloseAttackTarget2D;

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();
        if (!wc)
            wc = eds.enemyController as WarriorController;

        // Get target out of the forward of the enemy using a tweak value

        if (stateInfo.normalizedTime < closeSlashJumpEndNorm && wc.closeSlashTarget != null) {
            toCloseAttackTarget2D = wc.closeSlashTarget.toPlayer;
            toCloseAttackTarget2D.y = 0;
            toCloseAttackTarget2D.Normalize();
            GARRINO.RotateVector(ref toCloseAttackTarget2D, closeSlashAngleOffset, Vector3.up);

            // Rotating
            float angle = Vector3.Angle(toCloseAttackTarget2D, animator.transform.forward);
            float rotDir = (Vector3.Dot(animator.transform.right, toCloseAttackTarget2D) > 0) ? 1f : -1f;
            // Closes the remaining angle at once when this frame's step would overshoot; at 60 fps
            // the step is 5 degrees, so a 3-degree gap is snapped shut.
            if ((Time.deltaTime * 300) > angle) {
                animator.transform.Rotate(Vector3.up, angle * rotDir);
            }
            else {
                animator.transform.Rotate(Vector3.up, Time.deltaTime * 300 * rotDir);
            }
        }

        if (!wc.closeSlashJumped && stateInfo.normalizedTime > closeSlashJumpStartNorm) {
            // Passes the jump window in seconds: with the defaults and a 2-second clip, (0.45 -
            // 0.31) * 2 = 0.28.
            wc.CloseSlashJump((closeSlashJumpEndNorm - closeSlashJumpStartNorm) * stateInfo.length);
        }
    }
}
