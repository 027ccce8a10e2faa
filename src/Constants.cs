using UnityEngine;

/// <summary>
/// Values and enums shared by the whole game. Files reach the enums as Constants.X or, with
/// "using static Constants;", by their bare names.
/// </summary>
public static class Constants
{
    #region VALUES

    /// <summary>
    /// Scale of the enemies' speeds and distances (search and watch points, turn speeds).
    /// </summary>
    public const float GEN_SPEED_MULTIPLIER = 1.0f;

    /// <summary>
    /// Command-line flag and Steam lobby key of a join request; the room name follows it.
    /// </summary>
    public const string JOIN_ROOM_MSG = "+join_room";

    /// <summary>
    /// Sent instead of a PhotonView id when there is no player to name.
    /// </summary>
    public const int INVALID_VIEW = -1;

    /// <summary>
    /// Colour of the sun shafts effect.
    /// </summary>
    public static readonly Color FX_SHAFTS_COLOR = new Color(1.0f, 0.92f, 0.76f, 1.0f);

    #endregion

    #region ENUMS

    /// <summary>
    /// Kill animations; the number is the animator's "TypeKill" and is sent by RPC.
    /// </summary>
    public enum KillTypes
    {
        Base = 0,
        Ledge = 1,
        Ceiling = 2,
        Shadow = 3,
        Aerial = 4,
        Orbit = 5,
        Corpse = 6,
        // The ground kill is the Base kill: slot 1 holds Base, and the interaction bar reads it as Ground.
        Ground = Base,
        Wall = 8,
        Shinen = 9,
        Kunai = 10,
        Explosion = 11,
        Other = 12
    }

    public enum EnemyTypes
    {
        Base,
        Yami,
        Sora,
        Hikaru
    }

    /// <summary>
    /// Scenes reached by a fixed name (GARRINO.SceneToString).
    /// </summary>
    public enum SCENES
    {
        MAIN_MENU,
        SCORE_SCREEN
    }

    public enum ShadowTechniques
    {
        SHINEN,
        KUROSUNA,
        KUROSUNA_SAKKAKU,
        KUNAI
    }

    /// <summary>
    /// Reasons for an enemy's comment; the number picks the conversation.
    /// </summary>
    public enum SuspectTriggerTypes
    {
        SUSPECT_VISION_PLAYER,
        SUSPECT_VISION_CORPSE,
        SUSPECT_SOUND,
        SUSPECT_LOOK_AROUND,
        SUSPECT_END,
        ALERT_VISION_PLAYER,
        ALERT_VISION_CORPSE,
        ALERT_SEARCH_VISION_PLAYER,
        ALERT_CHASE_VISION_LEAP,
        ALERT_CHASE,
        ALERT_SEARCH,
        ALERT_END,
        YAMI_WANDER,
        YAMI_LIGHT,
        YAMI_STILL,
        YAMI_PATIENCE1,
        YAMI_PATIENCE2,
        YAMI_PLAYER_SEEN,
        YAMI_ST_AGAIN
    }

    public enum SHADER_MODE
    {
        DEFAULT,
        INVISIBLE
    }

    /// <summary>
    /// Layer masks handed out by GARRINO.GetCollisionLayerMask.
    /// </summary>
    public enum COL_LAYER_MASKS
    {
        NAVIGATION,
        AI_VISION,
        ARAGAMI_MOVEMENT,
        ARAGAMI_MOVEMENT_NO_ENEMIES,
        ENEMIES,
        MARK_ENEMY,
        LIGHT_ATTACKS
    }

    /// <summary>
    /// Patrol direction; the value is added to the current waypoint index.
    /// </summary>
    public enum WPDirection
    {
        BACKWARD = -1,
        FORWARD = 1
    }

    #endregion
}
