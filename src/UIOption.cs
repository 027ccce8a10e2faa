using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One row of the options menu. UIOptions instantiates the row prefab, hands it its OptionItem and
/// shows the one control group that fits the item type: the left/right selector, the toggle or the
/// slider.
/// </summary>
public class UIOption : MonoBehaviour
{
	#region Item

	/// The option this row shows. Set by UIOptions.PopulatePanel.
	[HideInInspector]
	public UIOptions.OptionItem item;

	#endregion

	#region Selection (QUALITY / SPECIAL)

	[Header("Selection")]
	public GameObject gSelection;
	public Button buttonSelectionLeft;
	public Button buttonSelectionRight;
	public TextMeshProUGUI textSelection;

	#endregion

	#region Toggle (TOGGLE)

	[Header("Toggle")]
	public GameObject gToggle;
	public Toggle toggleToggle;

	#endregion

	#region Slider (SLIDER)

	[Header("Slider")]
	public GameObject gSlider;
	public Slider sliderSlider;
	public TextMeshProUGUI textSlider;

	#endregion
}
