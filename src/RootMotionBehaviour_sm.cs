using UnityEngine;

public class RootMotionBehaviour_sm : StateMachineBehaviour {
    public bool rootMotion;
    EnemyDataScript eds;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Root motion is toggled only on the host or in single player.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
            return;
        }

        if (!eds) 
            eds = animator.GetComponentInParent<EnemyDataScript>();
        
        if(rootMotion){
            eds.EnableRootMotion();
        }
        else{
            eds.DisableRootMotion();
            // With root motion off, clears a leftover rotating flag unless a Turn is requested.
            if (eds.enemyController.rotating && !animator.GetBool("Turn")) {
                eds.enemyController.rotating = false;
            }
        }
        
    }
}
