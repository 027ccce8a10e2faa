using UnityEngine;

/// <summary>
/// A box drawn with the area tool (made by VRAreaManager). It fires when the player walks in.
/// </summary>
public class VRTrigger_Area : VRTrigger
{
    /// <summary>
    /// Given by VRAreaManager; deleting and saving an area use it.
    /// </summary>
    public int id;

    public void OnTriggerEnter(Collider c)
    {
        if (!c.CompareTag("Player"))
        {
            return;
        }
        Activate();
    }

    public override bool IsArea(out int areaId)
    {
        areaId = id;
        return true;
    }
}
