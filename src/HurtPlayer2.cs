/*
 * Damages a non-leaping player entering this trigger, crediting the summoner's EnemyController
 * found at Start, then disables its own collider so it stops hitting until re-enabled.
 */
using UnityEngine;

public class HurtPlayer2 : MonoBehaviour {
    public GameObject summoner;
    void Start() {
        summoner = GetComponent<NormalAttackController>().GetSummoner();
    }

    void OnTriggerEnter(Collider collider) {
        if(collider.gameObject.CompareTag("Player") && !collider.gameObject.GetComponent<PlayerController>().leaping) {
            collider.gameObject.GetComponent<PlayerController>().ReceiveDamage(true, summoner.GetComponent<EnemyController>());
            GetComponent<Collider>().enabled = false;
        }
    }
}
