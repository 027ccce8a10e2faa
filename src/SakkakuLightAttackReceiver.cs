/*
 * Calls Activate on the linked Sakkaku when a collider on layer 21 hits it.
 */
using UnityEngine;

public class SakkakuLightAttackReceiver : MonoBehaviour
{
	public Sakkaku sakkaku;

	void Start()
	{
	}

	void Update()
	{
	}

	private void OnCollisionEnter(Collision c)
	{
		if (c.collider.gameObject.layer == 21)
		{
			sakkaku.Activate();
		}
	}
}
