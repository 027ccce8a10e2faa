/*
 * Picks a direction for an enemy to turn toward while looking around, on entry to its state
 * machine. A non-master multiplayer client only updates its selector and look turn through
 * EnemyDataScript. Otherwise a non-boss that has lost its target finishes the look-around at once;
 * if not, up to "lookArroundN" directions 45 degrees apart are probed, the indices that pass are
 * kept, one is picked at random and sent to the others. On exit the master or single-player game
 * resets "lookArroundN" to 8.
 */
using System.Collections;
using UnityEngine;

public class CautionLookTurnsBehaviour : StateMachineBehaviour {
    /// <summary>
    /// Indices of directions that passed every probe; reused and cleared on each entry.
    /// </summary>
    ArrayList possibilities;
    RaycastHit rayHit;
    EnemyDataScript eds;

    // OnStateMachineEnter is called when entering a state machine via its Entry Node

    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        
        if (!eds)
            eds = animator.GetComponentInParent<EnemyDataScript>();

        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
            eds.UpdateBehaviourSelector(stateMachinePathHash);
            eds.UpdateLookTurn();
        }
        else if (!eds.IsBoss() && animator.GetBool("LostTarget")) {
            eds.SetTrigger("FinishLookArround");
        }
        else {
            if (!eds)
                eds = animator.GetComponentInParent<EnemyDataScript>();

            // Holds the enemy still while it looks around.
            eds.enemyController.desiredSpeed = 0;

            /*** Calculate raycast point ***/
            Vector3 toPoint = eds.transform.forward * 1.5f;
            Vector3 position = eds.transform.position + Vector3.up;
            // The sweep starts 1.5 units out, rotated -45 degrees from forward, and each loop step
            // turns it 45 more, so index i points at -45 + 45 * i degrees; index 2 is 45 degrees.
            GARRINO.RotateVector(ref toPoint, -45, Vector3.up);
            /*** Loop to finde directions ***/
            if (possibilities == null) possibilities = new ArrayList();
            else possibilities.Clear();

            for (int i = 0; i < eds.AI.WorkingMemory.GetItem<int>("lookArroundN"); i++) {
                // A direction is kept only if NAVIGATION floor lies under both the full and the
                // half offset, no NAVIGATION hit lies between the enemy and the far floor point,
                // CheckWalkableFloor accepts that point, and nothing on AI_VISION blocks a 6-unit
                // ray at 1.7 units above it.
                if (Physics.Raycast(position + toPoint, -Vector3.up, out rayHit, 2f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {

                    // Saved because the next raycast overwrites rayHit.
                    Vector3 _point = rayHit.point;
                    if (Physics.Raycast(position + toPoint * .5f, -Vector3.up, out rayHit, 2f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
                        if (!GARRINO.RayBetweenPoints(position, _point + Vector3.up, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
                            if (eds.CheckWalkableFloor(ref _point, 1f)) {
                    	        if (!GARRINO.RayBetweenPoints(_point + Vector3.up * 1.7f, _point + Vector3.up * 1.7f + toPoint * 4, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION))) {
                                    possibilities.Add(i);
                                }
                            }
                        }
                    }
                }
                GARRINO.RotateVector(ref toPoint, 45f, Vector3.up);
            }
            if (possibilities.Count > 0) {
                animator.SetInteger("Selector", 1);
                // Draws a random slot in the list, then reads the direction index stored there;
                // with possibilities {0, 3, 5}, a draw of 1 gives LookTurnDir 3.
                int selection = possibilities.Count;
                selection = Random.Range(0, selection);
                selection = (int)possibilities[selection];
                animator.SetInteger("LookTurnDir", selection);
                eds.SendSelectorAndTurn(stateMachinePathHash, 1, selection);
            }
            else {
                // No usable direction ends the look-around.
                eds.SetTrigger("FinishLookArround");
            }
        }
    }

    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        // Only the master or single-player game resets the count.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster()) {
            // Do nothing.
        }
        else
            eds.AI.WorkingMemory.SetItem<int>("lookArroundN", 8);
    }
}
