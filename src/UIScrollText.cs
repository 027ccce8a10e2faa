using UnityEngine;
using TMPro;

/// <summary>
/// Reading panel of the scrolls menu: ScrollRow writes the translated scroll text into scrollText
/// and enables it; the scrolls panel disables it again on cancel.
/// </summary>
[RequireComponent(typeof(CanvasGroupTools))]
public class UIScrollText : MonoBehaviour
{
	public TextMeshProUGUI scrollText;

	public bool isActive = false;

	public void EnableUI(bool isTrue)
	{
		isActive = isTrue;
		GetComponent<CanvasGroupTools>().SetDesiredAlpha(isTrue ? 1f : 0f, true);
	}
}
