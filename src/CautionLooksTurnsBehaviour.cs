/*
 * Decides on state machine entry whether an enemy has room to look around. A non-master client
 * only updates its selector. Otherwise the enemy stops and up to "lookArroundN" directions 45
 * degrees apart are tested for a clear sphere cast and for floor under four points along each.
 * Selector becomes 1 when any direction passes and 0 otherwise, and is sent with
 * SendBehaviourSelector.
 */
using UnityEngine;

public class CautionLooksTurnsBehaviour : StateMachineBehaviour {
    RaycastHit rayHit;
    EnemyDataScript eds;

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();

        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
            eds.UpdateBehaviourSelector(stateMachinePathHash);

        }
        else {
            if (!eds)
                eds = animator.GetComponentInParent<EnemyDataScript>();

            eds.enemyController.desiredSpeed = 0;

            /*** Calculate raycast point ***/
            Vector3 toPoint = eds.transform.forward;
            Vector3 position = eds.transform.position + Vector3.up * 1.5f;
            Vector3 raypoint = eds.transform.position + Vector3.up * 2;
            GARRINO.RotateVector(ref toPoint, -45, Vector3.up);
            /*** Loop to finde directions ***/

            int _continue = 0;
            int i = 0;
            for (; i < eds.AI.WorkingMemory.GetItem<int>("lookArroundN"); i++) {
                //Make sure there no obstacle in front
                if (!GARRINO.SphereCastBetweenPoints(position, position + toPoint * 4.0f, 0.5f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
                    // Floor must be hit under points 0.5, 1, 1.5 and 2 units out, cast from 2
                    // units above the enemy, within 3 or 4 units.
                    if (Physics.Raycast(raypoint + toPoint * .5f, -Vector3.up, out rayHit, 3f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
                        if (Physics.Raycast(raypoint + toPoint, -Vector3.up, out rayHit, 3f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
                            if (Physics.Raycast(raypoint + toPoint * 1.5f, -Vector3.up, out rayHit, 4f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
                                if (Physics.Raycast(raypoint + toPoint * 2f, -Vector3.up, out rayHit, 4f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
                                    // The loop's i++ then makes i 99, the value tested after the
                                    // loop; with lookArroundN of 8, a failed sweep leaves i at 8
                                    // and Selector at 0.
                                    i = 98;
                                }
                            }
                        }
                    }
                }
                // Turns the probe 45 degrees for the next index.
                GARRINO.RotateVector(ref toPoint, 45f, Vector3.up);
            }
            _continue = (i == 99) ? 1 : 0;
            animator.SetInteger("Selector", _continue);
            eds.SendBehaviourSelector(stateMachinePathHash, _continue);
        }
    }
}
