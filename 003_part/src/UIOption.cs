using UnityEngine;

public class UIOption : MonoBehaviour
{
}
