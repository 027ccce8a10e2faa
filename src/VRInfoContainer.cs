using System;
using UnityEngine;

/// <summary>
/// Carries the choices of the editor's menus scene into the editor scene: which level to open,
/// whether only to play it, the level's shape and size, its variant and the file and text the user
/// gave it. Unlike a scene's singletons, it is kept across scene loads.
/// </summary>
public class VRInfoContainer : MonoSingleton<VRInfoContainer>
{
    #region ENUMS
    /// <summary>
    /// The values are the shape numbers the menus pass to SetShape and the saved files store.
    /// </summary>
    public enum VR_SHAPE
    {
        SQUARE,
        RECTANGLE,
        CUSTOM,
    }

    /// <summary>
    /// The values are the size numbers the menus pass to SetSize and the saved files store; a
    /// custom size is 4.
    /// </summary>
    public enum VR_SIZE
    {
        SMALL,
        MEDIUM,
        BIG,
        CUSTOM = 4,
    }

    public enum VR_ENVIROMENT
    {
        GRAVEYARD,
    }

    /// <summary>
    /// What the player must do to finish the level (read by VR_TriggerEndLevel).
    /// </summary>
    public enum VR_LEVEL_VARIANT
    {
        INFLITRATION,
        ASSASSINATE,
        MASSACRE,
    }
    #endregion

    #region USER_INFO
    /// <summary>
    /// The file and the texts of the level being edited. lastFilename is the name the level had
    /// when it was opened or last saved, so a rename can delete the old file.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public string filename = string.Empty;
        public string lastFilename = string.Empty;
        public string title = string.Empty;
        public string description = string.Empty;
        public string author = string.Empty;
    }
    #endregion

    #region PUBLIC VAR
    /// <summary>
    /// The editor opens userInfo.filename instead of a new level.
    /// </summary>
    public bool toLoad = false;

    /// <summary>
    /// The level is only played, not edited.
    /// </summary>
    public bool toPlay = false;

    public UserInfo userInfo = new UserInfo();

    public VR_SHAPE vr_shape = VR_SHAPE.SQUARE;
    public VR_SIZE vr_size = VR_SIZE.SMALL;
    public VR_ENVIROMENT vr_enviroment = VR_ENVIROMENT.GRAVEYARD;
    public VR_LEVEL_VARIANT vr_level_variant = VR_LEVEL_VARIANT.INFLITRATION;

    /// <summary>
    /// Used instead of the table when isCustomSize is set. Tiles on x, y and z.
    /// </summary>
    public bool isCustomSize = false;
    public Vector3 customSize = new Vector3(10, 10, 30);

    /// <summary>
    /// Grid size in tiles (x, height, z) for [(int)vr_shape, (int)vr_size]. Only the square and
    /// rectangle shapes with the small, medium and big sizes have an entry.
    /// </summary>
    public Vector3[,] cubeMatrix_sizes = new Vector3[,]
    {
        { new Vector3(15, 10, 15), new Vector3(25, 10, 25), new Vector3(35, 10, 35) },
        { new Vector3(15, 10, 30), new Vector3(25, 10, 50), new Vector3(35, 10, 75) },
    };
    #endregion

    /// <summary>
    /// The registered copy is kept across scene loads, so the editor scene reads what the menus
    /// scene chose.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (MonoSingleton<VRInfoContainer>.instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Starts a new editor session: nothing to load or play, and no file or texts yet. The shape,
    /// size and variant stay as chosen, because the menus set them before calling this.
    /// </summary>
    public void Start()
    {
        toLoad = false;
        toPlay = false;
        userInfo = new UserInfo();
    }

    public void SetShape(int shape)
    {
        vr_shape = (VR_SHAPE)shape;
    }

    public void SetSize(int size)
    {
        vr_size = (VR_SIZE)size;
    }
}
