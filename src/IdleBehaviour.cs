/*
 * Handles the idle state. On entry it recalculates the look-at target and resets the inactivity
 * timer. Each update eases the head toward the crouch or idle pose and fires Inactive after enough
 * time without activity.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class IdleBehaviour : StateMachineBehaviour {
  float timer;
  bool triggered;

  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
     animator.GetComponent<AssassinationSystemsController>().RecalculateLookAt();
     timer = 0;
     triggered = false;
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    IKControllerEdu iKController = animator.GetComponent<IKControllerEdu>();
    if (animator.GetComponent<PlayerController>().IsCrouching()) {
      iKController.headT.localRotation = Quaternion.Lerp(iKController.headT.localRotation, iKController.crouchHeadRotation, Time.deltaTime);
    } else {
      iKController.headT.localRotation = Quaternion.Lerp(iKController.headT.localRotation, iKController.idleHeadRotation, Time.deltaTime);
    }

    // Using bells, crouching, pressing any key or being in cover restarts the count.
    if(animator.GetComponent<PlayerController>().usingBells || animator.GetComponent<PlayerController>().IsCrouching() || InputManager.AnyKeyIsPressed || animator.GetComponent<PlayerController>().coverSide != PlayerController.Cover.NoCover) {
      timer = 0;
    } else {
      timer += Time.deltaTime;
      // For example, with inactiveTime 10 the trigger fires after 10 undisturbed seconds.
      // triggered stays set until the next entry, so Inactive fires once per entry even if the
      // timer restarts.
      if(timer >= animator.GetComponent<PlayerController>().inactiveTime && !triggered) {
        animator.SetTrigger("Inactive");
        triggered = true;
      }
    }
  }
}
