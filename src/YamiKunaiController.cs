/*
 * Drives a homing projectile. It waits kinematic until shot: at once, or once the linked area
 * attack has appeared and waitBeforeShoot runs out. Then it flies at constant speed along its
 * forward while FixedUpdate bends that forward toward a target, until it has turned maxDeviation
 * degrees from launch. A collision stops it, plays an effect, hides the core objects and destroys
 * it three seconds later. An expired lifeTimer also destroys it. Summoner, area attack and target
 * come in through the setters.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class YamiKunaiController : MonoBehaviour {
	[Header("Setteable Vars")]
	// Setteable vars
	public float speed = 10.0f;
	public float preImpactTTL = 5.0f;
	public float postImpactTTL = 3.0f;
	public float attraction = 0.2f;
	public float maxDeviation = 45.0f; // Max deviation in degrees from the instantiate vector
	public bool attractionEnabled = true;

	// Inspector vars
	public bool autoAssignTarget;
	public float waitBeforeShoot;
	public Transform customTarget;

	[Header("Visuals")]
	public GameObject destroyEffectGO;
	public GameObject[] CoreObjects;

	[Header("Non Setteable Vars")]
	// Non setteable vars
	// Public
	public float currentDeviation;
	public float lifeTimer;
	public bool wasShot;
	public bool hit;

	// Private
	private Vector3 initForward;
	private Vector3 playerDir;
	private Vector3 toObjective;
	private Vector3 desiredLookAt;
	private Rigidbody mainRigidbody;
	private PlayerController target;
	private EnemyDataScript summoner;
	private YamiAreaAttackController yaac;

	private void OnEnable() {
	}

	private void OnDisable() {
	}

	// Use this for initialization
	void Start () {
		wasShot = false;
		hit = false;
		mainRigidbody = GetComponent<Rigidbody> ();
		mainRigidbody.isKinematic = true;
		currentDeviation = 0.0f;
		// Launch direction, the reference that currentDeviation is measured against.
		initForward = transform.forward;
	}

	public EnemyDataScript GetSummoner() {
		return summoner;
	}

	public void SetSummoner(EnemyDataScript enemy) {
		summoner = enemy;
	}

	public void SetYamiAreaAttack(YamiAreaAttackController asdf) {
		yaac = asdf;
	}

	public void SetTarget(PlayerController pc) {
		target = pc;
	}

	public void Shoot() {
		wasShot = true;
		// Reparented to the level's temporary folder so it no longer moves with whatever spawned
		// it.
		transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
		mainRigidbody.isKinematic = false;
		mainRigidbody.velocity = transform.forward * speed;
		lifeTimer = preImpactTTL;

		// Check if there's a player to look for
		if (autoAssignTarget && target == null) {
			YamiController yc = MonoSingleton<YamiBossFight>.instance.yamiController;
			for (int i = 0; i < yc.yppds.Count; i++) {
				Vector3 toPlayer = (yc.yppds[i].ppd.player.transform.position - transform.position).normalized;

				if (Vector3.Dot (transform.forward, toPlayer) > 0.5f) {
					StartCoroutine (LookForTargets ());
					return;
				}
			}

			// Else nothing found
			autoAssignTarget = false;
			attractionEnabled = false;
		}
	}

	void Update () {
		if (!wasShot) {
			if(yaac != null) {
				if(yaac.appeared) {
					// The countdown runs only after yaac.appeared; it fires on the first frame the
					// wait is below zero.
					if(waitBeforeShoot < 0.0f) {
						Shoot();
					}
					else {
						waitBeforeShoot -= Time.deltaTime;
					}
				}
				else {
					// Do not start the timer
					return;
				}
			}
			else {
				Shoot();
			}
		}
		else if (wasShot && !hit) {
			// Velocity is rebuilt from forward every frame, so the turns made in FixedUpdate bend
			// the path.
			mainRigidbody.velocity = transform.forward * speed;
		}

		// Zero means idle: before Shoot and after Hit neither branch runs; counting past zero
		// clamps to 0 and calls Disappear once.
		if (lifeTimer > 0.0f) {
			lifeTimer -= Time.deltaTime;
		}
		else if(lifeTimer < 0.0f) {
			lifeTimer = 0.0f;
			Disappear ();
		}
	}

	void FixedUpdate() {
		// Homing stops once forward has turned maxDeviation degrees from initForward, 45 by
		// default.
		if (target && !hit && attractionEnabled && currentDeviation < maxDeviation) {
			playerDir = Vector3.zero;

			// With an area attack linked, aims at a lead point: chest plus half of the player's
			// direction scaled by clamped input speed times speed.
			if (yaac) {
				playerDir = target.direction;
				playerDir.Normalize ();
				playerDir *= Mathf.Clamp (target.controllerSpeed, 0.0f, 1.0f) * target.speed;
			}

			toObjective = target.boneChest.position + playerDir * 0.5f - transform.position;
			toObjective.Normalize ();

			if (Vector3.Dot (transform.forward, toObjective) > 0.5f) {
				// Example: attraction 0.2 mixes 80% of the current forward with 20% toward the
				// objective each physics step; no turn happens when the objective is over 60
				// degrees off.
				desiredLookAt = transform.forward * (1.0f - attraction) + toObjective * attraction;
				desiredLookAt.Normalize ();
				transform.LookAt (transform.position + desiredLookAt);
			}

			currentDeviation = Vector3.Angle (transform.forward, initForward);

			// A leaping player switches homing off for good.
			if (target.leaping) {
				attractionEnabled = false;
			}
		}
		else if (customTarget) {
			transform.LookAt (customTarget.position);
		}
		else if (!attractionEnabled && currentDeviation > 0.0f) {
			currentDeviation -= Time.fixedDeltaTime * 3.0f;
			desiredLookAt = (0.96f * desiredLookAt + 0.04f * transform.forward).normalized;
		}
	}

	IEnumerator LookForTargets() {
		// Polls every 0.2 seconds until a hit; each poll may replace target and attraction.
		while (!hit) {
			CheckReachableTarget ();

			yield return new WaitForSeconds (0.2f);
		}
	}

	void CheckReachableTarget() {
		PlayerController pc = MonoSingleton<GameManager>.instance.GetPlayer ().GetComponent<PlayerController> ();

		if (pc) {
			Vector3 toTarget = pc.boneChest.position - transform.position;

			// Close enough
			if (toTarget.magnitude < 15.0f) {
				// Only a player under 15 units away and within 60 degrees of forward becomes the
				// target.
				toTarget.Normalize ();

				// Aiming at it
				if (Vector3.Dot (transform.forward, toTarget) > 0.5f) {
					target = pc;

					// Pull becomes 0.02 when the sphere cast toward the chest returns true,
					// otherwise 0.08, both weaker than the default 0.2.
					if (GARRINO.SphereCastBetweenPoints(transform.position, target.boneChest.position, 0.1f, 
						GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION))) {
						attraction = 0.02f;
					}
					else {
						attraction = 0.08f;
					}
				}
			}
		}
	}

	public IEnumerator HitDelay(float delay) {
		yield return new WaitForSeconds (delay);

		Hit(true);
		Camera.main.GetComponent<CameraSettings> ().ShakeCamera2 (5.0f, 0, 3.0f);
	}

	public void Hit(bool instantFade = false) {
		mainRigidbody.velocity = Vector3.zero;
		mainRigidbody.isKinematic = true;
		hit = true;
		MonoSingleton<AudioManager>.instance.PostEvent ("Enemies/Yami/Attacks/Kunai/Hit", gameObject);
		StopCoroutine (LookForTargets ());
		GameObject effect = Instantiate(destroyEffectGO, transform.position, Quaternion.identity) as GameObject;
		effect.transform.parent = transform;

		for (int i = 0; i < CoreObjects.Length; i++) {
			CoreObjects [i].SetActive (false);
		}

		// Zeroing lifeTimer keeps Update from calling Disappear a second time.
		lifeTimer = 0.0f;
		Disappear ();
	}

	public void Disappear() {
		// Destruction waits 3 seconds, leaving time for the effect parented to this object.
		Invoke ("DestroyAreaAttackBit", 3.0f);
	}

	void DestroyAreaAttackBit() {
		Destroy (gameObject);
	}

	void OnCollisionEnter(Collision collision) {
		// Collisions before launch, and with the summoner's own object, are ignored.
		if (!wasShot) {
			return;
		}

		if (summoner != null) {
			if(collision.gameObject == summoner.gameObject) {
				return;
			}
		}

		// Layer 16 objects count only when tagged LightAttackBlocker; others on that layer are
		// ignored.
		if (collision.gameObject.layer == 16) {
			// Do not count hits unless with a light attack blocker
			if (collision.collider.gameObject.tag != "LightAttackBlocker") {
				return;
			}
			Hit (true);
		}
		else if (collision.collider.gameObject.CompareTag ("Player")
			&& !collision.collider.gameObject.GetComponent<PlayerController> ().leaping) {
			// Damage is credited to summoner.enemyController, so this path needs a summoner.
			collision.gameObject.GetComponent<PlayerController> ().ReceiveDamage (true, summoner.enemyController);
			Hit (true);
		}
		else {
			// Disable the only collider to not trigger more hits
			transform.GetComponent<SphereCollider>().enabled = false;
			Hit (true);
		}
	}
}
