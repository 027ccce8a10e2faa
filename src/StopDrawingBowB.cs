/*
 * On entering the state, caches the archer controller and sets the bow animator's Aim back to 0,
 * undoing the draw.
 */
using UnityEngine;

public class StopDrawingBowB : StateMachineBehaviour {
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

		ac.bowAnimator.SetInteger ("Aim", 0);
	}
}
