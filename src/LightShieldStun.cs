/*
 * Stuns a non-leaping player entering the trigger toward this object's position, unless a linked
 * EnemyDataScript is set and dead; with none set it stuns.
 */
using UnityEngine;

public class LightShieldStun : MonoBehaviour {
    public EnemyDataScript eds;
    private void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.tag == "Player" && !collider.gameObject.GetComponent<PlayerController>().leaping) {
            if (eds != null && eds.isDead) {
                return;
            }
            collider.gameObject.GetComponent<PlayerController>().Stun(this.transform.position);
        }
    }
}
