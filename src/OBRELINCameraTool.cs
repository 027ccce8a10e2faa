/*
 * Holds only settings and no behavior: two cameras, a stored position and rotation for each, a
 * toggle key, and boolean options, two of them static.
 */
using UnityEngine;

public class OBRELINCameraTool : MonoBehaviour {

	public Camera PrimaryCamera;

	public Camera SecondaryCamera;

	public Vector3 PrimaryCameraOriginPos;
	public Quaternion PrimaryCameraOriginRot;
	public Vector3 SecondaryCameraOriginPos;
	public Quaternion SecondaryCameraOriginRot;

	public bool SetPrimaryCameraPosition = false;
	public bool SetPrimaryCameraRotation = false;
	public bool SetSecondaryCameraPosition = false;
	public bool SetSecondaryCameraRotation = false;

	public static bool skipEvents = false;

	public KeyCode ToggleKey = KeyCode.None;

	public bool GameViewFocus = false;
	public bool QuietMode = false;
	public bool AlignSceneCamOnStart = false;
	public bool AlignPrimaryGameCamOnStop = false;
	public bool AlignSecondaryGameCamOnStop = false;

	public bool EnableGameViewCamera = true;

	/// <summary>
	/// Static, so this one value is shared by all instances rather than set per component.
	/// </summary>
	public static bool Enabled = false;
}
