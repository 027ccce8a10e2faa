/*
 * On entering a brake state the look-at target is recalculated, and each update eases the head
 * toward brakeHeadRotation.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class BrakeBehaviour : StateMachineBehaviour {

  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
     animator.GetComponent<AssassinationSystemsController>().RecalculateLookAt();
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    IKControllerEdu iKController = animator.GetComponent<IKControllerEdu>();
    // t = deltaTime closes that fraction of the remaining gap each frame, about 1.7% at 60 fps, so
    // the head approaches the pose without reaching it exactly.
    iKController.headT.localRotation = Quaternion.Lerp(iKController.headT.localRotation, iKController.brakeHeadRotation, Time.deltaTime);

  }
}
