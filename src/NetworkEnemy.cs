/*
 * Extends the character sync for enemies with a boss lookup through the EnemyDataScript component,
 * a queue of behaviour selector values delivered by RPC, and helpers that serialize head IK state
 * and the closest sensed player's view ID. EnQueueSelectorRPC fills the queue and GetSelector
 * drains it while searching for one path hash. SendEnemyVars and ReceiveEnemyVars write and read
 * the same values in the same order: head IK flag, head target, then player view ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkEnemy : NetworkCharacter
{
	/// <summary>
	/// Fetched in AwakeManually; IsBoss and the send and receive helpers all dereference it.
	/// </summary>
	protected EnemyDataScript eds;

	//RPC Variables
	protected class IntPair {
		public int behaviourPathHash;
		public int Selector;

		public IntPair(int bph, int sel)
		{
			behaviourPathHash = bph;
			Selector = sel;
		}
	}

	/// <summary>
	/// Selector values in arrival order, keyed by behaviour path hash.
	/// </summary>
	protected Queue<IntPair> selectorsInOrder = new Queue<IntPair>();


	public int remoteLastLookTurn = 0;


	protected override void AwakeManually()
	{
		base.AwakeManually();
		eds = GetComponent<EnemyDataScript>();
	}

	public override bool IsBoss()
	{
		return eds.IsBoss();
	}

	[PunRPC]
	public void EnQueueSelectorRPC(int pathHash, int val)
	{
		selectorsInOrder.Enqueue(new IntPair(pathHash, val));
		Debug.LogWarning("Setting Selector of sm:" +pathHash+ " via RPC");
	}

	[PunRPC]
	public void EnQueueSelectorAndLookTurnRPC(int pathHash, int val, int lookTurn)
	{
		EnQueueSelectorRPC(pathHash, val);
		// Only the latest look turn is kept; earlier values are overwritten.
		remoteLastLookTurn = lookTurn;
	}


	public int GetLastRemoteLookTurn()
	{
		return remoteLastLookTurn;
	}

	/// <summary>
	/// Dequeues until an entry matches, dropping every non-matching entry on the way. Example: with
	/// queue (A,1),(B,2),(A,3), GetSelector(B) discards (A,1), sets val to 2 and leaves (A,3). With
	/// no match the queue ends empty, val is untouched and the result is false.
	/// </summary>
	public bool GetSelector(int pathHash, ref int val)
	{
		while(selectorsInOrder.Count != 0)
		{
			IntPair ip = selectorsInOrder.Dequeue();
			if(ip.behaviourPathHash == pathHash)
			{
				Debug.LogWarning("Selector of sm:" + pathHash + " found!");
				val = ip.Selector;
				return true;
			}
		}
		Debug.LogWarning("Selector of sm:" + pathHash + " not found!");
		return false;
	}

	//Enemy Vars

	protected virtual void SendPlayerSensed(PhotonStream stream)
	{
		int pview;
		try
		{
			// A null anywhere in this chain is caught and INVALID_VIEW is sent instead, so the
			// reader always receives exactly one int.
			pview = eds.closestPlayerSensed.pController.pView.viewID;
		}catch(System.Exception)
		{
			pview = Constants.INVALID_VIEW;
		}

		stream.SendNext(pview);
	}

	protected virtual void ReceivePlayerSensed(PhotonStream stream)
	{
		int pView = (int)stream.ReceiveNext();
		eds.UpdateClosestPlayerSensed(pView);
	}

	protected void ReceiveHeadIKs( PhotonStream stream)
	{
		bool actf = (bool)stream.ReceiveNext();
		Vector3 head = (Vector3)stream.ReceiveNext();

		// Both values are read before this check, keeping the stream aligned even when no head
		// controller exists.
		if (eds.enemyHeadController)
		{
			eds.enemyHeadController.SetHeadIkActive(actf);
			eds.enemyHeadController.SetIKHeadTarget(head);
		}
	}

	protected void SendHeadIKs(PhotonStream stream)
	{
		bool actf = false;
		Vector3 head = Vector3.zero;
		// Falls back to false and zero when the head controller lookup fails, still sending two
		// values.
		try
		{
			actf = eds.enemyHeadController.IsHeadIKActive();
			head = eds.enemyHeadController.GetIKHeadTarget();
		}catch
		{
			Debug.LogWarning("enemyHeadControllerHas null IKC. sending default headIK stuff");
		}

		stream.SendNext(actf);
		stream.SendNext(head);

	}

	protected void SendEnemyVars(PhotonStream stream)
	{
		SendHeadIKs(stream);
		SendPlayerSensed(stream);

	}

	protected void ReceiveEnemyVars(PhotonStream stream)
	{
		ReceiveHeadIKs(stream);
		ReceivePlayerSensed(stream);
	}
}
