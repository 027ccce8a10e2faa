using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and removes the trigger areas drawn with the area tool. Each area is a trigger box on the
/// player-trigger layer with a VRTrigger_Area, named after its id so that saved relations find it
/// again. The boxes are drawn in the editor and hidden in play.
/// </summary>
public class VRAreaManager : MonoBehaviour
{
    /// <summary>
    /// Height of a drawn area in tiles, from the row it is drawn on.
    /// </summary>
    public float areaHeight = 2f;

    public List<VRTrigger_Area> areas;

    void Awake()
    {
        if (areas == null)
        {
            areas = new List<VRTrigger_Area>();
        }
    }

    /// <summary>
    /// An area over the tile rectangle originX..endX, originZ..endZ (both ends included, in either
    /// order) standing on row y. Tiles (2..4, 1, 0..1) give a box centred at (3.5, 2, 1) with scale
    /// (3, 2, 2) for the default height.
    /// </summary>
    public VRTrigger_Area CreateTriggerArea(int originX, int endX, int originZ, int endZ, int y, bool hideInGame)
    {
        int minX = Mathf.Min(originX, endX);
        int maxX = Mathf.Max(originX, endX);
        int minZ = Mathf.Min(originZ, endZ);
        int maxZ = Mathf.Max(originZ, endZ);

        Vector3 scale = new Vector3(maxX - minX + 1, areaHeight, maxZ - minZ + 1);
        Vector3 position = new Vector3(minX + scale.x / 2f, y + scale.y / 2f, minZ + scale.z / 2f);

        int id = GetFreeId();
        return CreateArea(position, scale, "TriggerArea_" + id, id, hideInGame);
    }

    /// <summary>
    /// Rebuilds a saved area with its position, scale, name and id. A level file lists an area once
    /// for every action it triggers, so an area already rebuilt with that id is returned as it is.
    /// </summary>
    public VRTrigger_Area CreateTriggerArea(Vector3 position, Vector3 scale, string areaName, int id)
    {
        VRTrigger_Area area = GetArea(id);
        if (area != null)
        {
            return area;
        }
        return CreateArea(position, scale, areaName, id, true);
    }

    /// <summary>
    /// Unlinks the area from its actions, then destroys it. Unknown ids do nothing.
    /// </summary>
    public void DeleteTriggerArea(int id)
    {
        VRTrigger_Area area = GetArea(id);
        if (area == null)
        {
            return;
        }
        VRManager vr = MonoSingleton<VRManager>.instance;
        vr.relationsManager.DeleteTrigger(area);
        vr.RemoveFromToHideInGame(area.gameObject);
        areas.Remove(area);
        Destroy(area.gameObject);
    }

    private VRTrigger_Area CreateArea(Vector3 position, Vector3 scale, string areaName, int id, bool hideInGame)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = areaName;
        go.layer = LayerMask.NameToLayer("_col_trigger_player");
        go.transform.parent = transform;
        go.transform.position = position;
        go.transform.localScale = scale;
        go.GetComponent<BoxCollider>().isTrigger = true;

        // The trigger registers itself in the relations manager when it wakes.
        VRTrigger_Area area = go.AddComponent<VRTrigger_Area>();
        area.id = id;
        areas.Add(area);

        if (hideInGame)
        {
            MonoSingleton<VRManager>.instance.AddToHideInGame(go);
        }
        return area;
    }

    private VRTrigger_Area GetArea(int id)
    {
        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i] != null && areas[i].id == id)
            {
                return areas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The lowest id no area uses, so ids of loaded areas are never given twice.
    /// </summary>
    private int GetFreeId()
    {
        int id = 0;
        while (GetArea(id) != null)
        {
            id++;
        }
        return id;
    }
}
