using UnityEngine;

/// <summary>
/// The screen effect drawn while the player is in the shadows; CameraSettings turns it on and off.
/// </summary>
public class CameraShadowsFX : MonoBehaviour
{
}
