/*
 * On entering the state, caches the archer controller and sets the bow animator's Aim to 1 so the
 * bow draws along with the character; exit does nothing.
 */
using UnityEngine;

public class StartDrawingBowB : StateMachineBehaviour {
	private EnemyDataScript eds;
	private ArcherController ac;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// First get enemy controller
		if (!eds) {
			eds = animator.GetComponent<EnemyDataScript>();
		}

		if (!ac) {
			ac = eds.enemyController as ArcherController;	// Get Archer Controller
		}

		ac.bowAnimator.SetInteger ("Aim", 1);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
}
