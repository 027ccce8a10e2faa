using UnityEngine;

public class UIMultiText : MonoBehaviour
{
}
