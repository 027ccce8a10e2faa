using UnityEngine;

public class TouchCamera : MonoBehaviour
{
}
