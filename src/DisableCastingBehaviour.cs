/*
 * Stops any shadow being created and blocks new ones while the state is active.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class DisableCastingBehaviour : StateMachineBehaviour {

  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.GetComponent<PlayerController>().creatingShadow = false;
    animator.GetComponent<ShadowSystemsController>().canCreateShadow = false;
  }

  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    // Exit sets canCreateShadow to true whatever its value was before entry.
    animator.GetComponent<ShadowSystemsController>().canCreateShadow = true;
  }
}
