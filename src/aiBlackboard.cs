using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemies' shared state. Whatever one enemy, the player or a level object makes known (an
/// alert, a noise, a landing, a kill, a Sakkaku, a Shinen blast, a warning to a playground, the
/// player's death) is written here and announced through a static event; every EnemyDataScript
/// listens and reads the positions below. A position of Vector3.zero means no event.
/// It also keeps the floor positions already found walkable, the level's search points, the
/// enemy that speaks in the running conversation and the holder of the enemies' effects.
/// </summary>
public class aiBlackboard : MonoSingleton<aiBlackboard>
{
    #region EVENTS

    public delegate void BlackboardEvent();

    public static event BlackboardEvent OnEnemyAlert;
    public static event BlackboardEvent OnDecoyUsed;
    public static event BlackboardEvent OnPlayerMoving;
    public static event BlackboardEvent OnPlayerLanding;
    public static event BlackboardEvent OnPlayerKilling;
    public static event BlackboardEvent OnSakkakuUsed;
    public static event BlackboardEvent OnBlackHoleUsed;
    public static event BlackboardEvent OnWarnEnemiesInPlayground;
    public static event BlackboardEvent OnPlayerWasKilled;

    #endregion

    #region PUBLIC_VARIABLES

    [Header("Alert")]
    public Vector3 alertPos;
    /// <summary>
    /// True when the alert comes with the player's position to chase, false when it only asks
    /// to search.
    /// </summary>
    private bool alertType;

    [Header("Noises")]
    public Vector3 decoyPos;
    public float noiseAreaSize;
    public Vector3 landingHeardPos;
    public Vector3 killHeardPos;
    public Vector3 blackHolePos;

    [Header("Playground caution")]
    public Vector3 spotterPos;
    private int cautionPG = -1;

    [Header("Player killed")]
    public Vector3 playerKilledPos;
    public Transform playerKiller;

    [Header("Vision")]
    /// <summary>
    /// Objects every enemy looks at when a Sakkaku is used (the Sakkaku clones add and remove
    /// themselves).
    /// </summary>
    public List<Transform> interestingVisionTargets = new List<Transform>();

    /// <summary>
    /// Shared reflex cooldown: only one enemy may start the reflex mode while it runs.
    /// </summary>
    public GARRINOTimer timerReflex = new GARRINOTimer();

    [Header("Search points")]
    /// <summary>
    /// The level's search points, set on the blackboard with the level.
    /// </summary>
    public List<Vector3> searchPoints = new List<Vector3>();
    /// <summary>
    /// Search points within this distance of a searched position are handed to the enemy.
    /// </summary>
    public float searchPointsRadius = 10f;

    [Header("Walkable positions")]
    /// <summary>
    /// A position closer than this to a checked one counts as that one.
    /// </summary>
    public float checkedPositionTolerance = 0.5f;

    #endregion

    #region PRIVATE_VARIABLES

    private List<Vector3> checkedWalkablePositions = new List<Vector3>();

    /// <summary>
    /// The speaker number of the enemy talking now in a conversation; -1 when nobody talks.
    /// </summary>
    private int currentConvActor = -1;

    private GameObject enemyEffects;

    #endregion

    #region UNITY_MESSAGES

    void Update()
    {
        timerReflex.Count();
    }

    #endregion

    #region RESET

    /// <summary>
    /// Forgets every event. fullReset (a level start) also forgets the walkable positions found
    /// on the previous level; a restart from a checkpoint keeps them. The effects still alive are
    /// destroyed in both cases.
    /// </summary>
    public void Reset(bool fullReset)
    {
        alertPos = Vector3.zero;
        alertType = false;
        decoyPos = Vector3.zero;
        noiseAreaSize = 0f;
        landingHeardPos = Vector3.zero;
        killHeardPos = Vector3.zero;
        blackHolePos = Vector3.zero;
        spotterPos = Vector3.zero;
        cautionPG = -1;
        playerKilledPos = Vector3.zero;
        playerKiller = null;
        currentConvActor = -1;
        interestingVisionTargets.Clear();
        timerReflex.Stop(true);

        if (fullReset)
        {
            checkedWalkablePositions.Clear();
        }

        if (enemyEffects != null)
        {
            List<GameObject> effects = new List<GameObject>();
            foreach (Transform child in enemyEffects.transform)
            {
                effects.Add(child.gameObject);
            }
            for (int i = 0; i < effects.Count; i++)
            {
                Destroy(effects[i]);
            }
        }
    }

    #endregion

    #region ALERT

    /// <summary>
    /// An enemy tells the others where the intruder is. Only the enemies whose playground is in
    /// alert take it.
    /// </summary>
    public void setAlertPos(Vector3 pos, bool type, EnemyDataScript sender)
    {
        alertPos = pos;
        alertType = type;

        if (GARRINO.IsDebug())
        {
            Debug.Log("aiBlackboard - alert sent by " + sender.name + " at " + pos);
        }

        if (OnEnemyAlert != null)
        {
            OnEnemyAlert();
        }
    }

    public Vector3 getAlertPos()
    {
        return alertPos;
    }

    public bool getAlertType()
    {
        return alertType;
    }

    /// <summary>
    /// Every enemy of playground pg that is not in alert enters the permanent caution, looking
    /// at pos.
    /// </summary>
    public void SetPermanentCautionInPlayground(Vector3 pos, int pg)
    {
        spotterPos = pos;
        cautionPG = pg;

        if (OnWarnEnemiesInPlayground != null)
        {
            OnWarnEnemiesInPlayground();
        }
    }

    public int getCautionPG()
    {
        return cautionPG;
    }

    #endregion

    #region NOISES

    /// <summary>
    /// A noise (a decoy, a falling bridge, an exploding light...) heard by the enemies within
    /// areaSize of pos.
    /// </summary>
    public void Noise(Vector3 pos, float areaSize)
    {
        decoyPos = pos;
        noiseAreaSize = areaSize;

        if (OnDecoyUsed != null)
        {
            OnDecoyUsed();
        }
    }

    /// <summary>
    /// The player moves; each enemy tells from the player's pace how far it is heard.
    /// </summary>
    public void PlayerMoving()
    {
        if (OnPlayerMoving != null)
        {
            OnPlayerMoving();
        }
    }

    /// <summary>
    /// The player landed from a fall or a leap at pos.
    /// </summary>
    public void PlayerLanding(Vector3 pos)
    {
        landingHeardPos = pos;

        if (OnPlayerLanding != null)
        {
            OnPlayerLanding();
        }
    }

    /// <summary>
    /// The player kills at pos, the victim's place.
    /// </summary>
    public void PlayerKilling(Vector3 pos)
    {
        killHeardPos = pos;

        if (OnPlayerKilling != null)
        {
            OnPlayerKilling();
        }
    }

    /// <summary>
    /// A Sakkaku clone shows itself; each enemy looks for the interesting vision targets in sight.
    /// </summary>
    public void SakkakuUsed()
    {
        if (OnSakkakuUsed != null)
        {
            OnSakkakuUsed();
        }
    }

    /// <summary>
    /// A Shinen blast at pos.
    /// </summary>
    public void BlackHole(Vector3 pos)
    {
        blackHolePos = pos;

        if (OnBlackHoleUsed != null)
        {
            OnBlackHoleUsed();
        }
    }

    /// <summary>
    /// The player was killed at pos by killer (null when no enemy killed it).
    /// </summary>
    public void PlayerWasKilled(Vector3 pos, Transform killer)
    {
        playerKilledPos = pos;
        playerKiller = killer;

        if (OnPlayerWasKilled != null)
        {
            OnPlayerWasKilled();
        }
    }

    #endregion

    #region WALKABLE_POSITIONS

    /// <summary>
    /// True when pos is one of the positions already found walkable; pos then takes that
    /// position.
    /// </summary>
    public bool IsPosIntoCheckedWalkablePositions(ref Vector3 pos)
    {
        for (int i = 0; i < checkedWalkablePositions.Count; i++)
        {
            if (GARRINO.CloserThanDistance(pos, checkedWalkablePositions[i], checkedPositionTolerance))
            {
                pos = checkedWalkablePositions[i];
                return true;
            }
        }

        return false;
    }

    public void AddCheckedWalkablePosition(Vector3 pos)
    {
        Vector3 p = pos;
        if (!IsPosIntoCheckedWalkablePositions(ref p))
        {
            checkedWalkablePositions.Add(pos);
        }
    }

    #endregion

    #region SEARCH_POINTS

    /// <summary>
    /// Fills list with the search points within radius of pos.
    /// </summary>
    public void GetNearSearchPoints(ref List<Vector3> list, Vector3 pos, float radius)
    {
        if (list == null)
        {
            list = new List<Vector3>();
        }

        list.Clear();

        for (int i = 0; i < searchPoints.Count; i++)
        {
            if (GARRINO.CloserThanDistance(pos, searchPoints[i], radius))
            {
                list.Add(searchPoints[i]);
            }
        }
    }

    /// <summary>
    /// Gives the enemy the search points around pos, the nearest first.
    /// </summary>
    public void GetSearchPointsAround(Vector3 pos, EnemyDataScript eds)
    {
        GetNearSearchPoints(ref eds.searchPoints, pos, searchPointsRadius);
        eds.searchPoints.Sort((a, b) => (a - pos).sqrMagnitude.CompareTo((b - pos).sqrMagnitude));
    }

    #endregion

    #region CONVERSATIONS

    public void SetCurrentConvActor(int actor)
    {
        currentConvActor = actor;
    }

    public int GetCurrentConvActor()
    {
        return currentConvActor;
    }

    #endregion

    #region EFFECTS

    /// <summary>
    /// The object that holds the effects the enemies spawn (slashes, light attacks). It belongs to
    /// the current scene, so a new one is made after a scene load.
    /// </summary>
    public GameObject GetEnemyEffects()
    {
        if (enemyEffects == null)
        {
            enemyEffects = new GameObject("EnemyEffects");
        }

        return enemyEffects;
    }

    #endregion
}
