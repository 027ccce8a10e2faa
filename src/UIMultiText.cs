using UnityEngine;
using I2.Loc;

/// <summary>
/// Status line of the multiplayer menu ("Joining room...", "Creating room..."). Activate shows the
/// localized term and fades the line in; Deactivate fades it out.
/// </summary>
[RequireComponent(typeof(CanvasGroupTools))]
public class UIMultiText : MonoBehaviour
{
	public Localize textLocalize;

	public bool isActive = false;

	private CanvasGroupTools canvasGroupTools;

	void Awake()
	{
		canvasGroupTools = GetComponent<CanvasGroupTools>();
	}

	/// <summary>
	/// term is a full localization term, for example "UI/Joining_Room".
	/// </summary>
	public void Activate(string term)
	{
		isActive = true;
		textLocalize.SetTerm(term);
		canvasGroupTools.SetDesiredAlpha(1f);
	}

	public void Deactivate()
	{
		isActive = false;
		canvasGroupTools.SetDesiredAlpha(0f);
	}
}
