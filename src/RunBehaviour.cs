/*
 * Recalculates the look-at target on entering a run state. Each frame it eases the head's local
 * rotation toward runHeadRotation by the frame's deltaTime fraction.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class RunBehaviour : StateMachineBehaviour {

  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.GetComponent<AssassinationSystemsController>().RecalculateLookAt();
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

    IKControllerEdu iKController = animator.GetComponent<IKControllerEdu>();
    iKController.headT.localRotation = Quaternion.Lerp(iKController.headT.localRotation, iKController.runHeadRotation, Time.deltaTime);
  }
}
