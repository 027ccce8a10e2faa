/*
 * An end-of-level trigger for VR levels. When the player enters while the VR manager reports
 * in-game, the level variant decides the win condition. Infiltration always ends the level.
 * Assassinate ends it only when no living objective remains. Massacre ends it only when every
 * level enemy is dead. Ending loads nextScene in play-only mode, or returns to the editor
 * otherwise. A static flag stops a second ending until Reset clears it.
 */
using UnityEngine;
using CNTRL = Constants;

public class VR_TriggerEndLevel : VR_Trigger {

	public CNTRL.SCENES nextScene = CNTRL.SCENES.SCORE_SCREEN;
	/// <summary>
	/// Because the flag is static, it is shared by every instance; one trigger finishing blocks all
	/// the others until a Reset.
	/// </summary>
	static bool finished = false;

	// Use this for initialization
	public override void Start () {
        base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
        base.Update();
	}

    public override void OnTriggerEnter(Collider c)
    {
		if (!c.CompareTag("Player"))
		{
			return;
		}
		
        if (GetVR() == null)
        {
            Debug.LogError("OJU! No existe un VRManager!");
            return;
        }

		if (!GetVR().inGame)
		{
			return;
		}

		// The flag is checked here but set only in EndLevel, so a rejected assassinate or massacre
		// attempt can be retried by entering again.
		if (!finished)
		{
			switch(MonoSingleton<VRInfoContainer>.instance.vr_level_variant)
			{
				case VRInfoContainer.VR_LEVEL_VARIANT.INFLITRATION:
					EndInfiltrationLevel();
					break;

				case VRInfoContainer.VR_LEVEL_VARIANT.ASSASSINATE:
					EndAssassinateLevel();
					break;

				case VRInfoContainer.VR_LEVEL_VARIANT.MASSACRE:
					EndMassacreLevel();
					break;

				default:
					break;
			}		
		}
    }

	void EndLevel()
	{	
		finished = true;
		if (GetVR().isOnlyPlayable)
		{
			MonoSingleton<GARRINOSceneManager>.instance.LoadScene(GARRINO.SceneToString(nextScene));
		}
		else
		{
			GetVR().returnToEditor();
		}
	}

	void EndInfiltrationLevel()
	{
		EndLevel();
	}

	void EndAssassinateLevel()
	{
		// Any enemy that is not dead and is marked as an objective makes the method return early,
		// and the level does not end.
		foreach(EnemyDataScript enemy in MonoSingleton<LevelState>.instance.aliveEnemies)
		{
			if (!enemy.isDead && enemy.isObjective)
			{
				SubtitleData subtitle = new SubtitleData();
				subtitle.duration = 4.0f;
				subtitle.ID = "Assassinate";
				subtitle.text = "No has matado a todos tus objetivo";

				return;
			}
		}
		
        EndLevel();
	}

	void EndMassacreLevel()
	{
		MonoSingleton<LevelState>.instance.UpdateDeadEnemies();

		// UpdateDeadEnemies runs first so the count is current. With 12 level enemies, the level
		// ends only when 12 are counted dead.
		if (MonoSingleton<LevelState>.instance.deadEnemies.Count == MonoSingleton<LevelState>.instance.levelEnemies.Count)
        {
            EndLevel();
        }
        else
        {
			SubtitleData subtitle = new SubtitleData();
			subtitle.duration = 4.0f;
			subtitle.ID = "Assassinate";
			subtitle.text = "Pero macho, mata a todo quisqui, no?";
        }
	}

	public override void Reset()
	{
		base.Reset();
		finished = false;
	}
}
