/*
 * Runs the end-of-level score screen. Start stops music, posts the score screen audio event, finds
 * the ScorePanel, takes scene data from LevelState and calls FillEnding, which also saves. Update
 * turns menu accept and cancel into simulated clicks on the continue and back buttons. The
 * handlers load the next scene, the main menu with the chapter menu, or the same level again, and
 * loadingNewLevel lets only the first request load.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreScreen : MonoBehaviour
{
	private GameManager gm;

	public GameData.LevelStats levelStats;

	public MySceneData sceneData;

	private LevelState levelState;

	public ScorePanel panel;

	public Button buttonBack;

	public Button buttonContinue;

	private bool loadingNewLevel;

	private void Start()
	{
		this.gm = MonoSingleton<GameManager>.instance;
		this.levelState = MonoSingleton<LevelState>.instance;
		MonoSingleton<AudioManager>.instance.StopMusic();
		MonoSingleton<MusicManager>.instance.StopCombatMusicOnly();
		MonoSingleton<AudioManager>.instance.PostEvent("Menu/Scorescreen/Start", null);
		if (this.panel == null)
		{
			// Looks for a child named "Panel" first, then for any ScorePanel among the children.
			Transform panelTransform = base.transform.FindChild("Panel");
			this.panel = panelTransform != null ? panelTransform.GetComponent<ScorePanel>() : null;
		}
		if (this.panel == null)
		{
			this.panel = base.GetComponentInChildren<ScorePanel>();
		}
		if (this.gm.GetIsMultiplayer())
		{
			// In multiplayer the back button is hidden, and Update also ignores cancel.
			this.buttonBack.gameObject.SetActive(false);
		}
		if (this.levelStats == null || this.levelStats.levelName.Length < 2)
		{
			this.levelStats = this.levelState.currentLevelStats;
		}
		if (this.levelState.currentSceneData != null)
		{
			// Takes lastGameSceneData, not currentSceneData, so the panel describes the level last
			// played.
			this.sceneData = this.levelState.lastGameSceneData;
		}
		this.panel.FillEnding(this.sceneData);
	}

	private void Update()
	{
		if (this.gm.playerInput.MenuAccept.WasPressed)
		{
			GARRINO.SimulateButtonClick(this.buttonContinue, this.gm.GetEventSystemRaw());
			// Returning here keeps accept and cancel pressed in the same frame from both firing.
			return;
		}
		if (this.gm.playerInput.MenuCancel.WasPressed && !this.gm.GetIsMultiplayer())
		{
			GARRINO.SimulateButtonClick(this.buttonBack, this.gm.GetEventSystemRaw());
		}
	}

	public void LaunchLevelSelection()
	{
		if (this.loadingNewLevel)
		{
			return;
		}
		this.loadingNewLevel = true;
		this.gm.SetLaunchChapterMenu(true);
		MonoSingleton<GARRINOSceneManager>.instance.LoadScene("MainMenu", false, true, 0.5f, false, false);
	}

	public void ButtonContinue()
	{
		if (this.loadingNewLevel)
		{
			return;
		}
		this.loadingNewLevel = true;
		MonoSingleton<GARRINOSceneManager>.instance.LoadScene(null, true, true, 0.5f, false, false);
	}

	public void ButtonReplay()
	{
		// Replay also requires the back button to be interactable.
		if (this.buttonBack.interactable && !this.loadingNewLevel)
		{
			this.loadingNewLevel = true;
			MonoSingleton<GARRINOSceneManager>.instance.LoadScene(this.sceneData.sceneName, false, true, 0.5f, false, false);
		}
	}
}
