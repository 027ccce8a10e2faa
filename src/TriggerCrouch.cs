/*
 * Sets crouchTrigger on a PlayerController while its collider is inside this SafeTrigger and
 * clears it when the collider leaves. Colliders without a PlayerController are ignored.
 */
using UnityEngine;

public class TriggerCrouch : SafeTrigger
{

	GameObject player;

	public override void Start()
	{
		base.Start ();

		typeTrigger = TRIGGER_TARGET.MINE;
	}


	protected override void DoTriggerEnter(Collider c)
	{	
		base.DoTriggerEnter (c);

		PlayerController pc = c.GetComponent<PlayerController> ();

		if (pc == null)
			return;

		pc.crouchTrigger = true;
	}

	protected override void DoTriggerExit(Collider c)
	{
		base.DoTriggerExit (c);

		PlayerController pc = c.GetComponent<PlayerController> ();

		if (pc == null)
			return;

		pc.crouchTrigger = false;
	}
}
