using UnityEngine;

public class BlendOutAlphaProjector : MonoBehaviour
{
}
