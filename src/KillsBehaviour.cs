/*
 * Wraps the kill sub-state machine. On entry it interrupts actions, marks the player as killing,
 * sets leaping for Ledge and Ceiling kills, and turns off collisions between layers 10 and 25.
 * Exit turns those collisions back on.
 */
using UnityEngine;
using InControl;
using DG.Tweening;
public class KillsBehaviour : StateMachineBehaviour {

  override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
    animator.GetComponent<PlayerController>().InterruptActions();
    animator.GetComponent<PlayerController>().killing = true;
    if(animator.GetComponent<AssassinationSystemsController>().killType == Constants.KillTypes.Ledge ||
      animator.GetComponent<AssassinationSystemsController>().killType == Constants.KillTypes.Ceiling)  {
        animator.GetComponent<PlayerController>().leaping = true;
    }
    animator.SetBool("QuickExit", false);
    animator.SetBool("MultiKill", false);
    // IgnoreLayerCollision is a global physics setting, so it affects every object on these
    // layers, not just this player.
    Physics.IgnoreLayerCollision(10, 25, true);
  }

  override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
    // With MultiKill set, killing stays true so the next kill chains on. leaping is not cleared
    // here.
    if(!animator.GetBool("MultiKill")) animator.GetComponent<PlayerController>().killing = false; //For multiple kills
    animator.SetBool("QuickExit", false);
    Physics.IgnoreLayerCollision(10, 25, false);
  }
}
