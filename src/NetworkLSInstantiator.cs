/*
 * Mirrors the positions of light spheres that child LightSphereInstantiator components create. In
 * multiplayer, Start builds one slot per child of lightSphereGO, leaving a null slot where a child
 * lacks the component. Serialization walks the slots in order, writing a presence flag and, when
 * present, position and rotation. The reader consumes values slot by slot whatever its own spheres
 * are, so every client needs the same children in the same order.
 */
using UnityEngine;

public class NetworkLSInstantiator : MonoBehaviour
{
	public GameObject lightSphereGO;
	public LightSphereInstantiator[] instantiators;

	private void Start()
	{
		if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
		{
			return;
		}

		// Slots are indexed by child index so slot i means the same sphere on every client.
		instantiators = new LightSphereInstantiator[lightSphereGO.transform.childCount];
		for(int i =0; i < lightSphereGO.transform.childCount; i++)
		{
			if(lightSphereGO.transform.GetChild(i).GetComponent<LightSphereInstantiator>() == null)
			{
				Debug.LogWarning("One LightSphereInstantiatorMissing");
				continue;
			}
			instantiators[i] = (lightSphereGO.transform.GetChild(i).GetComponent<LightSphereInstantiator>());
		}

	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			SendTransformsData(stream);
		}
		else
		{
			ReceiveTransformsData(stream);
		}
	}

	public void SendTransformsData(PhotonStream stream)
	{
		foreach (LightSphereInstantiator lsi in instantiators)
		{
			// A missing instantiator and a missing sphere both send just the false flag.
			GameObject t = lsi == null ? null : lsi.GetSphereLight();
			if(t == null)
			{
				stream.SendNext(false);
				continue;
			}

			stream.SendNext(true);
			stream.SendNext(t.transform.position);
			stream.SendNext(t.transform.rotation);
		}
	}

	public void ReceiveTransformsData(PhotonStream stream)
	{
		foreach (LightSphereInstantiator lsi in instantiators)
		{
			GameObject t = lsi == null ? null : lsi.GetSphereLight();

			// The flag, and when true both transform values, are always read so the stream stays
			// aligned even without a local sphere.
			if((bool)stream.ReceiveNext() == false)
			{
				if(t != null)
				{
					Debug.LogError("This client has One spherelight and in the master is null");
				}
				continue;
			}
			
			//Read remote stuff
			Vector3 p = (Vector3)stream.ReceiveNext();
			Quaternion q = (Quaternion)stream.ReceiveNext();

			if (t != null) {
				// This lerp runs once per received packet, not per frame; with deltaTime 0.02 each
				// packet closes 10% of the gap.
				t.transform.position = Vector3.Lerp(t.transform.position, p, Time.deltaTime * 5);
				t.transform.rotation = Quaternion.Lerp(t.transform.rotation, q, Time.deltaTime * 5);
			}
			else
			{
				Debug.LogError("Receving data from a LightSphere and in this client is null");
			}


		}
	}

}
