using UnityEngine;

public class HurtPlayer : MonoBehaviour {
    public GameObject summoner;
    public int id;
    NewLightSlashController lightSlash;

    public float initVel, brakeRate;

    void Start() {
        lightSlash = transform.GetComponentInParent<NewLightSlashController>();
        summoner = lightSlash.GetSummoner();
    }

	void OnCollisionEnter(Collision collision) {
        // Warrior Light Projectile
        if (!lightSlash.hasCollidedWithPlayer && collision.collider.gameObject.CompareTag("Player") && !collision.collider.gameObject.GetComponent<PlayerController>().leaping) {
            transform.parent.GetComponent<AudioWarriorLightObject>().StopLightObjectAudio();
            collision.collider.gameObject.GetComponent<PlayerController>().ReceiveDamage(true, summoner.GetComponent<EnemyController>());
            lightSlash.hasCollidedWithPlayer = true;
        }
        else if(collision.collider.gameObject.layer == 16) // Warrior Light blocker
        {
            // On layer 16, only the LightAttackBlocker tag stops the slash and records the contact
            // point.
            if (collision.collider.gameObject.tag == "LightAttackBlocker") // Warrior Light blocker
            {
                GetComponent<SphereCollider>().enabled = false;     // Don't collide against anything anymore
                lightSlash.DeactiveCollider(id);
                lightSlash.CollisionSlash = collision.contacts[0].point;
            } else {
                return;     // Other objects on this layer are passed through
            }
        } else {   // Warrior Light against anything
            GetComponent<SphereCollider>().enabled = false;         // Don't collide against anything anymore
            lightSlash.CollisionSlash = collision.contacts[0].point;
            lightSlash.DeactiveCollider(id);
        }
        // Runs after any other contact, so each sphere handles at most one collision.
        GetComponent<SphereCollider>().enabled = false;             // Don't collide against anything anymore
	}
}
