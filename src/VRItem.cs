using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One prop of the level editor's database: what it summons, how it is placed on the tile grid and
/// which relations it takes part in.
/// </summary>
[Serializable]
public class VRItem
{
    #region ENUMS
    /// <summary>
    /// How the item acts as a relations trigger. Stored on every placed prop (VRPropInfoContainer).
    /// </summary>
    public enum TRIGGER_TYPE
    {
        NONE,
        AREA,
        GETITEM,
        KILLENEMY,
    }

    /// <summary>
    /// NONE must stay 0: saving treats a zero characterType as "no enemy data".
    /// </summary>
    public enum CHARACTER_TYPE
    {
        NONE = 0,
        WARRIOR,
        ARAGAMI,
        WAYPOINT,
    }

    /// <summary>
    /// PLACE puts one item per click, SHAPE fills a rectangle, TRIGGER draws areas and LINEAR draws
    /// a line of tiles.
    /// </summary>
    public enum INPUT_TYPE
    {
        PLACE,
        SHAPE,
        TRIGGER,
        LINEAR,
    }

    public enum SUMMON_EFFECT
    {
        NONE,
        GROW,
        FALL,
    }
    #endregion

    #region DATA
    /// <summary>
    /// Unique in the database. Saved levels store it to find the item again.
    /// </summary>
    public int id;
    public string name;
    public GameObject prefab;
    public GameObject preview;
    public Sprite sprite;

    /// <summary>
    /// Footprint in tiles, before rotation.
    /// </summary>
    public Vector3 tileSize = Vector3.one;

    /// <summary>
    /// Added to the tile corner where the item is placed.
    /// </summary>
    public Vector3 offset = Vector3.zero;
    #endregion

    #region PLACEMENT
    public bool canRotate;
    public bool snapRotations;
    public bool snapToGrid;
    public bool canBuildOnTop;
    public bool canBuildOnAir;
    public bool modular;
    /// <summary>
    /// Placing or removing it asks for a navmesh rebuild before play.
    /// </summary>
    public bool modifiesTerrain;
    public bool offsetNormals;
    public bool offsetNormalsOnDelete;

    public INPUT_TYPE inputType = INPUT_TYPE.PLACE;
    public TRIGGER_TYPE triggerType = TRIGGER_TYPE.NONE;
    public CHARACTER_TYPE characterType = CHARACTER_TYPE.NONE;
    public SUMMON_EFFECT summonEffect = SUMMON_EFFECT.NONE;
    #endregion

    #region RELATIONS
    /// <summary>
    /// Actions that may be created with this item as their trigger.
    /// </summary>
    public List<VRAction.ACTION_TYPE> actionTypes = new List<VRAction.ACTION_TYPE>();
    #endregion

    public VRItem(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Every tile the item covers when its pivot tile is at pivot and it is turned rotY degrees
    /// around Y. The footprint turns with the item only when snapRotations is set, the same way
    /// VRManager.RotateItemTileSize turns it: (2,1,1) at 90 degrees covers (1,1,-2), that is the
    /// pivot and the tile behind it on z. The pivot tile comes first.
    /// </summary>
    public List<Vector3> GetTilesPositions(Vector3 pivot, float rotY)
    {
        Vector3 size = tileSize;
        if (snapRotations)
        {
            size = Quaternion.Euler(0, rotY, 0) * tileSize;
        }

        int countX = TileCount(size.x);
        int countY = TileCount(size.y);
        int countZ = TileCount(size.z);
        int stepX = size.x < -1.1f ? -1 : 1;
        int stepY = size.y < -1.1f ? -1 : 1;
        int stepZ = size.z < -1.1f ? -1 : 1;

        List<Vector3> tiles = new List<Vector3>();
        for (int i = 0; i < countX; i++)
        {
            for (int j = 0; j < countY; j++)
            {
                for (int k = 0; k < countZ; k++)
                {
                    tiles.Add(new Vector3(pivot.x + i * stepX, pivot.y + j * stepY, pivot.z + k * stepZ));
                }
            }
        }
        return tiles;
    }

    /// <summary>
    /// Sizes within +-1.1 count as one tile, which removes the float noise of the rotation.
    /// </summary>
    private static int TileCount(float size)
    {
        if (size < 1.1f && size > -1.1f)
        {
            return 1;
        }
        return Mathf.RoundToInt(Mathf.Abs(size));
    }
}
