using UnityEngine;

public class RotateBehaviour : StateMachineBehaviour {
    float left_right = 0;
    Vector3 toTarget;
    EnemyDataScript eds;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if(!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();
        // The direction is fixed on entry and not flattened, so a height difference adds to the
        // angle test.
        toTarget = eds.lastPointSensed - animator.transform.position;      // Direction between last point sensed and enemy
        toTarget.Normalize();

        if (Vector3.Dot(animator.transform.right, toTarget) > 0) {
            left_right = 1.0f;
        }
        else {
            left_right = -1.0f;
        }
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        if (Vector3.Angle(toTarget, animator.transform.forward) > 1f) {           // Just one degree of difference recommended                
            // Deltatime times 1 turns one degree per second. It stops within 1 degree of the
            // target.
            animator.transform.Rotate(Vector3.up, Time.deltaTime * left_right);
        }
    }
}
