/*
 * Asks the assassination system to check for a silent kill on every frame this state is active.
 */
using UnityEngine;
using InControl;
public class CheckSilentKillBehaviour : StateMachineBehaviour {
  override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.GetComponent<AssassinationSystemsController>().CheckSilentKill();
  }
}
