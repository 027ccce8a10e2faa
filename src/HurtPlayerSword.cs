/*
 * Damages a non-leaping player entering the sword trigger, credited to the parent
 * EnemyDataScript's object found at Start, and posts the close-attack hit sound. The collider
 * stays enabled, so each new entry hits again.
 */
using UnityEngine;

public class HurtPlayerSword : MonoBehaviour {

    public GameObject summoner;

    void Start() 
    {
        EnemyDataScript eds = GetComponentInParent<EnemyDataScript>();
        if (eds)
            summoner = eds.gameObject;
    }

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.CompareTag("Player") && !collider.gameObject.GetComponent<PlayerController>().leaping) {
            collider.GetComponent<PlayerController>().ReceiveDamage(true, summoner.GetComponent<EnemyController>());
            MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Warrior/Attacks/CloseAttack/Hit", this.gameObject);
        }
    }
}
