/*
 * Faces the main camera and scales with distance so its apparent size stays roughly constant; at
 * distance 7.5 the scale equals the starting scale, and at 15 it doubles.
 */
using UnityEngine;

public class DynamicBillboard : MonoBehaviour {

    Transform camTransform;

    Vector3 originalSize;



    void Start()
    {
        originalSize = transform.localScale;
        camTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(camTransform.position, Vector3.up);
        transform.Rotate(0, -180, 0);

        float distance = Vector3.Distance(camTransform.position, transform.position);
        
        transform.localScale = (originalSize * distance) / 7.5f;

    }

}
