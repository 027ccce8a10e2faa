using UnityEngine;

public class UIEventMessage : MonoBehaviour
{
}
