using UnityEngine;

public class ExtendedFlyCam : MonoBehaviour
{
}
