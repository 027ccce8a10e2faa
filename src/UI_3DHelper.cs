using UnityEngine;

public class UI_3DHelper : MonoBehaviour
{
    private GameObject cam;
    private GameObject player;

    public Vector3 offset = Vector3.zero;
    public bool flipFront = true;

	// Use this for initialization
	void Start ()
    {
        cam = MonoSingleton<GameManager>.instance.GetMainCamera();
        player = MonoSingleton<GameManager>.instance.GetPlayer();
    }

    void LateUpdate()
    {
        if (cam == null)
        {
            return;
        }
        // El offset en lugar de const es porque queda mucho mejor en diferentes resoluciones.
        Vector3 pOffset = cam.transform.right;
        pOffset.x += offset.x;
        pOffset.y += offset.y;
        pOffset.z += offset.z;

        transform.position = player.transform.position + pOffset;
        transform.LookAt(cam.transform.position);

        if (flipFront)
        {
            // Reverses the facing LookAt just set, so forward points away from the camera.
            transform.forward *= -1;
        }
    }
}
