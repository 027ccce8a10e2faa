/*
 * Mirrors a quick draw onto the separate bow animator. Entry sets the bow's Aim and
 * UnsheatheAttack to 1. Exit clears UnsheatheAttack on both the character and bow animators but
 * leaves the bow's Aim at 1.
 */
using UnityEngine;

public class QuickDrawBowB : StateMachineBehaviour {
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
		ac.bowAnimator.SetInteger ("UnsheatheAttack", 1);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetInteger ("UnsheatheAttack", 0);
		ac.bowAnimator.SetInteger ("UnsheatheAttack", 0);
	}
}
