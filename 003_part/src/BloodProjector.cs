using UnityEngine;

public class BloodProjector : MonoBehaviour
{
}
