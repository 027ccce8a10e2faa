/*
 * On entering the state, writes Selector from the enemy's attention: 2 for ALERT, 1 for CAUTION or
 * permanentCaution, else 0; ALERT is tested first, so it wins over permanentCaution.
 */
using UnityEngine;

public class AimExitBehaviour : StateMachineBehaviour {
	private EnemyDataScript eds;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// First get enemy controller
		if (!eds) {
			eds = animator.GetComponent<EnemyDataScript>();
		}

		if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT) {
			animator.SetInteger ("Selector", 2);
		} else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION || eds.permanentCaution) {
			animator.SetInteger ("Selector", 1);
		} else {
			animator.SetInteger ("Selector", 0);
		}
	}
}
