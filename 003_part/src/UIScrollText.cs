using UnityEngine;

public class UIScrollText : MonoBehaviour
{
}
