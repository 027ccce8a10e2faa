/*
 * Builds and runs an options menu whose rows are generated from the serialized items list. Start
 * fills each of the four tab panels with one row per visible item, LoadData copies saved values
 * from gm.data.local into the items and onto the row widgets, and SelectTab(0) then shows the
 * first tab. Widget callbacks go through TriggerToggle, TriggerSlider or TriggerDirection. These
 * write the item's value fields and pass the item to ApplyChanges(OptionItem), which copies it
 * into gm.data.local and runs the matching group apply at once. Update drives tab and row
 * navigation with one shared input cooldown timer, and settings are saved only by the
 * parameterless ApplyChanges, which OptionsAccept runs before the menu destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

public class UIOptions : GameMenu
{
	/// <summary>
	/// One configurable setting and its current value; which value field matters depends on
	/// itemType and itemId. Toggles use valueToggle, sliders use valueFloat within
	/// valueSliderMin..valueSliderMax, and QUALITY plus the SPECIAL resolution and FPS rows keep an
	/// index in valueFloat. valueSpecial holds text for SPECIAL rows.
	/// </summary>
	[System.Serializable]
	public class OptionItem
    {
		public enum ITEM_TYPE
        {
			TOGGLE,
			SLIDER,
			QUALITY,
			SPECIAL
        }

		/// <summary>
		/// Picks the branch in ApplyChanges and LoadData, names the row "Row_&lt;number&gt;", and
		/// through its enum name forms the localization term OPTIONS/&lt;name&gt;.
		/// </summary>
		public ITEM_ID		itemId = ITEM_ID.NONE;
		/// <summary>
		/// When false the item gets no row and is skipped by ApplyChanges and LoadData.
		/// </summary>
		public bool			show = true;

		public OPTIONS_TAB	itemTab;
		public ITEM_TYPE	itemType;
		/// <summary>
		/// Only used as the first-language text when PopulatePanel has to add a missing
		/// localization term.
		/// </summary>
		public string		itemName;
		public bool			valueToggle = true;
		/// <summary>
		/// Slider value, or an index for QUALITY (0–2), VIDEO_FPS (0–2) and VIDEO_RESOLUTION (into
		/// Screen.resolutions); VIDEO_LEVEL_OF_DETAIL keeps a plain float here.
		/// </summary>
		public float		valueFloat = 0.5f;

		/// <summary>
		/// These bound and step the slider, and also bound VIDEO_LEVEL_OF_DETAIL, which is shown as
		/// a selector rather than a slider.
		/// </summary>
		public float		valueSliderMin;
		public float		valueSliderMax = 2;
		public float		valueSliderIncrements = 0.1f;
		public bool			valueIsSliderInt = false;

		/// <summary>
		/// For VIDEO_RESOLUTION this is the "widthxheight" text that ApplyChanges parses back into
		/// numbers.
		/// </summary>
		public object		valueSpecial;

		/// <summary>
		/// When false the item is left out on console, mobile, PS4 and Xbox One. On those platforms
		/// no row is built and ApplyChanges ignores the item. LoadData reads its value but does not
		/// touch its widgets.
		/// </summary>
		public bool			enableOnConsole = true;

		/// <summary>
		/// Set by PopulatePanel when the row is built. It stays unset for items that got no row, so
		/// LoadData and ApplyChanges skip those items before using it.
		/// </summary>
		public UIOption		uiOption;
	}
	/// <summary>
	/// Values 0–3 index panels and btnTabs, so both arrays must be in this order; NONE marks the
	/// state before the first SelectTab.
	/// </summary>
	public enum OPTIONS_TAB
	{
		NONE = -1,
		GENERAL,
		CONTROLS,
		VIDEO,
		AUDIO
	}
	/// <summary>
	/// The numeric ranges matter. ApplyChanges runs game settings for ids below 20, video settings
	/// for 23–39 and audio settings for 40 and above. Ids 20–22 (resolution, full screen, vsync)
	/// trigger no group apply per item, so new ids must be placed inside the right range.
	/// </summary>
	public enum ITEM_ID
    {
		NONE = -1,

		GENERAL_BLOOD			= 0,
		GENERAL_ENEMY_HUD		= 1,
		GENERAL_DISPLAY_SCORE	= 2,
		GENERAL_DISPLAY_DANGER_DIRECTION	= 3,
		GENERAL_REFLEX			= 4,
		GENERAL_LANGUAGE		= 5,
		GENERAL_SLOW_MOTION_KILLS = 6,

		CONTROLS_INVERT_CAMERA_X = 10,
		CONTROLS_INVERT_CAMERA_Y = 11,
		CONTROLS_MOUSE_SENSITIVITY_X = 12,
		CONTROLS_MOUSE_SENSITIVITY_Y = 13,
		CONTROLS_JOY_SENSITIVITY_X = 14,
		CONTROLS_JOY_SENSITIVITY_Y = 15,
		CONTROLS_VIBRATION		= 16,
		CONTROLS_CROUCH_TOGGLE	= 17,
		
		VIDEO_RESOLUTION		= 20,
		VIDEO_FULL_SCREEN 		= 21,
		VIDEO_VSYNC				= 22,
		VIDEO_GAMMA				= 23,
		VIDEO_FOV				= 24,
		VIDEO_ANTIALIASING		= 25,
		VIDEO_BLOOM				= 26,
		VIDEO_MOON_SHAFTS		= 27,
		VIDEO_DEPTH_OF_FIELD	= 28,
		VIDEO_AMBIENT_OCCLUSION	= 29,
		VIDEO_SSR				= 30,
		VIDEO_FPS				= 31,
		VIDEO_TEXTURE_QUALITY	= 32,
		VIDEO_SHADOW_DISTANCE	= 33,
		VIDEO_MOTION_BLUR		= 34,
		VIDEO_LEVEL_OF_DETAIL	= 35,

		AUDIO_MUSIC_VOLUME		= 40,
		AUDIO_SFX_VOLUME		= 41,
		AUDIO_MASTER_VOLUME		= 42,
		AUDIO_VO_ENABLE			= 43,
		AUDIO_ALERTMUSIC_ENABLE = 44,
		AUDIO_CINEMATIC_ENABLE = 45,
	}

	[Header("Management")]
	public GameObject[] btnTabs;
	public GameObject[] panels;
	public Button buttonCancel;
	public Button buttonExtra2;

	[Header("Helper")]
	public GameObject currentBtnTab;
	public GameObject currentPanel;
	public GameObject currentRow;
	public UIOption currentOption;

	/// <summary>
	/// Starts as NONE so that SelectTab(0) in Start does not hit its same-tab early return.
	/// </summary>
	public OPTIONS_TAB currentTab = OPTIONS_TAB.NONE;
	/// <summary>
	/// Index of the selected row within the panel's content; CenterToItem computes the scroll
	/// position from it rather than from the row's transform.
	/// </summary>
	public int rowChildId = 0;
	/// <summary>
	/// Used both to lay rows out in PopulatePanel and to scroll in CenterToItem, so layout and
	/// scrolling agree.
	/// </summary>
	public float rowHeight = 48f;

	public GameObject optionRowPrefab;

	/// <summary>
	/// Seconds since the last accepted directional or toggle input, in unscaled time. A held
	/// direction repeats each time the timer passes inputSpeedCooldown.
	/// </summary>
	float inputTimer = 0f;
	public float inputSpeedCooldown = 0.2f;

	/// <summary>
	/// Prefix for localization terms: each row uses it plus the ITEM_ID name, and the
	/// Low/Medium/High labels are read under it too.
	/// </summary>
	static string LocID = "OPTIONS/";

	[Header("Items")]
	public List<OptionItem> items = new List<OptionItem>();

	/// <summary>
	/// Order matters here. PopulatePanels creates the rows and sets each item's uiOption, and
	/// LoadData then writes saved values onto those widgets. Only after that is the first tab
	/// shown.
	/// </summary>
	override public void Start()
    {
		base.Start();

		PopulatePanels();

		LoadData();
		SelectTab(0);
    }

	/// <summary>
	/// Each panel receives only items whose itemTab matches, so the panel order must follow
	/// OPTIONS_TAB.
	/// </summary>
	public void PopulatePanels()
    {
		PopulatePanel(panels[0], OPTIONS_TAB.GENERAL);
		PopulatePanel(panels[1], OPTIONS_TAB.CONTROLS);
		PopulatePanel(panels[2], OPTIONS_TAB.VIDEO);
		PopulatePanel(panels[3], OPTIONS_TAB.AUDIO);
	}
	
	
	
	void Update()
    {
		if (isActive == false) return;

		//Rows!
		if (currentTab != OPTIONS_TAB.NONE)
        {
			// A device change drops the selection. If no row is selected and the latest input came
			// from an InControl device binding, row 0 is selected; other input leaves no row
			// selected.
			if (gm.deviceChanged)
				ClearRow();
			if (currentRow == null)
				if (gm.playerInput.LastInputType == InControl.BindingSourceType.DeviceBindingSource)
					SelectRow(0);
		}
		// Refreshed every frame from whichever row is selected, including one chosen by SelectRow
		// earlier in this frame.
		if (currentRow == null) currentOption = null;
		else currentOption = currentRow.GetComponent<UIOption>();

		//Escape Menu
		if (gm.playerInput.MenuTabRight.WasPressed) NextTab();
		else if (gm.playerInput.MenuTabLeft.WasPressed) PreviousTab();

		// Cancel or Start goes through buttonCancel's click and MenuExtra2 through buttonExtra2's,
		// so the buttons' own handlers decide what happens.
		if (gm.playerInput.MenuCancel.WasPressed || gm.playerInput.Start.WasPressed)
			GARRINO.SimulateButtonClick(buttonCancel, eventSystem);
		else if (gm.playerInput.MenuExtra2.WasPressed)
			GARRINO.SimulateButtonClick(buttonExtra2, eventSystem);

		// Up and Down need an analog value above 0.5 or a digital press, and both are gated by the
		// cooldown. Navigation wraps, so Up on the first row selects the last.
		if (currentRow == null) return;
		//Input Control
		if ((gm.playerInput.Up.IsPressed && gm.playerInput.Up.Value > 0.5f && inputTimer > inputSpeedCooldown) || gm.playerInput.DigitalUp.IsPressed && inputTimer > inputSpeedCooldown)
        {
			inputTimer = 0;
			int i = PreviousChildId(currentRow.transform);
			SelectRow(i);
        }
		else if ((gm.playerInput.Down.IsPressed && gm.playerInput.Down.Value > 0.5f && inputTimer > inputSpeedCooldown) || gm.playerInput.DigitalDown.IsPressed && inputTimer > inputSpeedCooldown)
        {
			inputTimer = 0;
			int i = NextChildId(currentRow.transform);
			SelectRow(i);
		}
        else
        {
			// Left and Right only act on selector and slider rows, while toggles flip on
			// MenuAccept. Flipping isOn also raises the toggle listener added in PopulatePanel, so
			// TriggerToggle runs from there as well as from the explicit call, writing the same
			// value.
			if (currentOption != null)
				if (currentOption.item != null)
					if (currentOption.item.itemType == OptionItem.ITEM_TYPE.QUALITY || currentOption.item.itemType == OptionItem.ITEM_TYPE.SLIDER || currentOption.item.itemType == OptionItem.ITEM_TYPE.SPECIAL)
					{
						if ((gm.playerInput.Right.IsPressed && gm.playerInput.Right.Value > 0.5f && inputTimer > inputSpeedCooldown) || (gm.playerInput.DigitalRight.IsPressed) && inputTimer > inputSpeedCooldown)
						{
							inputTimer = 0;
							TriggerDirection(currentRow, currentOption, true);
						}
						else if ((gm.playerInput.Left.IsPressed && gm.playerInput.Left.Value > 0.5f && inputTimer > inputSpeedCooldown) || (gm.playerInput.DigitalLeft.IsPressed) && inputTimer > inputSpeedCooldown)
						{
							inputTimer = 0;
							TriggerDirection(currentRow, currentOption, false);
						}
					}
					else if (currentOption.item.itemType == OptionItem.ITEM_TYPE.TOGGLE)
                    {
						if (gm.playerInput.MenuAccept.WasPressed)
                        {
							inputTimer = 0;
							currentOption.toggleToggle.isOn = !currentOption.toggleToggle.isOn;
							TriggerToggle(currentRow, currentOption);
                        }
                    }
        }
		// Unscaled time keeps repeat timing independent of the game's time scale; the clamp keeps
		// the timer bounded while idle.
		inputTimer += Time.unscaledDeltaTime;
		inputTimer = Mathf.Clamp(inputTimer, 0, 10f);
    }
	/// <summary>
	/// Scrolls the content so the row at rowChildId is visible, using the panel's first child as
	/// viewport and its first child as content. A row's top sits rowChildId * rowHeight below the
	/// content top, and finalPosition puts the row's bottom on the viewport's bottom. With
	/// rowHeight 48 and a 480-high viewport, row 12 has top 576 and finalPosition 144, so a content
	/// y below 144 becomes 144. Moving back to row 2 (top 96) with y at 144 sets y to 96, which
	/// puts that row at the top.
	/// </summary>
	public void CenterToItem(RectTransform obj)
    {
		RectTransform panelLocalTransform = currentPanel.transform.GetChild(0).GetComponent<RectTransform>();
		RectTransform rowsLocalTransform = panelLocalTransform.transform.GetChild(0).GetComponent<RectTransform>();
		float panelHeight = panelLocalTransform.rect.height;
		float localItemPosY = (rowChildId * rowHeight);
		float finalPosition = localItemPosY - panelHeight + rowHeight;

		if (localItemPosY >= panelHeight && rowsLocalTransform.localPosition.y < finalPosition)
		{
			Vector3 newLocalPos = rowsLocalTransform.localPosition;
			newLocalPos.y = finalPosition;
			rowsLocalTransform.localPosition = newLocalPos;
		}
		else if (rowsLocalTransform.localPosition.y > localItemPosY)
		{
			Vector3 newLocalPos = rowsLocalTransform.localPosition;
			newLocalPos.y = localItemPosY;
			rowsLocalTransform.localPosition = newLocalPos;
		}
    }
	override public void EnableUI(bool isTrue)
	{
		base.EnableUI(isTrue);
	}
	/// <summary>
	/// Returns at once when the menu is inactive. Otherwise it clears focus, re-enables the calling
	/// menu and destroys the whole menu object without saving.
	/// </summary>
	public void OptionsClose()
    {
		if (isActive == false) return;

		gm.BlockEsc();
		eventSystem.SetSelectedGameObject(null);
		if (callerMenu != null) callerMenu.EnableUI(true);
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Close);
		Destroy(gameObject);
    }
	/// <summary>
	/// Applies and saves every item, then closes.
	/// </summary>
	public void OptionsAccept()
	{
		ApplyChanges();
		OptionsClose();
	}
	/// <summary>
	/// SelectTab wraps out-of-range indexes: from AUDIO (3) the next is 4, which becomes GENERAL
	/// (0), and from GENERAL the previous is -1, which becomes AUDIO.
	/// </summary>
	public void NextTab()																											
	{
		SelectTab((int)currentTab + 1);
	}
	public void PreviousTab()
    {
		SelectTab((int)currentTab - 1);
	}

	/// <summary>
	/// Wraps n to 0–3 and fades the old panel out and the new one in through CanvasGroupTools. It
	/// also resets the row selection so the new tab starts with no row selected and rowChildId 0.
	/// The same-tab check runs before wrapping and before the move sound.
	/// </summary>
	public void SelectTab(int n)
    {
		if (n == (int)currentTab) return;
		AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Move);
		if (n > 3)
			n = 0;
		else if (n < 0)
			n = 3;

		if (currentPanel)
			currentPanel.GetComponent<CanvasGroupTools>().SetDesiredAlpha(0, true);
		if (currentBtnTab)
			TabVisuals(currentBtnTab, false);

		currentTab = (OPTIONS_TAB)n;
		currentBtnTab = btnTabs[n];
		currentPanel = panels[n];
		rowChildId = 0;

		currentPanel.GetComponent<CanvasGroupTools>().SetDesiredAlpha(1, true);
		ClearRow();

		TabVisuals(currentBtnTab, true);
	}

	/// <summary>
	/// Rebuilds one panel's rows from items, first destroying the existing children of the content
	/// (the panel's first grandchild, the same path SelectRow uses). Each kept row is placed by
	/// offsets: with rowHeight 48, the third row (actualI 2) spans -144 to -96 from the content
	/// top. actualI counts only rows actually built, so skipped items leave no gaps, and the
	/// content height ends as rows × rowHeight.
	/// </summary>
	void PopulatePanel(GameObject panel, OPTIONS_TAB tab)
    {
		Transform panelContent = panel.transform.GetChild(0).GetChild(0);
		RectTransform contentRT = panelContent.GetComponent<RectTransform>();
		int actualI = 0;
		for (int i = 0; i < panelContent.childCount; i++)
		{
			Destroy(panelContent.GetChild(i).gameObject);
		}
		foreach(OptionItem item in items)
        {
			if (item.itemTab != tab) continue;
			if (item.show == false)
				continue;
			// Items excluded on these platforms get no row and so no uiOption.
			if (item.enableOnConsole == false)
				if (Application.isConsolePlatform || Application.isMobilePlatform || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.XboxOne)
					continue;

			GameObject rowGO = Instantiate(optionRowPrefab);
			rowGO.name = "Row_" + (int)item.itemId;
			RectTransform rowRT = rowGO.GetComponent<RectTransform>();
			rowRT.SetParent(panelContent);
			rowRT.localPosition = Vector3.zero;
			rowRT.offsetMin = new Vector2(0, -rowHeight * (actualI + 1));
			rowRT.offsetMax = new Vector2(0, -rowHeight * (actualI));
			// A missing term is added to the first localization source, with itemName as its
			// first-language text, and logged as an error, so every row has a term to display.
			if (LocalizationManager.GetTermData(LocID + item.itemId.ToString()) == null)
			{
				TermData termData = LocalizationManager.Sources[0].AddTerm(LocID + item.itemId.ToString());
				termData.Languages[0] = item.itemName;
				Debug.LogError("Ojo! Anyadido automaticamente un termino a localizacion: " + LocID + System.Enum.GetName(typeof(ITEM_ID), item.itemId));
			}

			string localizationTerm = LocID + System.Enum.GetName(typeof(ITEM_ID), item.itemId);
			rowRT.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetDefaultStringFromTerm(localizationTerm);
			rowRT.GetChild(0).GetComponent<Localize>().SetTerm(LocID + System.Enum.GetName(typeof(ITEM_ID), item.itemId));
			rowRT.localScale = Vector3.one;

			// Links row and item both ways: widget callbacks reach the item through uiOption.item,
			// and LoadData and ApplyChanges reach the widgets through item.uiOption.
			UIOption uiOption = rowGO.GetComponent<UIOption>();
			uiOption.item = item;
			item.uiOption = uiOption;
			if (item.itemType == OptionItem.ITEM_TYPE.QUALITY || item.itemType == OptionItem.ITEM_TYPE.SPECIAL)
            {
				uiOption.gSelection.SetActive(true);
				uiOption.gToggle.SetActive(false);
				uiOption.gSlider.SetActive(false);
				// rowGO and uiOption are declared inside the loop, so each listener captures its
				// own row.
				uiOption.buttonSelectionLeft.onClick.AddListener(delegate
				{
					TriggerDirection(rowGO, uiOption, false);
				});
				uiOption.buttonSelectionRight.onClick.AddListener(delegate
				{
					TriggerDirection(rowGO, uiOption, true);
				});
			}
			else if (item.itemType == OptionItem.ITEM_TYPE.TOGGLE)
            {
				uiOption.gSelection.SetActive(false);
				uiOption.gToggle.SetActive(true);
				uiOption.gSlider.SetActive(false);
				uiOption.toggleToggle.onValueChanged.AddListener(delegate
				{
					TriggerToggle(rowGO, uiOption);
				});
			}
			else if (item.itemType == OptionItem.ITEM_TYPE.SLIDER)
			{
				uiOption.gSelection.SetActive(false);
				uiOption.gToggle.SetActive(false);
				uiOption.gSlider.SetActive(true);

				// With bounds and wholeNumbers set here, the Slider itself clamps and rounds
				// values later set by TriggerDirection and DataToVisuals.
				uiOption.sliderSlider.minValue = item.valueSliderMin;
				uiOption.sliderSlider.maxValue = item.valueSliderMax;
				uiOption.sliderSlider.wholeNumbers = item.valueIsSliderInt;

				uiOption.sliderSlider.onValueChanged.AddListener(delegate
				{
					TriggerSlider(rowGO, uiOption);
				});
			}
			actualI++;
		}
		contentRT.sizeDelta = new Vector2(contentRT.sizeDelta.x, actualI * rowHeight);
	}
	
	/// <summary>
	/// Every other tab gets its Reset trigger. The active tab first clears any pending Reset,
	/// Normal and Highlighted triggers, so none of them is consumed after Pressed.
	/// </summary>
	void TabVisuals(GameObject tabGO, bool _active)
    {
		foreach(GameObject go in btnTabs)
        {
			if (go != tabGO)
				go.GetComponent<Animator>().SetTrigger("Reset");
			else
            {
				if (_active)
                {
					tabGO.GetComponent<Animator>().ResetTrigger("Reset");
					tabGO.GetComponent<Animator>().ResetTrigger("Normal");
					tabGO.GetComponent<Animator>().ResetTrigger("Highlighted");
					tabGO.GetComponent<Animator>().SetTrigger("Pressed");
				} else 
					tabGO.GetComponent<Animator>().SetTrigger("Reset");
            }
        }
    }
	/// <summary>
	/// Highlighting a row also sets every sibling back to Normal; that recursive call passes false,
	/// so it never goes more than one level deep. A null row is ignored, which lets ClearRow run
	/// with nothing selected.
	/// </summary>
	void RowVisuals(GameObject row, bool _active)
    {
		if (row == null) return;
		if (_active)
        {
			row.GetComponent<Animator>().ResetTrigger("Normal");
			row.GetComponent<Animator>().SetTrigger("Highlighted");
			foreach(Transform t in row.transform.parent)
            {
				if (t.gameObject != row)
					RowVisuals(t.gameObject, false);
            }
		}
		else
        {
			row.GetComponent<Animator>().ResetTrigger("Highlighted");
			row.GetComponent<Animator>().SetTrigger("Normal");
		}
    }
	/// <summary>
	/// Unhighlights and forgets the selected row and clears EventSystem focus; Update may pick row
	/// 0 again on the next frame.
	/// </summary>
	public void ClearRow()
    {
		RowVisuals(currentRow, false);
		currentRow = null;
		currentOption = null;
		eventSystem.SetSelectedGameObject(null);
	}
	/// <summary>
	/// An index outside the panel's rows clears currentRow, though rowChildId still takes the
	/// rejected value. Reselecting the current row does nothing. Otherwise the old row is
	/// unhighlighted, and the new one is highlighted, given EventSystem focus and scrolled into
	/// view.
	/// </summary>
	public void SelectRow(int n)
    {
		rowChildId = n;
		Transform panelRows = currentPanel.transform.GetChild(0).GetChild(0);
		if (rowChildId < 0 || rowChildId >= panelRows.childCount)
        {
			currentRow = null;
			return;
        }
		GameObject potentialRow = panelRows.GetChild(rowChildId).gameObject;
		if (potentialRow == null) return;
		if (currentRow != null)
        {
			if (currentRow == potentialRow) return;
			RowVisuals(currentRow, false);
		}
		
		currentRow = potentialRow;
		RowVisuals(currentRow, true);
		eventSystem.SetSelectedGameObject(currentRow);
		CenterToItem(currentRow.GetComponent<RectTransform>());
	}
	/// <summary>
	/// Runs from the toggle's onValueChanged, including when DataToVisuals changes isOn during
	/// LoadData, so loading a changed value also applies it.
	/// </summary>
	void TriggerToggle(GameObject rowGO, UIOption option)
    {
		option.item.valueToggle = option.toggleToggle.isOn;
		ApplyChanges(option.item);
	}
	/// <summary>
	/// Mirrors the slider value into valueFloat and its label before applying. N0 shows whole
	/// numbers and N1 one decimal, so 0.46 reads "0.5", and the three volume sliders get a " db"
	/// suffix. Runs on any value change, including ones made by TriggerDirection and DataToVisuals.
	/// </summary>
	void TriggerSlider(GameObject rowGO, UIOption option)
    {
		option.item.valueFloat = option.sliderSlider.value;
		if (option.item.valueIsSliderInt)
			option.textSlider.text = option.sliderSlider.value.ToString("N0");
		else
			option.textSlider.text = option.sliderSlider.value.ToString("N1");
		if (option.item.itemId == ITEM_ID.AUDIO_MUSIC_VOLUME || option.item.itemId == ITEM_ID.AUDIO_SFX_VOLUME || option.item.itemId == ITEM_ID.AUDIO_MASTER_VOLUME)
			option.item.uiOption.textSlider.text += " db";
		ApplyChanges(option.item);
	}
	/// <summary>
	/// Steps the row's value one notch left or right and applies it. It then redraws the row with
	/// DataToVisuals, so the label and arrow visibility follow the new value.
	/// </summary>
	void TriggerDirection(GameObject rowGO, UIOption option, bool dirRight)
    {
		switch(option.item.itemType)
        {
			// The Slider clamps the stepped value to its bounds and its own listener already runs
			// TriggerSlider; valueFloat is then re-read from the clamped value and applied again.
			case OptionItem.ITEM_TYPE.SLIDER:
			{
				if (dirRight)
                {
					option.sliderSlider.value += option.item.valueSliderIncrements;
                } else
					option.sliderSlider.value -= option.item.valueSliderIncrements;
				option.item.valueFloat = option.sliderSlider.value;
				ApplyChanges(option.item);
			}
			break;
			// valueFloat is truncated to a level and clamped to 0–2, so Right on High stays at 2.
			// DataToVisuals recomputes the label from the level rather than reading valueSpecial.
			case OptionItem.ITEM_TYPE.QUALITY:
			{
				int n = (int)option.item.valueFloat;
				if (dirRight)
					n++;
				else
					n--;
				if (n < 0)
					n = 0;
				else if (n > 2)
					n = 2;
				option.item.valueFloat = n;
				if (n == 0)
					option.item.valueSpecial = LocalizationManager.GetTranslation(LocID, "Low", "Low");
				else if (n == 1)
					option.item.valueSpecial = LocalizationManager.GetTranslation(LocID, "Medium", "Medium");
				else
					option.item.valueSpecial = LocalizationManager.GetTranslation(LocID, "High", "High");
				ApplyChanges(option.item);
			}
			break;
			// SPECIAL rows are told apart by itemId; other SPECIAL ids change nothing here but are
			// still redrawn.
			case OptionItem.ITEM_TYPE.SPECIAL:
            {
				// valueFloat is an index into Screen.resolutions, clamped to its bounds.
				// valueSpecial gets text such as "1920x1080", which ApplyChanges splits on 'x' to
				// store 1920 and 1080.
				if (option.item.itemId == ITEM_ID.VIDEO_RESOLUTION)
                {
					int i = (int)option.item.valueFloat;
					if (dirRight)
						i++;
					else
						i--;
					if (i < 0)
						i = 0;
					else if (i >= Screen.resolutions.Length)
						i = Screen.resolutions.Length - 1;
					option.item.valueFloat = i;
					option.item.valueSpecial = Screen.resolutions[i].width + "x" + Screen.resolutions[i].height;
					ApplyChanges(option.item);
				} else if (option.item.itemId == ITEM_ID.VIDEO_FPS)
                {
					int i = (int)option.item.valueFloat;
					if (dirRight)
						i++;
					else
						i--;
					if (i < 0)
						i = 0;
					else if (i >= 2)
						i = 2;
					option.item.valueFloat = i;
					if (i == 0)
						option.item.valueSpecial = LocalizationManager.GetTranslation("UI/", "UNLOCKED", "Unlocked");
					else if (i == 1)
						option.item.valueSpecial = "30 FPS";
					else if (i == 2)
						option.item.valueSpecial = "60 FPS";

					ApplyChanges(option.item);
				}
				else if (option.item.itemId == ITEM_ID.VIDEO_LEVEL_OF_DETAIL)
				{
					float i = option.item.valueFloat;
					if (dirRight)
						i += option.item.valueSliderIncrements;
					else
						i -= option.item.valueSliderIncrements;
					i = Mathf.Clamp(i, option.item.valueSliderMin, option.item.valueSliderMax);
					option.item.valueFloat = i;
					if (i <= 0.5f)
						option.item.valueSpecial = LocalizationManager.GetTranslation(LocID, "Low", "Low");
					else if (i <= 1)
						option.item.valueSpecial = LocalizationManager.GetTranslation(LocID, "Medium", "Medium");
					else
						option.item.valueSpecial = LocalizationManager.GetTranslation(LocID, "High", "High");

					ApplyChanges(option.item);
				}
				else if (option.item.itemId == ITEM_ID.GENERAL_LANGUAGE)
                {
					if (dirRight)
						LocalizationManager.NextLanguage();
					else
						LocalizationManager.PreviousLanguage();
					ApplyChanges(option.item);
				}
			}
			break;
		}
		DataToVisuals(rowGO, option.item);
	}
	/// <summary>
	/// Pushes an item's stored value onto its row widgets. Setting a toggle's isOn or a slider's
	/// value raises onValueChanged when the value changes, which runs TriggerToggle or
	/// TriggerSlider and applies the item. On selector rows each arrow shows only when a step in
	/// that direction is possible.
	/// </summary>
	public void DataToVisuals(GameObject rowGO, OptionItem item)
    {
		switch (item.itemType)
		{
			case OptionItem.ITEM_TYPE.TOGGLE:
				{
					item.uiOption.toggleToggle.isOn = item.valueToggle;
				} break;
			case OptionItem.ITEM_TYPE.SLIDER:
				{
					item.uiOption.sliderSlider.value = item.valueFloat;
					float n = item.uiOption.sliderSlider.value;
					if (item.valueIsSliderInt)
						item.uiOption.textSlider.text = n.ToString("N0");
					else
						item.uiOption.textSlider.text = n.ToString("N1");
					if (item.itemId == ITEM_ID.AUDIO_MUSIC_VOLUME || item.itemId == ITEM_ID.AUDIO_SFX_VOLUME || item.itemId == ITEM_ID.AUDIO_MASTER_VOLUME)
						item.uiOption.textSlider.text += " db";
				} break;
			case OptionItem.ITEM_TYPE.QUALITY:
				{
					// Any level above 1 shows as High; the left arrow hides at 0 and the right at
					// 2.
					int n = (int)item.valueFloat;
					string result = string.Empty;
					if (n == 0)
						result = LocalizationManager.GetTranslation(LocID, "Low", "Low");
					else if (n == 1)
						result = LocalizationManager.GetTranslation(LocID, "Medium", "Medium");
					else
						result = LocalizationManager.GetTranslation(LocID, "High", "High");
					SetSelectionVisuals(item, n > 0, n < 2, result);
				}
				break;
			case OptionItem.ITEM_TYPE.SPECIAL:
				{
					if (item.itemId == ITEM_ID.VIDEO_RESOLUTION)
					{
						// Relies on valueSpecial already holding the resolution text, which
						// LoadData and TriggerDirection set.
						int n = (int)item.valueFloat;
						string result = (string)item.valueSpecial;
						SetSelectionVisuals(item, n > 0, n < Screen.resolutions.Length - 1, result);
					}
					else if (item.itemId == ITEM_ID.VIDEO_FPS)
					{
						int n = (int)item.valueFloat;
						string result = string.Empty;
						if (n == 0)
							result = LocalizationManager.GetTranslation("UI/", "UNLOCKED", "Unlocked");
						else if (n == 1)
							result = "30 FPS";
						else
							result = "60 FPS";
						SetSelectionVisuals(item, n > 0, n < 2, result);
					}
					else if (item.itemId == ITEM_ID.VIDEO_LEVEL_OF_DETAIL)
					{
						// Arrows hide exactly at the slider bounds that TriggerDirection clamps
						// to.
						float n = item.valueFloat;
						string result = string.Empty;
						if (n <= 0.5f)
							result = LocalizationManager.GetTranslation(LocID, "Low", "Low");
						else if (n <= 1)
							result = LocalizationManager.GetTranslation(LocID, "Medium", "Medium");
						else
							result = LocalizationManager.GetTranslation(LocID, "High", "High");
						SetSelectionVisuals(item, n > item.valueSliderMin, n < item.valueSliderMax, result);
					}
					else if (item.itemId == ITEM_ID.GENERAL_LANGUAGE)
					{
						string lang = LocalizationManager.CurrentLanguage;
						SetSelectionVisuals(item, true, true, LocalizationManager.GetTranslation("OPTIONS/", lang, lang));
					}
				}
				break;
		}
	}
	public void SetSelectionVisuals(OptionItem item, bool showLeft, bool showRight, string resultText)
    {
		item.uiOption.buttonSelectionLeft.gameObject.SetActive(showLeft);
		item.uiOption.buttonSelectionRight.gameObject.SetActive(showRight);
		item.uiOption.textSelection.text = resultText;
	}

	/// <summary>
	/// Linear search of the parent's children; a transform that is not found falls back to 0.
	/// </summary>
	public int GetChildId(Transform t)
    {
		Transform parentTransform = t.parent;
		for(int i = 0; i < parentTransform.childCount; i++)
        {
			if (parentTransform.GetChild(i) == t) return i;
        }
		return 0;
    }
	/// <summary>
	/// Wraps at both ends: with 5 rows, next from 4 is 0 and previous from 0 is 4.
	/// </summary>
	public int NextChildId(Transform currentChild)
    {
		int _current = GetChildId(currentChild);
		int nextTarget = _current + 1;
		if (nextTarget >= currentChild.parent.childCount)
			nextTarget = 0;
		return nextTarget;
    }
	public int PreviousChildId(Transform currentChild)
	{
		int _current = GetChildId(currentChild);
		int prevTarget = _current - 1;
		if (prevTarget < 0)
			prevTarget = currentChild.parent.childCount - 1;
		return prevTarget;
	}

	/// <summary>
	/// Applies every item, then calls ApplyLocalSettings and saves. Ids 20–22 trigger no group
	/// apply in the per-item overload, so here they are covered only by ApplyLocalSettings.
	/// </summary>
	public void ApplyChanges()
    {
		foreach(OptionItem item in items)
        {
			ApplyChanges(item);
        }
		gm.data.local.ApplyLocalSettings();
		gm.data.SaveLocalSettings();
	}
	/// <summary>
	/// Copies one item's value into gm.data.local, then runs the group apply for its id range.
	/// Hidden items, and excluded items on console and mobile, return first because they have no
	/// row widgets. Most toggle and slider ids read widget state through uiOption, while the audio,
	/// FPS, texture, level-of-detail and shadow ids read valueFloat or valueToggle.
	/// </summary>
	public void ApplyChanges(OptionItem item)
    {
		if (item.show == false)
			return;
		if (item.enableOnConsole == false)
			if (Application.isConsolePlatform || Application.isMobilePlatform || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.XboxOne)
				return;

		switch (item.itemId)
        {
			//GENERAL
			case ITEM_ID.GENERAL_BLOOD: gm.data.local.game_blood = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.GENERAL_ENEMY_HUD: gm.data.local.game_hud_enemy = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.GENERAL_DISPLAY_SCORE: gm.data.local.game_display_score = item.uiOption.toggleToggle.isOn; break;
            case ITEM_ID.GENERAL_DISPLAY_DANGER_DIRECTION: gm.data.local.game_danger_direction = item.uiOption.toggleToggle.isOn; break;
            case ITEM_ID.GENERAL_REFLEX: gm.data.local.game_reflex = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.GENERAL_LANGUAGE: gm.data.local.game_language = LocalizationManager.CurrentLanguage; break;
            case ITEM_ID.GENERAL_SLOW_MOTION_KILLS: gm.data.local.game_slowmo_kills = item.uiOption.toggleToggle.isOn; break;

            //CONTROLS
            case ITEM_ID.CONTROLS_INVERT_CAMERA_X: gm.data.local.controls_invertCamX = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.CONTROLS_INVERT_CAMERA_Y: gm.data.local.controls_invertCamY = item.uiOption.toggleToggle.isOn; break;
            case ITEM_ID.CONTROLS_MOUSE_SENSITIVITY_X: gm.data.local.controls_sensitivityMouseX = item.uiOption.sliderSlider.value; break;
            case ITEM_ID.CONTROLS_MOUSE_SENSITIVITY_Y: gm.data.local.controls_sensitivityMouseY = item.uiOption.sliderSlider.value; break;
			case ITEM_ID.CONTROLS_JOY_SENSITIVITY_X: gm.data.local.controls_sensitivityJoyX = item.uiOption.sliderSlider.value; break;
            case ITEM_ID.CONTROLS_JOY_SENSITIVITY_Y: gm.data.local.controls_sensitivityJoyY = item.uiOption.sliderSlider.value; break;
            case ITEM_ID.CONTROLS_VIBRATION: gm.data.local.controls_vibration = item.uiOption.toggleToggle.isOn; break;
            case ITEM_ID.CONTROLS_CROUCH_TOGGLE: gm.data.local.controls_toggleCrouch = item.uiOption.toggleToggle.isOn; break;

            //VIDEO
			case ITEM_ID.VIDEO_RESOLUTION:
            {
				// Expects valueSpecial as "widthxheight" text: "1280x720" yields 1280 and 720.
				string res = (string)item.valueSpecial;
				gm.data.local.display_resolution_x = int.Parse(res.Split('x')[0]);
				gm.data.local.display_resolution_y = int.Parse(res.Split('x')[1]);
				break;
            }
			case ITEM_ID.VIDEO_FULL_SCREEN: gm.data.local.display_fullScreen = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_VSYNC: gm.data.local.display_vSync = item.uiOption.toggleToggle.isOn ? 1 : 0; break;
			case ITEM_ID.VIDEO_FPS: gm.data.local.display_target = (int)item.valueFloat;
				break;
			case ITEM_ID.VIDEO_FOV: gm.data.local.display_fov_ingame = item.uiOption.sliderSlider.value; break;
			case ITEM_ID.VIDEO_GAMMA: gm.data.local.display_gamma = item.uiOption.sliderSlider.value; break;
			case ITEM_ID.VIDEO_ANTIALIASING: gm.data.local.display_antialiasing = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_BLOOM: gm.data.local.display_bloom = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_MOON_SHAFTS: gm.data.local.display_shafts = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_DEPTH_OF_FIELD: gm.data.local.display_dof = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_AMBIENT_OCCLUSION: gm.data.local.display_ambientocclusion = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_SSR: gm.data.local.display_ssr = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_MOTION_BLUR: gm.data.local.display_motion = item.uiOption.toggleToggle.isOn; break;
			case ITEM_ID.VIDEO_TEXTURE_QUALITY: gm.data.local.display_texture_resolution = (int)item.valueFloat; break;
			case ITEM_ID.VIDEO_LEVEL_OF_DETAIL: gm.data.local.display_lod = (float)item.valueFloat; break;
			case ITEM_ID.VIDEO_SHADOW_DISTANCE: gm.data.local.display_shadow_distance = (int)item.valueFloat; break;

            //AUDIO
            case ITEM_ID.AUDIO_MUSIC_VOLUME: gm.data.local.audio_musicVolume = item.valueFloat; break;
            case ITEM_ID.AUDIO_SFX_VOLUME: gm.data.local.audio_sfxVolume = item.valueFloat; break;
            case ITEM_ID.AUDIO_MASTER_VOLUME: gm.data.local.audio_masterVolume = item.valueFloat; break;
			case ITEM_ID.AUDIO_ALERTMUSIC_ENABLE: gm.data.local.audio_enableAlertMusic = item.valueToggle; break;
            case ITEM_ID.AUDIO_VO_ENABLE: gm.data.local.audio_enableVO = item.valueToggle; break;
            case ITEM_ID.AUDIO_CINEMATIC_ENABLE: gm.data.local.audio_enableCinematicMusic = item.valueToggle; break;
        }

		// Following ITEM_ID, ids 0–6 and 10–17 go to game settings, 23–35 to video and 40–45 to
		// audio; ids 20, 21 and 22 match no branch.
		if ((int)item.itemId < 20)
			gm.data.local.ApplyLocalGameSettings();
		else if ((int)item.itemId >= 23 && (int)item.itemId < 40)
			gm.data.local.ApplyLocalVideoSettings();
		else if ((int)item.itemId >= 40)
			gm.data.local.ApplyLocalAudioSettings();
	}
	/// <summary>
	/// Copies saved values into each visible item, then shows them on the rows. Because
	/// DataToVisuals can raise widget listeners, loading also applies changed values, but nothing
	/// is saved. Excluded items still get their values read but skip DataToVisuals, since they have
	/// no uiOption.
	/// </summary>
	public void LoadData()
    {
		foreach (OptionItem item in items)
        {
			if (item.show == false)
				continue;
			switch (item.itemId)
            {
				case ITEM_ID.GENERAL_BLOOD: item.valueToggle = gm.data.local.game_blood; break;
				case ITEM_ID.GENERAL_LANGUAGE: item.valueSpecial = LocalizationManager.CurrentLanguage; break;
				case ITEM_ID.GENERAL_ENEMY_HUD: item.valueToggle = gm.data.local.game_hud_enemy; break;
                case ITEM_ID.GENERAL_DISPLAY_DANGER_DIRECTION: item.valueToggle = gm.data.local.game_danger_direction; break;
                case ITEM_ID.GENERAL_DISPLAY_SCORE: item.valueToggle = gm.data.local.game_display_score; break;
				case ITEM_ID.GENERAL_REFLEX: item.valueToggle = gm.data.local.game_reflex; break;
                case ITEM_ID.GENERAL_SLOW_MOTION_KILLS: item.valueToggle = gm.data.local.game_slowmo_kills; break;

                case ITEM_ID.CONTROLS_INVERT_CAMERA_X: item.valueToggle = gm.data.local.controls_invertCamX; break;
				case ITEM_ID.CONTROLS_INVERT_CAMERA_Y: item.valueToggle = gm.data.local.controls_invertCamY; break;
				case ITEM_ID.CONTROLS_JOY_SENSITIVITY_X: item.valueFloat = gm.data.local.controls_sensitivityJoyX; break;
                case ITEM_ID.CONTROLS_JOY_SENSITIVITY_Y: item.valueFloat = gm.data.local.controls_sensitivityJoyY; break;
                case ITEM_ID.CONTROLS_MOUSE_SENSITIVITY_X: item.valueFloat = gm.data.local.controls_sensitivityMouseX; break;
                case ITEM_ID.CONTROLS_MOUSE_SENSITIVITY_Y: item.valueFloat = gm.data.local.controls_sensitivityMouseY; break;
                case ITEM_ID.CONTROLS_VIBRATION: item.valueToggle = gm.data.local.controls_vibration; break;
                case ITEM_ID.CONTROLS_CROUCH_TOGGLE: item.valueToggle = gm.data.local.controls_toggleCrouch; break;

				// Resolution comes from the current screen size rather than saved data. The last
				// entry of Screen.resolutions matching Screen.width and Screen.height wins, and
				// index 0 is used when none matches.
				case ITEM_ID.VIDEO_RESOLUTION:
					int resIndex = 0;
					for (int i = 0; i < Screen.resolutions.Length; i++)
					{
						if (Screen.resolutions[i].width == Screen.width && Screen.resolutions[i].height == Screen.height)
							resIndex = i;
					}
					item.valueFloat = resIndex;
					item.valueSpecial = Screen.resolutions[resIndex].width + "x" + Screen.resolutions[resIndex].height;
					break;
				case ITEM_ID.VIDEO_FULL_SCREEN: item.valueToggle = gm.data.local.display_fullScreen; break;
				case ITEM_ID.VIDEO_VSYNC: item.valueToggle = gm.data.local.display_vSync > 0; break;
				// valueSpecial gets a number or the Unlocked text, but DataToVisuals labels this
				// row from the index in valueFloat.
				case ITEM_ID.VIDEO_FPS:
                {
					if (gm.data.local.display_target > 0)
						item.valueSpecial = gm.data.local.display_target.ToString();
					else
						item.valueSpecial = LocalizationManager.GetTranslation("UI/", "UNLOCKED", "Unlocked");
					item.valueFloat = gm.data.local.display_target;
				}
					break;
				case ITEM_ID.VIDEO_FOV: item.valueFloat = gm.data.local.display_fov_ingame; break;
				case ITEM_ID.VIDEO_GAMMA: item.valueFloat = gm.data.local.display_gamma; break;
				case ITEM_ID.VIDEO_ANTIALIASING: item.valueToggle = gm.data.local.display_antialiasing; break;
				case ITEM_ID.VIDEO_BLOOM: item.valueToggle = gm.data.local.display_bloom; break;
				case ITEM_ID.VIDEO_MOON_SHAFTS: item.valueToggle = gm.data.local.display_shafts; break;
				case ITEM_ID.VIDEO_DEPTH_OF_FIELD: item.valueToggle = gm.data.local.display_dof; break;
				case ITEM_ID.VIDEO_AMBIENT_OCCLUSION: item.valueToggle = gm.data.local.display_ambientocclusion; break;
				case ITEM_ID.VIDEO_SSR: item.valueToggle = gm.data.local.display_ssr; break;
				case ITEM_ID.VIDEO_MOTION_BLUR: item.valueToggle = gm.data.local.display_motion; break;
				case ITEM_ID.VIDEO_TEXTURE_QUALITY: item.valueFloat = gm.data.local.display_texture_resolution; break;
				case ITEM_ID.VIDEO_LEVEL_OF_DETAIL: item.valueFloat = (float)gm.data.local.display_lod; break;
				case ITEM_ID.VIDEO_SHADOW_DISTANCE: item.valueFloat = gm.data.local.display_shadow_distance; break;

				case ITEM_ID.AUDIO_MUSIC_VOLUME: item.valueFloat = gm.data.local.audio_musicVolume; break;
                case ITEM_ID.AUDIO_SFX_VOLUME: item.valueFloat = gm.data.local.audio_sfxVolume; break;
                case ITEM_ID.AUDIO_MASTER_VOLUME: item.valueFloat = gm.data.local.audio_masterVolume; break;
                case ITEM_ID.AUDIO_VO_ENABLE: item.valueToggle = gm.data.local.audio_enableVO; break;
                case ITEM_ID.AUDIO_ALERTMUSIC_ENABLE: item.valueToggle = gm.data.local.audio_enableAlertMusic; break;
                case ITEM_ID.AUDIO_CINEMATIC_ENABLE: item.valueToggle = gm.data.local.audio_enableCinematicMusic; break;
            }
			if (item.enableOnConsole == false)
				if (Application.isConsolePlatform || Application.isMobilePlatform || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.XboxOne)
					continue;
			DataToVisuals(item.uiOption.gameObject, item);
        }
    }

	/// <summary>
	/// Resets only the active tab's group of saved values, then reloads every item so the rows show
	/// them. The widget listeners apply the changed values, and saving still waits for
	/// OptionsAccept.
	/// </summary>
	public void OptionsDefault()
    {
		switch(currentTab)
        {
			case OPTIONS_TAB.GENERAL: gm.data.local.ResetGame(); break;
			case OPTIONS_TAB.CONTROLS: gm.data.local.ResetControls(); break;
			case OPTIONS_TAB.AUDIO: gm.data.local.ResetAudio(); break;
			case OPTIONS_TAB.VIDEO: gm.data.local.ResetDisplay(); break;
		}
		LoadData();
    }
}
