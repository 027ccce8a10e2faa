using UnityEngine;

/// <summary>
/// The level editor's camera: orbits the middle of the editor's floor by the angles x and y at
/// distance, and pans over the floor with the mouse's middle button at spanSpeed, kept inside the
/// floor's bounds. VRManager turns it and zooms it (the wheel too, not over the UI) through x, y and
/// distance. The editor pauses it with the "Pause" message while a menu takes the input.
/// </summary>
public class TouchCamera : MonoBehaviour
{
    #region Fields

    public float x = 45f;
    public float y = 45f;
    public float xRotationSpeed = 120f;
    public float yRotationSpeed = 120f;
    public float yMinLimit = 10f;
    public float yMaxLimit = 85f;

    public float distance = 30f;
    public float distanceMin = 5f;
    public float distanceMax = 80f;

    public float spanSpeed = 0.015f;

    Vector3 pivot;
    Bounds bounds = new Bounds(Vector3.zero, Vector3.one * 100f);
    Vector3 lastMouse;
    bool paused;

    #endregion

    void Start()
    {
        UpdateBounds();
        pivot = bounds.center;
    }

    void LateUpdate()
    {
        if (!paused)
        {
            if (Input.GetMouseButtonDown(2)) lastMouse = Input.mousePosition;
            if (Input.GetMouseButton(2))
            {
                Vector3 delta = Input.mousePosition - lastMouse;
                lastMouse = Input.mousePosition;
                Vector3 right = transform.right;
                Vector3 forward = Vector3.Cross(right, Vector3.up);
                pivot -= (right * delta.x + forward * delta.y) * spanSpeed * distance * 0.1f;
            }
        }

        y = Mathf.Clamp(y, yMinLimit, yMaxLimit);
        pivot.x = Mathf.Clamp(pivot.x, bounds.min.x, bounds.max.x);
        pivot.z = Mathf.Clamp(pivot.z, bounds.min.z, bounds.max.z);

        Quaternion rotation = Quaternion.Euler(y, x, 0f);
        transform.rotation = rotation;
        transform.position = pivot - rotation * Vector3.forward * distance;
    }

    /// <summary>
    /// Takes the panning bounds from the editor's floor ("VR_Floor"), which spans the grid.
    /// </summary>
    public void UpdateBounds()
    {
        GameObject floor = GameObject.Find("VR_Floor");
        if (floor == null) return;
        Vector3 scale = floor.transform.localScale;
        bounds = new Bounds(floor.transform.position, new Vector3(scale.x, 0f, scale.y));
    }

    void Pause(bool state)
    {
        paused = state;
    }
}
