/*
 * Recalculates the head look-at target when this state is left.
 */
using UnityEngine;
using InControl;
public class StartHeadIKOnExitBehaviour : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
       animator.GetComponent<AssassinationSystemsController>().RecalculateLookAt();
    }
}
