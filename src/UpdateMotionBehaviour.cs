/*
 * Calls the player's UpdateMotion on every frame this state is active.
 */
using UnityEngine;
using InControl;
public class UpdateMotionBehaviour : StateMachineBehaviour {

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.GetComponent<PlayerController>().UpdateMotion();
  }
}
