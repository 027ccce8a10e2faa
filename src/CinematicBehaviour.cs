/*
 * Logs on entering a cinematic state. Each frame it eases the head's local rotation toward
 * cinematicHeadRotation by the frame's deltaTime fraction, as the brake and run states do with
 * their own poses.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class CinematicBehaviour : StateMachineBehaviour {

  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    Debug.Log("Cinematc Behaviour for IK active");
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    IKControllerEdu iKController = animator.GetComponent<IKControllerEdu>();
    iKController.headT.localRotation = Quaternion.Lerp(iKController.headT.localRotation, iKController.cinematicHeadRotation, Time.deltaTime);
  }
}
