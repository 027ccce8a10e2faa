/*
 * Base for scripted cinematics made of an ordered list of step delegates that subclasses register
 * with AddCinematicStep. Step runs them one at a time, and EndScript applies the enable/disable
 * object lists and then runs any steps not yet run. Start finds the player and resets the step
 * counter. The class also provides helpers for placing characters and going to the score screen.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CinematicScript : MonoBehaviour
{
	public delegate void CinematicStepFunction();

	protected GameManager gm;

	protected PlayerController pController;

	protected GameObject player;

	public int currentStepN;

	public bool finished;

	public bool skipping;

	public bool executed;

	protected List<CinematicStepFunction> cinematicSteps = new List<CinematicStepFunction>();

	public List<GameObject> gameObjectsToEnable;

	public List<GameObject> gameObjectsToDisable;

	public abstract void ExecuteScript();

	/// <summary>
	/// If player was already set, for example by InjectAragami, this keeps it and doesn't fetch it
	/// again.
	/// </summary>
	public virtual void Start()
	{
		gm = MonoSingleton<GameManager>.instance;
		if (player == null)
		{
			player = gm.GetPlayer();
			if ((bool)player)
			{
				pController = player.GetComponent<PlayerController>();
			}
		}
		if (cinematicSteps == null)
		{
			cinematicSteps = new List<CinematicStepFunction>();
		}
		Reset();
	}

	public void Reset()
	{
		currentStepN = 0;
		finished = false;
		skipping = false;
	}

	public void InjectAragami()
	{
		if (gm == null)
		{
			gm = MonoSingleton<GameManager>.instance;
		}
		player = gm.GetPlayer();
		pController = player.GetComponent<PlayerController>();
	}

	public void AddCinematicStep(CinematicStepFunction stepFunction)
	{
		cinematicSteps.Add(stepFunction);
	}

	public virtual void EndScript()
	{
		if (gameObjectsToEnable != null)
		{
			foreach (GameObject item in gameObjectsToEnable)
			{
				if (item != null)
				{
					item.SetActive(value: true);
				}
			}
		}
		if (gameObjectsToDisable != null)
		{
			foreach (GameObject item2 in gameObjectsToDisable)
			{
				if (item2 != null)
				{
					item2.SetActive(value: false);
				}
			}
		}
		if (!finished)
		{
			// Runs every remaining step so skipped cinematics still reach their final state; the
			// object lists are applied before the steps.
			while (Step())
			{
			}
		}
	}

	public bool Step()
	{
		// Returns false when there is nothing to run. Example: with 3 steps and currentStepN 1,
		// step 1 runs and returns true; the next call runs step 2, sets finished and returns
		// false.
		if (finished || currentStepN >= cinematicSteps.Count)
		{
			return false;
		}
		cinematicSteps[currentStepN]();
		currentStepN++;
		if (currentStepN >= cinematicSteps.Count)
		{
			finished = true;
			return false;
		}
		return true;
	}

	public void TransformCharacter(GameObject character, Vector3 position, Quaternion rotation, bool reset = true)
	{
		// Enemies are moved through EnemyDataScript.SetPosAndRot; other characters have their
		// transform set directly.
		if (character.GetComponent<EnemyDataScript>() != null)
		{
			character.GetComponent<EnemyDataScript>().SetPosAndRot(position, rotation);
		}
		else
		{
			character.transform.position = position;
			character.transform.rotation = rotation;
		}
		// Cloth is cleared after the move, so it doesn't stretch across the jump.
		if ((bool)character.GetComponent<PlayerController>())
		{
			character.GetComponent<PlayerController>().ClothClear();
		}
		else if ((bool)character.GetComponent<Yamiko>())
		{
			character.GetComponent<Yamiko>().ClothClear();
		}
	}

	public void NextLevel()
	{
		MonoSingleton<LevelState>.instance.SaveEndLevel();
		if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
		{
			MonoSingleton<GameManager>.instance.GetNetworkManagerRaw().EndLevelMulti();
		}
		else if (skipping)
		{
			MonoSingleton<GARRINOSceneManager>.instance.LoadScene(GARRINO.SceneToString(Constants.SCENES.SCORE_SCREEN), false, false, 0f, false, false);
		}
		else
		{
			MonoSingleton<GARRINOSceneManager>.instance.LoadScene(GARRINO.SceneToString(Constants.SCENES.SCORE_SCREEN), false, false, 1f, false, false);
		}
	}

	public void PlaceAragamis(Vector3 pos, Quaternion rot)
	{
		for (int i = 0; i < MonoSingleton<GameManager>.instance.players.Length; i++)
		{
			GameObject gameObject = MonoSingleton<GameManager>.instance.players[i];
			// Every player entry gets the same pose; null entries are skipped.
			if ((bool)gameObject)
			{
				gameObject.transform.position = pos;
				gameObject.transform.rotation = rot;
			}
		}
	}
}
