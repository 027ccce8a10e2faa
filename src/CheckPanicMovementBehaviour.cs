/*
 * Runs the player's panic-movement check each time this state is entered.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class CheckPanicMovementBehaviour : StateMachineBehaviour {
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.GetComponent<PlayerController>().CheckPanicMovement();
  }

}
