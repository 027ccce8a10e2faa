/*
 * Bobs the object around its starting local position and spins it about RotateAxis every frame.
 */
using UnityEngine;

public class ShadowTrailHolder : MonoBehaviour {

	Vector3 originalPos;
	Vector3 pos;
	float counter = 0;
	public Vector3 RotateAxis;

	void Start ()
	{
		originalPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {

		counter += Time.deltaTime;
		// Swings up to 0.1 units either way, with a period of 2π/20, about 0.31 seconds.
		float y = Mathf.Sin (counter*20)/10;
		Vector3 p = originalPos + new Vector3 (0, y, 0);
		transform.localPosition = p;
		transform.Rotate (RotateAxis, 1, Space.World);
	}
}
