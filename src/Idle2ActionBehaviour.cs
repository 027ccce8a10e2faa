using UnityEngine;

/// <summary>
/// Clearing IdleSelector on exit keeps the next entry from reusing the old idle variant.
/// </summary>
public class Idle2ActionBehaviour : StateMachineBehaviour {

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        //////To Undo Idle_2_Action states//////
        animator.SetInteger("IdleSelector", 0);
    }
}
