/*
 * Moves and colors a Light that sits on the same object; Awake replaces any inspector value of
 * pointerLight with that component.
 */
using UnityEngine;

public class VRPointerLight : MonoBehaviour {

    public Light pointerLight;

    void Awake()
    {
        pointerLight = GetComponent<Light>();
    }

	public void SetPosition (Vector3 newPos) {
        transform.position = newPos;
	}

    public void SetColor( Color color)
    {
        pointerLight.color = color;
    }
}
