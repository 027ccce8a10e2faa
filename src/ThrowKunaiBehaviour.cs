/*
 * While the animator state is inside a normalized-time window, this turns the animated object
 * about the world up axis toward the YamiController's kunai target chest, limited to 150 degrees
 * per second.
 */
using UnityEngine;

public class ThrowKunaiBehaviour : StateMachineBehaviour
{
    private YamiController yc;
    public float minTime;
    public float maxTime = 0.55f;
    private Vector3 toTarget;

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!yc)
        {
            yc = animator.GetComponent<YamiController>();
        }
        // The window is exclusive at both ends. Because normalizedTime keeps growing across loops,
        // the defaults of 0 to 0.55 cover only the first pass.
        if (stateInfo.normalizedTime > minTime && stateInfo.normalizedTime < maxTime)
        {
            if (!yc.kunaiTarget)
            {
                return;
            }
            toTarget = yc.kunaiTarget.boneChest.position - animator.transform.position;
            // The height difference is removed so only yaw changes.
            toTarget.y = 0;
            toTarget.Normalize();

            float angle = Vector3.Angle(toTarget, animator.transform.forward);
            // At 60 fps the limit is 2.5 degrees. A 10-degree gap turns by 2.5 degrees this frame,
            // and a 1-degree gap snaps exactly onto the target.
            float limit = Time.deltaTime * 150;

            // Vector3.Angle has no sign, so the dot product with the right axis picks the turn
            // direction: positive means the target is to the right.
            if (Vector3.Dot(animator.transform.right, toTarget) > 0)
            {
                if (limit > angle)
                {
                    animator.transform.Rotate(Vector3.up, angle);
                }
                else
                {
                    animator.transform.Rotate(Vector3.up, limit);
                }

            }
            else
            {
                if (limit > angle)
                {
                    animator.transform.Rotate(Vector3.up, -angle);
                }
                else
                {
                    animator.transform.Rotate(Vector3.up, -limit);
                }
            }
        }
    }
}
