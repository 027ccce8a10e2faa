using UnityEngine;

/// <summary>
/// Spins the object every frame by velocity, in degrees per second around each local axis.
/// </summary>
public class RotateOnUpdate : MonoBehaviour
{
    public Vector3 velocity;

    void Update()
    {
        transform.Rotate(velocity * Time.deltaTime);
    }
}
