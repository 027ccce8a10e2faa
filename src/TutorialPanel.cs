/*
 * Fills a tutorial card from a zero-based index. It picks the sprite, builds a two-digit key from
 * index + 1, and looks up the title and description in the TUTORIALS/ group. On PS4 or Xbox, or
 * with a matching controller, each "$" becomes the quoted platform name. Otherwise each <...> span
 * becomes an input name: the first from inputAction, the rest from inputAction2.
 */
using I2.Loc;
using InControl;
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : MonoBehaviour
{
	public Image actionImg;

	public Text textTitle;

	public TextMeshProUGUI textMesh;

	public Sprite[] actionImages;

	public void Fill(int index, PlayerAction inputAction, PlayerAction inputAction2)
	{
		this.actionImg.sprite = this.actionImages[index];
		string number = (index + 1).ToString();
		// Pads to two digits: index 4 gives "5", then "05" and key "05_Title"; index 11 gives "12"
		// unchanged.
		if (number.Length == 1)
		{
			number = "0" + number;
		}
		string title = LocalizationManager.GetTranslation("TUTORIALS/", number + "_Title", string.Empty, true, 0, false, null, null, false);
		title = title.ToUpper();
		string description = LocalizationManager.GetTranslation("TUTORIALS/", number + "_Description", string.Empty, true, 0, false, null, null, false);
		bool useKeyNames = false;
		string platformName = "x1";
		if (Application.platform == RuntimePlatform.PS4 || MonoSingleton<GameManager>.instance.controllerType == GameManager.CONTROLLER_TYPE.PS)
		{
			platformName = "ps4";
		}
		else if (Application.platform == RuntimePlatform.XboxOne || MonoSingleton<GameManager>.instance.controllerType == GameManager.CONTROLLER_TYPE.XBOX)
		{
			platformName = "x1";
		}
		else
		{
			useKeyNames = true;
		}
		if (useKeyNames)
		{
			int spanIndex = 0;
			while (description.Contains("<"))
			{
				StringBuilder stringBuilder = new StringBuilder(description);
				int openIndex = description.IndexOf('<');
				// Uses the first '<' and the first '>' in the string. Each pass removes one span,
				// and the loop ends once no '<' is left.
				int closeIndex = description.IndexOf('>');
				int length = closeIndex - openIndex + 1;
				stringBuilder.Remove(openIndex, length);
				if (spanIndex == 0)
				{
					stringBuilder.Insert(openIndex, MonoSingleton<GameManager>.instance.GetStringForInput(inputAction));
				}
				else
				{
					stringBuilder.Insert(openIndex, MonoSingleton<GameManager>.instance.GetStringForInput(inputAction2));
				}
				description = stringBuilder.ToString();
				spanIndex++;
			}
		}
		else if (description.Contains("$"))
		{
			description = description.Replace("$", "\"" + platformName + "\"");
		}
		this.textTitle.text = title;
		this.textMesh.text = description;
	}
}
