using UnityEngine;

public class AquaSplash : MonoBehaviour
{
}
