using UnityEngine;

/// <summary>
/// The photo mode's free camera: flies with the move input and turns with the camera input, on
/// unscaled time so that it also moves while the game is paused.
/// </summary>
public class ExtendedFlyCam : MonoBehaviour
{
    public float cameraSensitivity = 90f;
    public float normalMoveSpeed = 10f;
    public float fastMoveFactor = 3f;
    public float climbSpeed = 4f;

    float rotationX;
    float rotationY;

    void OnEnable()
    {
        rotationX = transform.eulerAngles.y;
        rotationY = -transform.eulerAngles.x;
    }

    void Update()
    {
        GameManager gm = MonoSingleton<GameManager>.instance;
        if (gm == null || gm.playerInput == null) return;
        GameManager.TSInputActions input = gm.playerInput;
        float dt = Time.unscaledDeltaTime;

        Vector2 look = input.CamMove.Vector;
        rotationX += look.x * cameraSensitivity * dt;
        rotationY = Mathf.Clamp(rotationY + look.y * cameraSensitivity * dt, -90f, 90f);
        transform.rotation = Quaternion.AngleAxis(rotationX, Vector3.up) * Quaternion.AngleAxis(rotationY, Vector3.left);

        float moveSpeed = normalMoveSpeed * (input.Run.IsPressed ? fastMoveFactor : 1f);
        Vector2 move = input.Move.Vector;
        transform.position += (transform.forward * move.y + transform.right * move.x) * moveSpeed * dt;
        if (input.Leap.IsPressed) transform.position += Vector3.up * climbSpeed * dt;
        if (input.Crouch.IsPressed) transform.position -= Vector3.up * climbSpeed * dt;
    }
}
