using UnityEngine;

/// <summary>
/// Picks the blinded reaction from the attention degree on entry, and on exit sets BlindedEnd so
/// the following transitions match the attention degree at that moment.
/// </summary>
public class BlindedReceivedBehaviour : StateMachineBehaviour {

    EnemyDataScript eds;
    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // eds is assigned only in the state machine enter and exit callbacks, so this relies on
        // OnStateMachineEnter having run first.
        eds.enemyHeadController.SetIdle();
    }

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        // Clears the previous blinding's exit code before this one starts.
        animator.SetInteger("BlindedEnd", 0);
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();
        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
            animator.SetInteger("Selector", 1);
        else
            animator.SetInteger("Selector", 0);
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        animator.SetInteger("BlindedStart", 0);
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();
        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT) {
            // BlindedEnd values: 3 for alert, 1 for unaware, 2 for any other degree.
            animator.SetInteger("BlindedEnd", 3);
            if (eds.IsWarrior() && !eds.w_unsheathed)
                eds.SetTrigger("Unsheathe");
        }
        else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.NORMAL)
            animator.SetInteger("BlindedEnd", 1);
        else
            animator.SetInteger("BlindedEnd", 2);
    }
}
