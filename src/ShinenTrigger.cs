/*
 * Uses a sphere trigger to collect enemies while the owner's selected shadow power is Shinen.
 * ThrowShinen marks the trigger as used, spawns an explosion above the ground below it, calls
 * aiBlackboard.BlackHole from a coroutine, and then clears both victim lists. SetOwner must be
 * called first: ThrowShinen returns early without an owner, and the trigger callbacks read the
 * owner's playerController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShinenTrigger : MonoBehaviour {

	public bool triggered = false;
	public GameObject explosionPrefab;

	private ShadowSystemsController shadowSystemOwner;
	private float delay = 0f;

	public List<EnemyController> enemies;

	public EnemyController carrier;


	void Awake() { 

		enemies = new List<EnemyController>();
		// Setting the radius in Awake overrides whatever radius the collider was saved with.
		GetComponent <SphereCollider>().radius = 4f;
	}

	void Start () {

	}

	public void SetOwner(ShadowSystemsController s)
	{
		shadowSystemOwner = s;
	}

	public void ThrowShinen()
	{
		if (shadowSystemOwner == null)
			return;

		triggered = true;

		StartCoroutine (Shinen ());

		// Three or more entries in the owner's techniqueVictims unlock the achievement. The count
		// is checked before the Clear further down empties the list.
		if (shadowSystemOwner.techniqueVictims.Count >= 3)
		{
			// GET ACHIEVEMENT
			MonoSingleton<GameManager>.instance.TriggerAchievement (GameManager.ACHIEVEMENTS.GOD_EATER);
		}

		RaycastHit hitGround;
		Vector3 spawnPos;
		// Casts 2 units down from 0.25 units above the object to find the ground. If nothing is
		// hit it uses the object's own position. The explosion then spawns 2 units above that
		// point.
		if (Physics.Raycast (transform.position + Vector3.up * 0.25f, -Vector3.up, out hitGround, 2f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT)))
		{
			spawnPos = hitGround.point;
		}
		else
			spawnPos = transform.position;

		GameObject explosion = Instantiate (explosionPrefab, spawnPos + Vector3.up*2f, Quaternion.identity) as GameObject;
		explosion.SetActive (true);
		shadowSystemOwner.techniqueVictims.Clear ();
		enemies.Clear ();
	}

	/// <summary>
	/// Only the locally owned player collects enemies, and the list stops changing once triggered
	/// is set. The Contains check keeps an enemy from being added twice while it stays inside.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if (!shadowSystemOwner.playerController.isMine)
			return;

		if (triggered)
			return;

		if (other.gameObject.CompareTag ("Enemy"))
		{
			if (shadowSystemOwner.selectedShadowTechnique.GetPowerID () != SkillData.ShadowPowerID.Shinen)
				return;

			EnemyController e = other.GetComponent<EnemyController> ();
			if (!enemies.Contains (e))
			{
				enemies.Add(e);
			}
		}			
	}

	void OnTriggerExit(Collider other)
	{
		if (!shadowSystemOwner.playerController.isMine)
			return;

		if (triggered)
			return;

		if (other.gameObject.CompareTag ("Enemy"))
		{
			EnemyController e = other.GetComponent<EnemyController> ();
			if (enemies.Contains (e))
			{
				enemies.Remove(e);
			}
		}			
	}

	IEnumerator Shinen()
	{
		// delay is private and is never changed from 0, so BlackHole is called after a single
		// coroutine yield, 1.3 units above the object.
		yield return new WaitForSeconds (delay);
		MonoSingleton<aiBlackboard>.instance.BlackHole (this.transform.position + new Vector3(0, 1.3f, 0));
	}
}
