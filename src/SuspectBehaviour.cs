using UnityEngine;

public class SuspectBehaviour : StateMachineBehaviour {
    EnemyDataScript eds;

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();


        // Warriors get 1 with the sword drawn, otherwise 0. Archers always get 0. Other types keep
        // the old Selector.
        if (eds.IsWarrior()) { // Different suspect depending on the unsheathed consistency
            
            if (eds.w_unsheathed)
                animator.SetInteger("Selector", 1);
            else
                animator.SetInteger("Selector", 0);
        }
        else if (eds.IsArcher()) {
            animator.SetInteger("Selector", 0);
        }
        
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        // Clears a SuspectTrigger left over from inside the state.
        animator.ResetTrigger("SuspectTrigger");
    }

}
