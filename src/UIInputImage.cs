using UnityEngine;
using UnityEngine.UI;
using InControl;

/// <summary>
/// Button prompt that shows the glyph of one input action (actionName is the PlayerAction name,
/// for example "Menu Accept") for the controller in use. Keyboard keys without a sprite are shown
/// as text instead.
/// </summary>
public class UIInputImage : MonoBehaviour
{
	public string actionName = "Menu Accept";

	public Image image;
	public Text keyText;

	private GameManager gm;

	void Start()
	{
		Reset();
	}

	void Update()
	{
		// The glyph follows the device: a switch between pad and keyboard refreshes it.
		if (gm.deviceChanged)
		{
			Reset();
		}
	}

	/// <summary>
	/// Reads the glyph again for the current controller type.
	/// </summary>
	public void Reset()
	{
		// Reset can be called before Start, right after the object is switched on.
		if (gm == null)
		{
			gm = MonoSingleton<GameManager>.instance;
		}

		PlayerAction action = GetAction();

		Sprite sprite = gm.GetSpriteForInput(action, gm.controllerType);
		image.sprite = sprite;
		image.enabled = sprite != null;
		keyText.text = sprite == null ? gm.GetStringForInput(action) : string.Empty;
	}

	PlayerAction GetAction()
	{
		foreach (PlayerAction action in gm.playerInput.Actions)
		{
			if (action.Name == actionName)
			{
				return action;
			}
		}
		return null;
	}
}
