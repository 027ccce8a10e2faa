/*
 * On entry, the master or single-player game draws a Selector from 1 to N (1 or 2 here) and sends
 * it; a non-master client only updates its selector.
 */
using UnityEngine;

public class CautionLooksBehaviour : StateMachineBehaviour {

    int N = 2;

    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {

        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
            animator.GetComponent<EnemyDataScript>().UpdateBehaviourSelector(stateMachinePathHash);
        }
        else {
            int selection = Random.Range(1, N + 1);
            animator.SetInteger("Selector", selection);
            animator.GetComponent<EnemyDataScript>().SendBehaviourSelector(stateMachinePathHash, selection);
        }
    }
}
