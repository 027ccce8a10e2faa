/*
 * Fires one arrow per pass through the shoot state: entry caches the archer controller and resets
 * fired, and updates call CreateLightArrow on the first frame after a third of the clip has
 * played.
 */
using UnityEngine;

public class ShootBehaviour : StateMachineBehaviour {
	private EnemyDataScript eds;
	private ArcherController ac;
	/// <summary>
	/// Cleared on each entry so every pass fires once; a looping clip still fires only once per
	/// entry.
	/// </summary>
	bool fired = false;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// First get enemy controller
		if (!eds) {
			eds = animator.GetComponent<EnemyDataScript>();
		}

		if (!ac) {
			ac = eds.enemyController as ArcherController;	// Get Archer Controller
		}

		fired = false;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		ac.isAiming = false;

		if (stateInfo.normalizedTime > 0.33f && !fired) {
			// Fire the arrow at the correct moment
			fired = true;
			ac.CreateLightArrow();
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (animator.GetInteger ("Aim") == 0) {
			// Leaving normally
			ac.isAiming = false;
		}
	}
}
