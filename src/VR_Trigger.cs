/*
 * Base trigger that caches the VRManager singleton and latches triggered to true when a collider
 * tagged Player enters it.
 */
using UnityEngine;
using L = GARRINOGameObjectExtensions;

public class VR_Trigger : MonoBehaviour
{

    public bool triggered = false;

    // manager
    protected VRManager vrManager;

    protected VRManager GetVR()
    {
        if (vrManager != null)
        {
            return vrManager;
        }

        vrManager = MonoSingleton<VRManager>.instance;

        return vrManager;
    }

    // Use this for initialization
    public virtual void Start()
    {
        vrManager = GetVR();
    }

    // Update is called once per frame
    public virtual void Update()
    {

    }

    /// <summary>
    /// Colliders with any other tag are ignored, and once set, triggered stays true until Reset
    /// clears it.
    /// </summary>
    public virtual void OnTriggerEnter(Collider c)
    {
        if (!c.CompareTag("Player"))
        {
            return;
        }
        triggered = true;
    }

    public virtual void Reset()
    {
        triggered = false;
    }
}
