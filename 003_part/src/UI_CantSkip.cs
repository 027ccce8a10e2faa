using UnityEngine;

public class UI_CantSkip : MonoBehaviour
{
}
