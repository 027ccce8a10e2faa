using UnityEngine;

public class RagdollEnabler : MonoBehaviour
{
}
