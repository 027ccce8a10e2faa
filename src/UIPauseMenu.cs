using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game pause menu. GameManager.PauseGame opens it (LaunchPauseMenu) and closes it (PauseClose);
/// cancel and Start close it through GameManager too. Its buttons resume, open the options, the
/// tutorials or the scrolls, and ask before restarting the chapter, going to the title screen or
/// quitting.
/// </summary>
public class UIPauseMenu : GameMenu
{
	#region Vars

	public GameObject defaultButton;

	/// Scrolls panel opened from this menu (from GameManager.prefabUIScrollsMenu), reused.
	private UIScrollsPanel scrollsPanel;

	#endregion

	#region Unity

	void Update()
	{
		if (!isActive)
		{
			return;
		}

		KeepPadFocus(defaultButton);
	}

	#endregion

	#region Open / Close

	public override void EnableUI(bool isTrue)
	{
		base.EnableUI(isTrue);
		eventSystem.SetSelectedGameObject(null);
	}

	/// <summary>
	/// Called by GameManager.PauseGame(false) after it has cleared gamePaused; the game effects and
	/// time are restored there.
	/// </summary>
	public void PauseClose()
	{
		EnableUI(false);
		if (gm.playerInput.MenuCancel.WasPressed)
		{
			gm.BlockEsc();
		}
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Close);

		// The caller menu, if any, gets the focus back.
		if (callerMenu != null)
		{
			callerMenu.EnableUI(true);
		}
	}

	#endregion

	#region Callbacks (ButtonClicks)

	public void ButtonResume()
	{
		if (!isActive)
		{
			return;
		}
		gm.PauseGame(false);
	}

	/// <summary>
	/// The options menu hides this one and shows it again when it closes.
	/// </summary>
	public void ButtonOptions()
	{
		if (!isActive)
		{
			return;
		}
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Confirm);
		gm.LaunchOptionsMenu(this);
	}

	/// <summary>
	/// The tutorials browser re-enables this menu when it closes.
	/// </summary>
	public void ButtonTutorials()
	{
		if (!isActive)
		{
			return;
		}
		EnableUI(false);
		gm.LaunchTutorialMenu(0, this);
	}

	public void ButtonScrolls()
	{
		if (!isActive)
		{
			return;
		}
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Confirm);

		if (scrollsPanel == null)
		{
			GameObject scrollsRoot = Instantiate(gm.prefabUIScrollsMenu, gm.prefabUIScrollsMenu.transform.position, gm.prefabUIScrollsMenu.transform.rotation) as GameObject;
			scrollsRoot.transform.SetParent(gm.GetCanvasInteractive().transform, false);
			scrollsRoot.name = "ScrollsMenu";

			scrollsPanel = scrollsRoot.GetComponent<UIScrollsPanel>();
		}

		scrollsPanel.callerMenu = this;
		EnableUI(false);
		scrollsPanel.EnableUI(true);
	}

	/// <summary>
	/// The three questions go through the event popup, which hides this menu and runs the action on
	/// YES (LevelState.RestartLevel, GoToTitleScreen, Application.Quit).
	/// </summary>
	public void ButtonRestart()
	{
		if (!isActive)
		{
			return;
		}
		gm.LaunchEventPopup(UIEventPopup.TypeEventPopup.AreYouSureRestart, gameObject, UIEventPopup.TypeConfirmation.YESNO);
	}

	public void ButtonMainMenu()
	{
		if (!isActive)
		{
			return;
		}
		gm.LaunchEventPopup(UIEventPopup.TypeEventPopup.AreYouSurMenu, gameObject, UIEventPopup.TypeConfirmation.YESNO);
	}

	public void ButtonQuit()
	{
		if (!isActive)
		{
			return;
		}
		gm.LaunchEventPopup(UIEventPopup.TypeEventPopup.AreYouSureQuit, gameObject, UIEventPopup.TypeConfirmation.YESNO);
	}

	#endregion
}
