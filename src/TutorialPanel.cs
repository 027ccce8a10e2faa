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
		// The index is zero-based, but keys use two-digit one-based numbers: index 4 gives "05",
		// and index 99 gives "100".
		string number = (index + 1).ToString();
		if (number.Length == 1)
		{
			number = "0" + number;
		}
		string translation = LocalizationManager.GetTranslation("TUTORIALS/", number + "_Title", string.Empty, true, 0, false, null, null, false);
		translation = translation.ToUpper();
		string translation2 = LocalizationManager.GetTranslation("TUTORIALS/", number + "_Description", string.Empty, true, 0, false, null, null, false);
		bool flag = false;
		string text = "x1";
		// A PlayStation platform or pad wins over Xbox. Any other input uses text key names.
		if (Application.platform == RuntimePlatform.PS4 || MonoSingleton<GameManager>.instance.controllerType == GameManager.CONTROLLER_TYPE.PS)
		{
			text = "ps4";
		}
		else if (Application.platform == RuntimePlatform.XboxOne || MonoSingleton<GameManager>.instance.controllerType == GameManager.CONTROLLER_TYPE.XBOX)
		{
			text = "x1";
		}
		else
		{
			flag = true;
		}
		// Each "<...>" span, from the first '<' to the first '>', is replaced in turn. The first
		// gets inputAction and all later ones get inputAction2.
		if (flag)
		{
			int num = 0;
			while (translation2.Contains("<"))
			{
				StringBuilder stringBuilder = new StringBuilder(translation2);
				int num2 = translation2.IndexOf('<');
				int num3 = translation2.IndexOf('>');
				int length = num3 - num2 + 1;
				stringBuilder.Remove(num2, length);
				if (num == 0)
				{
					stringBuilder.Insert(num2, MonoSingleton<GameManager>.instance.GetStringForInput(inputAction));
				}
				else
				{
					stringBuilder.Insert(num2, MonoSingleton<GameManager>.instance.GetStringForInput(inputAction2));
				}
				translation2 = stringBuilder.ToString();
				num++;
			}
		}
		else if (translation2.Contains("$"))
		{
			// For pads, every "$" becomes the platform name in double quotes, such as "ps4".
			translation2 = translation2.Replace("$", "\"" + text + "\"");
		}
		this.textTitle.text = translation;
		this.textMesh.text = translation2;
	}
}
