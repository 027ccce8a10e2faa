using UnityEngine;

/// <summary>
/// The screen effect of Karasu's vision: the camera's image drawn through material (its _WaveRange
/// is driven by CameraSettings).
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraKarasuFX : MonoBehaviour
{
    public Material material;
}
