/*
 * Delayed explosion hitbox: StartExplosion arms a delay timer and swaps the Light child's
 * particles, Update enables the trigger collider when the delay elapses and disables it after
 * explosionTime, and the first non-leaping Player it touches takes damage and shuts it off early.
 */
using UnityEngine;

public class HurtPlayerExplosiveLight : MonoBehaviour {

    public float delayTime;
    private GARRINOTimer delayTimer;
    public float explosionTime;
    private GARRINOTimer explosionTimer;

    private Collider hitbox;

    void Start(){
        delayTimer = new GARRINOTimer();
        explosionTimer = new GARRINOTimer();

        hitbox = GetComponent<Collider>();
        hitbox.enabled = false;
    }

    public void StartExplosion() {
        // Relies on the timers created in Start, so it must not be called before this object's
        // Start has run.
        delayTimer.SetTarget(delayTime);

        try{
            transform.FindChild("Light").transform.FindChild("Particle_explode").gameObject.SetActive(true);
            transform.FindChild("Light").transform.FindChild("Particles_start").gameObject.SetActive(false);
        }catch{}
    }

	void Update () {
        if (delayTimer.Count()) {
            explosionTimer.SetTarget(explosionTime);
            hitbox.enabled = true;
        }

        if (explosionTimer.Count()) {
            hitbox.enabled = false;
        }
	}

    void OnTriggerEnter(Collider collider) {

        if (collider.gameObject.CompareTag("Player") && !collider.gameObject.GetComponent<PlayerController>().leaping) {
            collider.gameObject.GetComponent<PlayerController>().ReceiveDamage(true, null);
            hitbox.enabled = false;
        }
    }

}
