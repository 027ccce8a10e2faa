using UnityEngine;

public class LightAuraController : MonoBehaviour
{
}
