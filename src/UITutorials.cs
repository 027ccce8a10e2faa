using UnityEngine;
using InControl;

/// <summary>
/// Single tutorial page shown over the game (GameManager.LaunchTutorial): a tutorial trigger, the
/// console, or a skill unlocked on the skill screen opens it. Opened during play it stops game time
/// until it is closed; opened by the skill screen it shows that screen again when it closes. It is
/// destroyed on close, so the next tutorial gets a fresh one.
/// </summary>
public class UITutorials : GameMenu
{
	#region Vars

	public TutorialPanel panel;

	public int tutIndex = 0;

	/// Set by GameManager.LaunchTutorial when the caller is the skill screen.
	public bool openedBySkillScreen = false;

	/// Frame in which the page was shown: the press that opened it does not close it.
	private int enabledFrame = -1;

	#endregion

	#region Input actions

	/// <summary>
	/// Input action named in a tutorial's description, by tutorial index; second gives the action for
	/// the second input mark. TutorialPanel.Fill writes their keys into the text. The indices of the
	/// skills come from SkillData.GetTutorialID.
	/// </summary>
	public static PlayerAction GetPlayerAction(int index, bool second = false)
	{
		GameManager.TSInputActions input = MonoSingleton<GameManager>.instance.playerInput;

		switch (index)
		{
			// Shadow leap: aim and leap.
			case 0: return second ? input.Run : input.Leap;
			// Shadow creation.
			case 4: return second ? input.Leap : input.CreateShadow;
			// Shadow powers (Sakkaku, Kage, Vision, Kunai, Shinen, Kurosuna): choose on the wheel, use.
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
			case 12: return second ? input.Power : input.PowerWheel;
			// Shadow vanish: make the bodies disappear.
			case 13: return second ? input.Assassinate : input.Interact;
			// Crow: mark an enemy.
			case 14: return second ? input.SummonRaven : input.Mark;
			// Stealth basics: kill and interact.
			default: return second ? input.Interact : input.Assassinate;
		}
	}

	#endregion

	#region Unity

	void Update()
	{
		if (!isActive || Time.frameCount == enabledFrame)
		{
			return;
		}

		if (gm.playerInput.MenuAccept.WasPressed || gm.playerInput.MenuCancel.WasPressed)
		{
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
	/// Fills the page for tutorial tutIndex. Outside the skill screen the game time stops and the
	/// pause button is blocked while the page shows.
	/// </summary>
	public void SetUp(int index)
	{
		tutIndex = index;
		panel.Fill(index, GetPlayerAction(index), GetPlayerAction(index, true));

		if (!openedBySkillScreen)
		{
			gm.gameTutorialsMenu = true;
			gm.SetTimeScalePause(true);
		}
	}

	public void Close()
	{
		if (!isActive)
		{
			return;
		}

		EnableUI(false);

		if (!openedBySkillScreen)
		{
			gm.gameTutorialsMenu = false;
			gm.SetTimeScalePause(false);
		}

		if (callerMenu != null)
		{
			callerMenu.EnableUI(true);
		}

		if (gm.playerInput.MenuCancel.WasPressed)
		{
			gm.BlockEsc();
		}
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.TutorialClose);
		Destroy(gameObject);
	}

	#endregion
}
