using UnityEngine;

public class CameraKarasuFX : MonoBehaviour
{
}
