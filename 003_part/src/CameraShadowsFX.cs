using UnityEngine;

public class CameraShadowsFX : MonoBehaviour
{
}
