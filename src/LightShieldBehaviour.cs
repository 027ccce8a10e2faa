using UnityEngine;

public class LightShieldBehaviour : StateMachineBehaviour {
    Vector3 target;
    Vector3 toTarget;
    EnemyDataScript eds;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if(!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();
        // The target is read once on entry. A zero vector counts as unset and falls back to 1 m
        // ahead, so the enemy keeps its facing.
        target = eds.AI.WorkingMemory.GetItem<Vector3>("targetPos");
        if (target == Vector3.zero)
            target = eds.transform.position + eds.transform.forward;
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator,AnimatorStateInfo stateInfo, int layerIndex) {
        // Turns only in the first 20% of the clip, at 300 degrees per second, snapping when less
        // than one frame's step remains.
        if (stateInfo.normalizedTime < .2) { 
                    
            toTarget = target - animator.transform.position;      // Direction between target and player
            toTarget.y = 0;
            toTarget.Normalize();

            // Rotating
            float angle = Vector3.Angle(toTarget, animator.transform.forward);
            // A positive dot with right means the target is on the right, and a positive Rotate
            // about up turns right.
            if (Vector3.Dot(animator.transform.right, toTarget) > 0) {
                if ((Time.deltaTime * 300) > angle)                                 // If the rotation finish exactly in the moment, don't give time to update in wrong direction, put it in the direction
                    animator.transform.Rotate(Vector3.up, angle);
                else
                    animator.transform.Rotate(Vector3.up, Time.deltaTime * 300);
            }
            else {
                if ((Time.deltaTime * 300) > angle)
                    animator.transform.Rotate(Vector3.up, -angle);
                else
                    animator.transform.Rotate(Vector3.up, Time.deltaTime * -300);
            }
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // If the sword is still sheathed, UnsheatheAttack is set to 1. UnsheatheAttackB clears it
        // on its exit.
        if (!eds.w_unsheathed)
            animator.SetInteger("UnsheatheAttack", 1);
    }
}
