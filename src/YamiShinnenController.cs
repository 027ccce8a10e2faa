/*
 * A mine-type trigger. A non-leaping entrant disables it and starts the charge visuals and sound.
 * After warmUpTime it spawns the explosion and reports to the Yami controller. 0.25 seconds later
 * the deadly trigger turns on for triggerDeathTime, then the object is destroyed three seconds
 * after that.
 */
using UnityEngine;

public class YamiShinnenController : SafeTrigger {
	public GameObject triggerDeath;

	[Header("Graphic")]
	public GameObject chargeEffect;
	public GameObject explosion;
	public float vOffset;
	public BlendOutAlphaProjector boap1;
	public BlendOutAlphaProjector boap2;
	public ParticleSystem aura;

	[Header("Logic")]
	public float warmUpTime = 1.0f;
	public float triggerDeathTime = 4.0f;

	// Use this for initialization
	public override void Start () {
		base.Start ();
		typeTrigger = TRIGGER_TARGET.MINE;
		triggerDeath.SetActive (false);
	}

	void OnDisable() {
		// Cancels pending Invoke calls, so disabling the mine halts the explosion sequence at
		// whatever step it reached.
		CancelInvoke ();
	}

	protected override void DoTriggerEnter(Collider c) {
		if (!IsLeaping (c.gameObject)) {
			// Avoid the player from resetting the trigger
			isEnabled = false;

			// Visuals
			chargeEffect.SetActive (true);
			aura.Stop();
			boap1.enabled = true;
			boap2.enabled = true;
			
			Invoke ("YamiShinnenExplosion", warmUpTime);
			MonoSingleton<AudioManager>.instance.PostEvent ("Enemies/Yami/Attacks/Shinen/Activate", gameObject);
		}
	}

	void YamiShinnenExplosion() {
		GameObject effect = Instantiate (explosion, 
			transform.position + Vector3.up * vOffset, Quaternion.identity) as GameObject;

		effect.SetActive (true);
		MonoSingleton<YamiBossFight>.instance.yamiController.YamiShinnenExploded (this);

		Invoke ("EnableTriggerDeath", 0.25f);
	}

	void EnableTriggerDeath() {
		triggerDeath.SetActive (true);
		Invoke ("DisableTriggerDeath", triggerDeathTime);
	}

	void DisableTriggerDeath() {
		triggerDeath.SetActive (false);
		Destroy (gameObject, 3.0f);
	}

	/// <summary>
	/// Objects without a PlayerController count as not leaping, so they also set the mine off.
	/// </summary>
	private bool IsLeaping(GameObject obj) {
		PlayerController pController;
		pController = obj.GetComponent<PlayerController> ();
		
		if (pController != null) {
			if (pController.leaping) {
				return true;
			}
		}
		
		return false;
	}
}
