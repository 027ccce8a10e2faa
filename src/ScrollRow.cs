/*
 * One row in a scroll list that keeps a title, a localization group and term id, and an unlocked
 * flag. Locking shows "?" and silences the row's button sound. Selecting an unlocked row
 * translates its text into the parent UIScrollsPanel's text object and activates it if needed.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRow : MonoBehaviour
{
	public TextMeshProUGUI scrollTittle;

	public Image scrollIcon;

	public Sprite lockedSprite;

	private string textID;

	private string group;

	private bool m_unlocked;

	public void SetTittle(string text)
	{
		this.scrollTittle.text = text;
	}

	public void SetUnlocked(bool unlocked)
	{
		this.m_unlocked = unlocked;
		if (unlocked)
		{
			return;
		}
		// This overwrites the title, so a later SetTittle call replaces the "?".
		this.scrollTittle.text = "?";
		base.GetComponent<AudioButtonManager>().SetAudioButton(AudioButtonManager.AudioButton.Silent);
	}

	public void SetTextID(string ntextID)
	{
		this.textID = ntextID;
	}

	public void SetGroup(string g)
	{
		this.group = g;
	}

	public void Select()
	{
		if (!this.m_unlocked)
		{
			return;
		}
		UIScrollsPanel componentInParent = base.GetComponentInParent<UIScrollsPanel>();
		string translation = LocalizationManager.GetTranslation(this.group, this.textID, string.Empty, true, 0, false, null, null, false);
		componentInParent.scrollTextGO.GetComponent<UIScrollText>().scrollText.text = translation;
		if (!componentInParent.scrollTextGO.activeInHierarchy)
		{
			componentInParent.scrollTextGO.SetActive(true);
		}
		componentInParent.scrollTextGO.GetComponent<UIScrollText>().EnableUI(true);
	}
}
