using UnityEngine;

public class ShadowLeapController_particles : MonoBehaviour
{
}
