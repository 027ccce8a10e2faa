using UnityEngine;

public class LightSlashBehaviour : StateMachineBehaviour {
    public float rotateStart = 0.25f;
    public float rotateEnd = 0.55f;
    EnemyDataScript eds;
    Vector3 toTarget;

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();

        // targetPos is read every frame, so the turn follows target updates. A zero vector means
        // unset, and no turn happens.
        Vector3 target = eds.AI.WorkingMemory.GetItem<Vector3>("targetPos");

        // Turns only between 25% and 55% of the clip, with the target flattened to the ground
        // plane.
        if (target != Vector3.zero && stateInfo.normalizedTime > rotateStart && stateInfo.normalizedTime < rotateEnd) {
            // Get target out of the forward of the enemy using a tweak value
            toTarget = target - eds.transform.position;      // Direction between target and player
            toTarget.y = 0;
            toTarget.Normalize();
            // Rotating
            float angle = Vector3.Angle(toTarget, animator.transform.forward);
            // Positive means the target is right of forward, and a positive Rotate about up turns
            // right.
            float rotDir =  (Vector3.Dot(animator.transform.right, toTarget) > 0)? 1f:-1f;
            if ((Time.deltaTime * 300) > angle) {                                 // If the rotation finish exactly in the moment, don't give time to update in wrong direction, put it in the direction
                animator.transform.Rotate(Vector3.up, angle * rotDir);
            }
            else {
                animator.transform.Rotate(Vector3.up, Time.deltaTime * 300 * rotDir);
            }
        }
    }
}
