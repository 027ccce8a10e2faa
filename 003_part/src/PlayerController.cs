using UnityEngine;

public class PlayerController : MonoBehaviour
{
}
