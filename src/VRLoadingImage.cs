using UnityEngine;

/// <summary>
/// The spinner shown while the editor saves or builds the level for play. It turns in real time, so
/// it keeps turning when the game is paused.
/// </summary>
public class VRLoadingImage : MonoBehaviour
{
    /// <summary>
    /// Degrees per second, clockwise.
    /// </summary>
    public float speed = 360f;

    void Update()
    {
        transform.Rotate(0f, 0f, -speed * Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Starts the turn again from the upright position.
    /// </summary>
    public void Restart()
    {
        transform.localRotation = Quaternion.identity;
    }
}
