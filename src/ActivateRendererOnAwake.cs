/*
 * Sets this object's Renderer visibility once at wake, hiding it when disableOnAwake is true.
 */
using UnityEngine;

public class ActivateRendererOnAwake : MonoBehaviour
{

    public bool disableOnAwake = false;

    // Use this for initialization
    void Awake()
    {
        GetComponent<Renderer>().enabled = !disableOnAwake;
    }
}
