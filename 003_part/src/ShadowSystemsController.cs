using UnityEngine;

public class ShadowSystemsController : MonoBehaviour
{
}
