/*
 * Synchronizes a flying patroller and its separate light object across clients. The owner streams
 * the light's position, then the active states of this object and the light, then the patroller
 * state; other clients store the position in correctPos and apply the flags and state immediately.
 * Update on non-owners moves both the patroller and its light toward correctPos, snapping when too
 * far. RPCs create the light locally, reinitialize it, or explode it.
 */
using UnityEngine;

public class NetworkFlyingPatroler : MonoBehaviour {

	public FlyingPatroler fPatroler;
	public PhotonView pView;
	/// <summary>
	/// Target written by the reading branch and consumed by Update.
	/// </summary>
	public Vector3 correctPos;
	public float teleportDistance = 20f;
	/// <summary>
	/// At deltaTime 0.02 this factor of 1 closes 2% of the gap per frame.
	/// </summary>
	public float timeLerp = 1f;
	

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Only the light's position is sent, yet Update applies it to both the patroller and
			// the light.
			stream.SendNext(fPatroler.enemyLight.transform.position);
			SendExtraData(stream);
		}
		else
		{

			correctPos = (Vector3)stream.ReceiveNext();
			ReceiveExtraData(stream);
		}
	}


	protected void SendExtraData(PhotonStream stream)
	{
		CheckFPatroller();
		// Order is this object's active state, the light's active state, then the state;
		// ReceiveExtraData reads in that order.
		stream.SendNext(transform.gameObject.activeInHierarchy);
		stream.SendNext(fPatroler.enemyLight.gameObject.activeInHierarchy);
		stream.SendNext(fPatroler.state);
	}


	protected void ReceiveExtraData(PhotonStream stream)
	{
		CheckFPatroller();
		// Deactivating this GameObject also stops this component's Update.
		transform.gameObject.SetActive((bool)stream.ReceiveNext());
		fPatroler.enemyLight.gameObject.SetActive((bool)stream.ReceiveNext());
		// Unboxed as an int before the enum conversion, so the value must arrive as an int.
		fPatroler.state = (FlyingPatroler.FlyingPatrolerState)(int)stream.ReceiveNext();
	}

	public void Update()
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

		



		// Distance is measured from the patroller, but both transforms snap or lerp together.
		float dis = (fPatroler.transform.position - correctPos).magnitude;

		if (dis >= teleportDistance)
		{
			fPatroler.transform.position = correctPos;
			fPatroler.enemyLight.transform.position = correctPos;
			
		}
		else
		{
			fPatroler.transform.position = Vector3.Lerp(fPatroler.transform.position, correctPos, Time.deltaTime * timeLerp);
			fPatroler.enemyLight.transform.position = Vector3.Lerp(fPatroler.enemyLight.transform.position, correctPos, Time.deltaTime * timeLerp);
		}
	}

	[PunRPC]
	public void InitSLRPC()
	{
		// Each client instantiates its own light with a plain Instantiate, links the summoner only
		// if a HikaruController is found, then runs Init.
		HikaruController hik = FindObjectOfType<HikaruController>();

		GameObject temp1 = Instantiate(fPatroler.enemyLightPrefab);
		fPatroler.enemyLight = temp1.GetComponent<EnemyLight>();
		if (hik)
		{
			fPatroler.enemyLight.summoner = hik.eds;
		}
		fPatroler.enemyLight.flyingPatrolerView = fPatroler.pView;
		fPatroler.enemyLight.exploderLight = true;
		fPatroler.enemyLight.isReseteable = false;
		fPatroler.enemyLight.Init();
	}

	[PunRPC]
	public void ReInitRPC()
	{
		// The light is reinitialized before the patroller.
		fPatroler.enemyLight.Init();
		fPatroler.Init();
	}

	[PunRPC]
	public void ExplodeEnemyLightRPC(float t)
	{
		fPatroler.enemyLight.Explode(t);
	}

	public void CheckFPatroller()
	{
		if (!fPatroler)
		{
			fPatroler = GetComponent<FlyingPatroler>();
		}
	}

}
