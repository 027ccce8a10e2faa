/*
 * On entering the state, the head controller looks at a point one unit ahead of the eye bone along
 * the body's forward, at CURIOSITY priority.
 */
using UnityEngine;

public class LookFrontBehaviour : StateMachineBehaviour {
	private EnemyDataScript eds;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (!eds) {
			eds = animator.GetComponent<EnemyDataScript>();
		}

		eds.enemyHeadController.SetLookTarget (eds.enemyController.boneEyes.position + eds.transform.forward, 
			false, 1.0f, false, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY, false, false);
	}
}
