using UnityEngine;

public class RyoSwordController : MonoBehaviour
{
}
