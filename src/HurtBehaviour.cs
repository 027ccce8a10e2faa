/*
 * Stuns the player for the hurt state. Entry interrupts actions and sets stunned, and each update
 * pushes the character backward. Exit resumes actions and clears stunned and QuickExit.
 */
using UnityEngine;
using InControl;
using Dreamteck;
using Dreamteck.Splines;
public class HurtBehaviour : StateMachineBehaviour {

  public float speed = 1;
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.SetBool("QuickExit", false);
    animator.GetComponent<PlayerController>().InterruptActions();
    animator.GetComponent<PlayerController>().stunned = true;
  }

  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

    // StunBackwardsAdjust is read as a speed along the reverse of the facing direction; deltaTime
    // turns it into this frame's step.
    animator.gameObject.GetComponent<CharacterController>().Move(
      -animator.transform.forward * animator.GetFloat("StunBackwardsAdjust") * Time.deltaTime
    );

  }

  /// <summary>
  /// QuickExit is cleared on exit so it doesn't carry into the next state that reads it.
  /// </summary>
  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.GetComponent<PlayerController>().stunned = false;
    animator.GetComponent<PlayerController>().ResumeActions();
    animator.SetBool("QuickExit", false);
  }
}
