using UnityEngine;

public class InvincibilityBehaviour : StateMachineBehaviour {
    public float startInvinc;
    public float endInvinc = 1;
    EnemyDataScript eds;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();

        eds.isAttacking = true;

    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Invulnerable only strictly between startInvinc and endInvinc. normalizedTime passes 1 on
        // later loops, so with the defaults only the first loop is covered.
        if (stateInfo.normalizedTime > startInvinc && stateInfo.normalizedTime < endInvinc) {
            eds.isVulnerable = false;
        }
        else {
            eds.isVulnerable = true;
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Both flags are restored on exit wherever the clip stopped.
        eds.isVulnerable = true;
        eds.isAttacking = false;
    }
}
