using UnityEngine;

public class IntruderDeadBehaviour : StateMachineBehaviour {
    EnemyDataScript eds;

    public int numOfVictoryAnims;

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
            
        if (!eds) eds = animator.GetComponentInParent<EnemyDataScript>();
            // The player's killer plays variant 0. Others get a random variant
            // 1..numOfVictoryAnims, because the max is exclusive.
            if (MonoSingleton<aiBlackboard>.instance.playerKiller == eds.transform) animator.SetInteger("Selector", 0);
            else animator.SetInteger("Selector", Random.Range(1, numOfVictoryAnims+1));
        
    }
}
