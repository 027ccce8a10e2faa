/*
 * Collects every GARRINO_Cinematic2 in the scene and gives each its array position as its index,
 * which GetCinematic and GetSegment later look up. It also enables or disables the cinematics
 * together, and re-points their segments and every CinematicScript at the current player.
 */
using UnityEngine;

public class CinematicManager : MonoBehaviour
{
	private bool m_initialized;

	public GARRINO_Cinematic2[] cinematics;

	public void Init()
	{
		// Indices follow the order FindObjectsOfType returns, so they should be looked up at
		// runtime rather than stored in data.
		cinematics = Object.FindObjectsOfType<GARRINO_Cinematic2>();
		for (int i = 0; i < cinematics.Length; i++)
		{
			cinematics[i].SetIndex(i);
		}
		m_initialized = true;
	}

	public bool Initialized()
	{
		return m_initialized;
	}

	public void TurnCinematics(bool on)
	{
		GARRINO_Cinematic2[] array = cinematics;
		foreach (GARRINO_Cinematic2 cinematic in array)
		{
			// TurnCinematics(true) never enables the objects named TriggerCinematic335 or
			// TriggerCinematic334, but TurnCinematics(false) disables them like the rest.
			if (!(cinematic.gameObject.name == "TriggerCinematic335") || !on)
			{
				if (!(cinematic.gameObject.name == "TriggerCinematic334") || !on)
				{
					cinematic.enabled = on;
				}
			}
		}
	}

	public void InjectAragamiInCinematics()
	{
		GARRINO_Cinematic2[] array = cinematics;
		foreach (GARRINO_Cinematic2 cinematic in array)
		{
			cinematic.InjectAragamiInSegments();
		}
		CinematicScript[] cinematicScripts = Object.FindObjectsOfType<CinematicScript>();
		foreach (CinematicScript cinematicScript in cinematicScripts)
		{
			cinematicScript.InjectAragami();
		}
	}

	public GARRINO_Cinematic2 GetCinematic(int index)
	{
		// Only the upper bound is checked; an out-of-range index logs an error and returns null.
		if (index >= cinematics.Length)
		{
			Debug.LogError("No Cinematic with index: " + index);
			return null;
		}
		return cinematics[index];
	}

	public CinematicSegment GetSegment(int cIndex, int sIndex)
	{
		return GetCinematic(cIndex).GetSegment(sIndex);
	}
}
