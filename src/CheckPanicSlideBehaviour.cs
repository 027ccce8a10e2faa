/*
 * On leaving the state, ends any slide in progress and, in multiplayer, sends DoEndSlide to other
 * clients. It then clears the slide flag and timer.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class CheckPanicSlideBehaviour : StateMachineBehaviour {
  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    PlayerController pc = animator.GetComponent<PlayerController>();
    if(pc.sliding) {
      pc.DoEndSlide();
      if(MonoSingleton<GameManager>.instance.GetIsMultiplayer())
      {
          pc.pView.RPC("DoEndSlide", PhotonTargets.Others, new object[0]);
      }
    }
    // These are cleared even when no slide was active, so every exit leaves timeSliding at 0.
    pc.timeSliding = 0;
    pc.sliding = false;
  }
}
