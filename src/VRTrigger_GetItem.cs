using UnityEngine;

/// <summary>
/// On props the player picks up (item type GETITEM): it fires when the player reaches the prop.
/// </summary>
public class VRTrigger_GetItem : VRTrigger
{
    public void OnTriggerEnter(Collider c)
    {
        if (!c.CompareTag("Player"))
        {
            return;
        }
        Activate();
    }
}
