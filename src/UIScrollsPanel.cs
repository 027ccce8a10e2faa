using UnityEngine;
using I2.Loc;

/// <summary>
/// Collection of the scrolls found in the levels, opened from the pause menu. Every ScrollRow under
/// the panel stands for one scroll, in scroll id order: an obtained scroll shows its title and opens
/// its text in scrollTextGO (ScrollRow.Select); a missing one shows "?". Cancel closes the text
/// first, then the panel.
/// </summary>
public class UIScrollsPanel : GameMenu
{
	/// <summary>
	/// Localization of one scroll: its title and its text, in locGroup.
	/// </summary>
	[System.Serializable]
	public class ScrollEntry
	{
		public string titleID;
		public string textID;
	}

	#region Vars

	/// Reading panel with a UIScrollText, opened by ScrollRow.Select.
	public GameObject scrollTextGO;

	public string locGroup = "SCROLLS/";

	/// One entry per scroll id.
	public ScrollEntry[] scrolls;

	public GameObject defaultButton;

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
			UIScrollText scrollText = scrollTextGO.GetComponent<UIScrollText>();
			if (scrollText.isActive)
			{
				scrollText.EnableUI(false);
			}
			else
			{
				Close();
			}
		}
	}

	#endregion

	#region Open / Close

	/// <summary>
	/// Showing the panel fills the rows again, so scrolls obtained since the last time appear.
	/// </summary>
	public override void EnableUI(bool isTrue)
	{
		base.EnableUI(isTrue);
		eventSystem.SetSelectedGameObject(null);

		if (isTrue)
		{
			enabledFrame = Time.frameCount;
			FillRows();
		}
		else
		{
			scrollTextGO.GetComponent<UIScrollText>().EnableUI(false);
		}
	}

	public void Close()
	{
		if (!isActive)
		{
			return;
		}

		EnableUI(false);
		gm.BlockEsc();
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Close);

		if (callerMenu != null)
		{
			callerMenu.EnableUI(true);
		}
	}

	#endregion

	#region Rows

	void FillRows()
	{
		ScrollRow[] rows = GetComponentsInChildren<ScrollRow>(true);

		for (int i = 0; i < rows.Length && i < scrolls.Length; i++)
		{
			ScrollRow row = rows[i];
			bool obtained = gm.data.gameSkillTree.GetSkillScroll(i).obtained;

			row.SetGroup(locGroup);
			row.SetTextID(scrolls[i].textID);
			row.SetTittle(LocalizationManager.GetTranslation(locGroup, scrolls[i].titleID, string.Empty));
			row.SetUnlocked(obtained);
		}
	}

	#endregion
}
