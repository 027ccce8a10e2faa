using UnityEngine;

/// <summary>
/// Skill screen: the skill tree (panelSkills) over the paused game. GameManager opens it
/// (LaunchSkillScreen) and closes it through Close when the skills button is pressed again; cancel
/// closes it too. A tutorial opened from a newly unlocked skill hides it and shows it again when it
/// closes.
/// </summary>
public class UISkillScreen : GameMenu
{
	#region Vars

	public UIPanelSkills panelSkills;

	public GameObject defaultButton;

	/// Frame in which the screen was last shown: the press that showed it is not taken again.
	private int enabledFrame = -1;

	#endregion

	#region Unity

	void Update()
	{
		if (!isActive || Time.frameCount == enabledFrame)
		{
			return;
		}

		KeepPadFocus(defaultButton);

		if (gm.playerInput.MenuCancel.WasPressed)
		{
			gm.BlockEsc();
			Close();
		}
	}

	#endregion

	#region Open / Close

	public override void EnableUI(bool isTrue)
	{
		base.EnableUI(isTrue);
		eventSystem.SetSelectedGameObject(null);

		if (isTrue)
		{
			enabledFrame = Time.frameCount;
		}
	}

	/// <summary>
	/// GameManager.SkillsScreen(false) hides the screen, clears gameSkillScreen and gives the game
	/// its time and effects back.
	/// </summary>
	public void Close()
	{
		if (!isActive)
		{
			return;
		}

		gm.SkillsScreen(false);
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Close);

		if (callerMenu != null)
		{
			callerMenu.EnableUI(true);
		}
	}

	#endregion
}
