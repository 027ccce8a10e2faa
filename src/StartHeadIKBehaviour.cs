/*
 * Starts head look-at IK with an argument of 1.0 each time this state is entered.
 */
using UnityEngine;
using InControl;
public class StartHeadIKBehaviour : StateMachineBehaviour {

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
       animator.GetComponent<IKControllerEdu>().StartLookAt(1.0f);
    }
}
