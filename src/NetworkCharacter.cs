/*
 * Smooths a networked character's pose on clients that do not own it, toward the last position and
 * rotation the owner sent through Photon serialization. OnPhotonSerializeView writes or reads a
 * synchronize flag, then position and rotation, then virtual animator and extra-data hooks for
 * subclasses to fill, so each writer and reader must keep the same order. Update, on remote copies
 * only, lerps toward the stored pose or snaps to it when far away. Two flags gate this:
 * synchronize travels in the stream and only the owner may set it, while syncTransform is changed
 * locally by RPC or by a delayed coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkCharacter : MonoBehaviour {

	//Animator
	public Animator animator;
	//PhotonView
	public PhotonView pView;

	/// <summary>
	/// Sent first in every packet; when false the writer sends nothing more and the reader stops
	/// reading, so both sides agree on the packet length.
	/// </summary>
	protected bool synchronize = true;
	/// <summary>
	/// Never serialized, so each client holds its own value.
	/// </summary>
	protected bool syncTransform = true;


	/// <summary>
	/// Target pose for remote copies, written only by the reading branch of OnPhotonSerializeView.
	/// </summary>
	protected Vector3 remoteCharPos = Vector3.zero;
	protected Quaternion remoteCharRot = Quaternion.identity;

	/// <summary>
	/// Lerp factor per frame is deltaTime times timeLerp: at deltaTime 0.02 and timeLerp 5 the
	/// character covers 10% of the remaining gap each frame.
	/// </summary>
	public float timeLerp = 5f;
	public float teleportDistance = 20f;

	private void Awake()
	{
		AwakeManually();
	}

	/// <summary>
	/// Virtual so subclasses can add lookups; references already assigned in the inspector are
	/// kept.
	/// </summary>
	protected virtual void AwakeManually()
	{
		//Get Animator and PView
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		if (pView == null)
		{
			pView = GetComponent<PhotonView>();
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Any exception thrown by these checks, including from a subclass IsBoss, skips this
		// frame's smoothing instead of propagating.
		try
		{
			if (!PhotonNetwork.connected || PhotonNetwork.room == null || 
				!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
			{
				return;
			}
            if (pView.isMine)
            {
                return;
            }

            //No update charpos if not wanted
            if (!syncTransform || !synchronize)
			{
                if (GARRINO.IsDebug())
                {
					Debug.LogWarning("SyncTransformDisabled because of: " + syncTransform + " " + synchronize);
                }

				return;
			}

			if (MonoSingleton<GameManager>.instance.gameCinematic && IsBoss())
			{
                if (GARRINO.IsDebug())
                {
					Debug.LogWarning("SyncTransformDisabled because of cinematic or boss");
                }
				return;
			}
		}
        catch(System.Exception e)
        {
            if (GARRINO.IsDebug())
            {
				Debug.LogWarning("SyncTransformDisabled because of: " + e.ToString());
            }

			return;
        }




		// Example: 25 units from the target with teleportDistance 20 snaps at once; 4 units away
		// with factor 0.1 moves 0.4 units this frame.
		float dis = (transform.position - remoteCharPos).magnitude;

		if (dis >= teleportDistance)
		{
			transform.position = remoteCharPos;
			transform.rotation = remoteCharRot;
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, remoteCharPos, Time.deltaTime * timeLerp);
			transform.rotation = Quaternion.Lerp(transform.rotation, remoteCharRot, Time.deltaTime * timeLerp);
		}


	}



	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(synchronize);
			if (!synchronize) { return; }

			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);

			SendAnimatorData(stream);
			SendExtraData(stream);

		}
		else
		{
			// The owner's value overwrites the local one, so a remote copy always follows the
			// owner's choice.
			synchronize = (bool)stream.ReceiveNext();
			if (!synchronize) { return; }

			remoteCharPos = (Vector3)stream.ReceiveNext();
			remoteCharRot = (Quaternion)stream.ReceiveNext();

			ReceiveAnimatorData(stream);
			ReceiveExtraData(stream);
		}
	}

	protected virtual void ReceiveAnimatorData(PhotonStream stream)
	{

	}

	protected virtual void SendAnimatorData(PhotonStream stream)
	{

	}

	protected virtual void SendExtraData(PhotonStream stream)
	{

	}

	protected virtual void ReceiveExtraData(PhotonStream stream)
	{

	}

	/// <summary>
	/// Only the owner may change the flag; remote copies get it from the stream.
	/// </summary>
	public void SetSynchronize(bool b)
	{
		if (!pView.isMine)
		{
			return;
		}
		synchronize = b;
	}


	public bool GetSynchronize()
	{
		return synchronize;
	}

	[PunRPC]
	public void EnableTransformSync()
	{
		syncTransform = true;
	}

	[PunRPC]
	public void DisableTransformSync()
	{
		syncTransform = false;
	}

	/// <summary>
	/// Waits s seconds of scaled game time, then toggles the flag on this client only; the methods
	/// are called directly, not sent as RPCs.
	/// </summary>
	public IEnumerator EnableTSyncInSecsCoroutine(float s, bool enable)
	{
		yield return new WaitForSeconds(s);

		if (enable)
		{
			EnableTransformSync();
		}
		else
		{
			DisableTransformSync();
		}
		yield break;
	}

	public void EnableTSyncInSecs(float s, bool enable)
	{
		StartCoroutine(EnableTSyncInSecsCoroutine(s, enable));
	}

	public bool IsEnemy()
	{
		if (this is NetworkEnemy)
		{
			return true;
		}
		return false;
		
	}


	/// <summary>
	/// Base characters are never bosses; NetworkEnemy overrides this.
	/// </summary>
	public virtual bool IsBoss()
	{
		return false;

	}

}
