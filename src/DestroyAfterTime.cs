using UnityEngine;

/// <summary>
/// Destroys its object lifetime seconds after it starts. The lifetime may be set right after the
/// object is instantiated, since the count begins in Start.
/// </summary>
public class DestroyAfterTime : MonoBehaviour
{
    public float lifetime = 1f;

    void Start()
    {
        Destroy(gameObject, lifetime);
    }
}
