/*
 * Holds the integer tile coordinates, rotation, item id, trigger type and category data of a
 * placed prop; GetTile returns a new [x, y, z] array on each call, and GetTile_V3 returns the same
 * values as a Vector3.
 */
using UnityEngine;

public class VRPropInfoContainer : MonoBehaviour
{
    public int tileX = 0;
    public int tileY = 0;
    public int tileZ = 0;
    public Quaternion itemRotation;
    public int VRItemId;
    public VRItem.TRIGGER_TYPE triggerType;

    public VRItemCategory category;
    public VRSubCategory subCategory;
    public VRItem item;

    public int[] GetTile()
    {
        int[] coord = new int[3];

        coord[0] = tileX;
        coord[1] = tileY;
        coord[2] = tileZ;

        return coord;
    }

    public Vector3 GetTile_V3()
    {
        return new Vector3((float)tileX, (float)tileY, (float)tileZ);
    }
}
