/*
 * Stuns the player on entry by interrupting actions, and releases them once QuickExit is set.
 */
using UnityEngine;

public class FreezeBehaviour : StateMachineBehaviour {
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    // QuickExit is cleared first, so a value left over from an earlier state doesn't release the
    // player on the first update.
    animator.SetBool("QuickExit", false);
    animator.GetComponent<PlayerController>().InterruptActions();
    animator.GetComponent<PlayerController>().stunned = true;
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    // This runs every frame the bool stays true, so ResumeActions may be called more than once.
    // With no exit handler, this class clears stunned only here.
    if (animator.GetBool("QuickExit")) {
      animator.GetComponent<PlayerController>().stunned = false;
      animator.GetComponent<PlayerController>().ResumeActions();
    }
  }
}
