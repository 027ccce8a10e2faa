/*
 * Marks the player as casting for the whole shadow powers sub-state machine. Entry interrupts
 * actions and sets castingTechnique, and exit clears it. Both clear QuickExit so it does not carry
 * across the boundary.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class ShadowPowersBehaviour : StateMachineBehaviour {

  override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
    animator.GetComponent<PlayerController>().InterruptActions();
    animator.GetComponent<PlayerController>().castingTechnique = true;
    animator.SetBool("QuickExit", false);
  }

  override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
    animator.GetComponent<PlayerController>().castingTechnique = false;
    animator.SetBool("QuickExit", false);
  }
}
