using UnityEngine;

public class UIInputImage : MonoBehaviour
{
}
