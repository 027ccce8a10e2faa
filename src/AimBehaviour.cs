/*
 * Animator callbacks for an archer's aim state. Entry caches the enemy data and archer controller.
 * Each update, unless MultiAndNonMaster, sets isAiming only while no transition runs and notes
 * whether the next state is Shoot. Exit then clears aiming and AimPitch only when not heading into
 * Shoot.
 */
using UnityEngine;

public class AimBehaviour : StateMachineBehaviour {
	private EnemyDataScript eds; 
	private ArcherController ac;
	/// <summary>
	/// Zero means not yet hashed; it is filled once, on first entry.
	/// </summary>
	int ShootHash = 0;
	bool toShoot;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// First get enemy controller
		if (!eds) {
			eds = animator.transform.GetComponent<EnemyDataScript>();
		}

		if (!ac) {
			ac = eds.enemyController as ArcherController;	// Get Archer Controller
		}

		if (ShootHash == 0) {
			ShootHash = Animator.StringToHash("Base Layer.Aim.Shoot");
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
			return;
		}

		// A nonzero transition time means a blend is under way, so aiming is cleared while
		// blending.
		if (animator.GetAnimatorTransitionInfo (0).normalizedTime == 0.0f) {
			ac.isAiming = true;
		} else {
			ac.isAiming = false;
		}

		if (animator.GetNextAnimatorStateInfo (0).fullPathHash == ShootHash) {
			toShoot = true;
		} else {
			toShoot = false;
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
			return;
		}
		
		if (!toShoot) {
			// Leaving normally
			ac.isAiming = false;
			ac.doAimTLookAt = false;
			animator.SetFloat("AimPitch", 0.0f);
		} else {
		}
	}
}
