/*
 * Stops head look-at IK on entry, passing time (1.0 by default) to StopLookAt.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class StopHeadIKBehaviour : StateMachineBehaviour {

    public float time = 1.0f;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
       animator.GetComponent<IKControllerEdu>().StopLookAt(time);
    }
}
