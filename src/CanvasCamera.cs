/*
 * Switches the attached canvas to camera space, drawn by the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasCamera : MonoBehaviour
{

    void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
    }
}
