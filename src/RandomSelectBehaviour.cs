using UnityEngine;

public class RandomSelectBehaviour : StateMachineBehaviour {
    public int numOfPossibilities;

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
            
        // Selector lands in 1..numOfPossibilities because the int max is exclusive. With
        // numOfPossibilities 0 it is 1.
        animator.SetInteger("Selector", Random.Range(1, numOfPossibilities + 1));

    }
}
