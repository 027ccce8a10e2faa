/*
 * Resolves what a shot light arrow hits. On the first collision it lazily caches the arrow's
 * LightArrowController, the summoner and a movement layer mask. It then ignores the summoner and
 * routes each hit to player damage, killing another enemy, a blocker, or a surface impact that in
 * single player leaves a temporary light orb. Each branch that doesn't return early posts a hit
 * sound and calls lc.Hit(true).
 */
using UnityEngine;

public class HurtPlayerLightArrow : MonoBehaviour
{
	/// <summary>
	/// Overwritten from the arrow's controller in Init.
	/// </summary>
	public EnemyDataScript summoner;

	private LightArrowController lc;

	public bool exploderLightOrb;

	public GameObject lightOrbPrefab;

	private int layerMask;

	/// <summary>
	/// Run lazily from OnCollisionEnter the first time lc is null.
	/// </summary>
	private void Init()
	{
		layerMask = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT_NO_ENEMIES);
		lc = GetComponent<LightArrowController>();
		summoner = lc.GetSummoner();
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (lc == null)
		{
			Init();
		}
		// Collisions before the arrow is shot are ignored.
		if (lc.wasShot)
		{
			if (collision.gameObject == summoner.gameObject)
			{
				return;
			}
			// Layer 16 hits count only when the collider is tagged LightAttackBlocker; any other
			// collider on that layer is passed through.
			if (collision.gameObject.layer == 16)
			{
				if (collision.collider.gameObject.tag != "LightAttackBlocker")
				{
					return;
				}
				base.transform.GetComponent<BoxCollider>().enabled = false;
				MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Hit/Other", base.gameObject);
				lc.Hit(true);
			}
			else
			{
				// A leaping player takes no damage here and falls through to the layer-mask or
				// generic hit branches.
				if (collision.collider.gameObject.CompareTag("Player") && !collision.collider.gameObject.GetComponent<PlayerController>().leaping)
				{
					collision.gameObject.GetComponent<PlayerController>().ReceiveDamage(true, summoner.enemyController);
					MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Hit/Player", base.gameObject);
					lc.Hit(true);
				}
				else if (collision.collider.CompareTag("Enemy"))
				{
					EnemyController component = collision.collider.GetComponent<EnemyController>();
					if (component != null)
					{
						// Kills the other enemy and parents the arrow to it so it sticks.
						component.eds.SimpleDie(Constants.KillTypes.Other, false, true);
						base.transform.SetParent(collision.collider.transform);
						base.transform.GetComponent<BoxCollider>().enabled = false;
					}
					MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Hit/Other", base.gameObject);
					lc.Hit(true);
				}
				else if ((layerMask & (1 << collision.gameObject.layer)) != 0)
				{
					GameObject gameObject = null;
					base.transform.GetComponent<BoxCollider>().enabled = false;
					MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Hit/Other", base.gameObject);
					lc.Hit(true);
					if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
					{
						// Spawns the orb one unit out along the first contact's normal; it lives 5
						// s and isn't resettable.
						gameObject = Object.Instantiate(lightOrbPrefab, collision.contacts[0].point + collision.contacts[0].normal, Quaternion.identity) as GameObject;
						gameObject.GetComponent<EnemyLight>().exploderLight = exploderLightOrb;
						gameObject.GetComponent<EnemyLight>().isReseteable = false;
						gameObject.GetComponent<EnemyLight>().aliveTime = 5f;
						gameObject.GetComponent<EnemyLight>().Init();
					}
				}
				else
				{
					base.transform.GetComponent<BoxCollider>().enabled = false;
					MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Hit/Other", base.gameObject);
					lc.Hit(true);
				}
			}
		}
	}
}
