/*
 * Drives one enemy's perception and its behaviour tree in a Unity stealth game. Each frame it
 * refreshes per-player distance records and caches the closest seen, sensed and alive players. It
 * classifies points against a head-mounted vision cone and turns sightings, sounds and contacts
 * into caution inputs that raise attention from NORMAL to CAUTION to ALERT, passing the outcome to
 * the RAIN AI through working-memory flags read by AI.Think. Movement goes through NavTarget
 * objects, which launch A* path queries and resolve them later in coroutines, with a fallback
 * search for a reachable point that can see the target. In multiplayer only the master runs this
 * logic and mirrors changes to other clients through Photon RPCs. Awake must run before Start, and
 * Start's Init needs the UI and controllers created just before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using RAIN.Perception.Sensors;
using RAIN.Navigation.Waypoints;
using DG.Tweening;
using Pathfinding;

/// <summary>
/// Makes a click on any child in the scene view select this root object instead.
/// </summary>
[SelectionBaseAttribute]
public class EnemyDataScript : MonoBehaviour
{
    /// <summary>
    /// corpsePerceptionTimer is overwritten in Awake with a random value between 0 and 0.5, so each
    /// enemy starts from a different value.
    /// </summary>
    [HeaderAttribute("Perception")]

    [HideInInspector]
    public float corpsePerceptionTimer = 0.5f;

    /// <summary>
    /// Signature for the static boss-hit notification raised by HitBoss.
    /// </summary>
    [HideInInspector]
    public delegate void BossHit();
    /// <summary>
    /// Static, so every subscriber hears the hits of every boss instance, not only this one.
    /// </summary>
    [HideInInspector]
    public static event BossHit OnBossHit;

    /// <summary>
    /// Ordered attention levels; SetAttentionDegree is the path that counts transitions and sets
    /// canUseFailureMesh, and AlertEvent returns early once ALERT is reached.
    /// </summary>
    public enum AttentionDegrees
    {
        NORMAL,
        CAUTION,
        ALERT
    };

    /// <summary>
    /// Read by SuspectEvent, AlertEvent, ManageLastCautionInput and EventPlayerDead to pick their
    /// branch; assign it through SetAttentionDegree so the counters stay right.
    /// </summary>
    public AttentionDegrees attentionDegree;

    /// <summary>
    /// Changed through SetPermanentCaution, which also mirrors the value to other clients when this
    /// is the master.
    /// </summary>
    public bool permanentCaution;

    /// <summary>
    /// One entry per player, built by PopulatePlayers; Update rewrites distance and direction for
    /// every entry each frame, and NullPlayerPerceptionSafeCheck drops entries whose
    /// PlayerController is gone.
    /// </summary>
    public List<PlayerPerceptionData> playerPerception;
    /// <summary>
    /// Closest living player whose isBeingSeen flag is set, recomputed by
    /// UpdateCachedPlayerPerceptionData on the master or in single player.
    /// </summary>
    [HideInInspector]
    public PlayerPerceptionData closestPlayerSeen;
    /// <summary>
    /// Closest living player whose isBeingSensed flag is set; UpdateClosestPlayerSensed can also
    /// set it from a Photon view ID.
    /// </summary>
    [HideInInspector]
    public PlayerPerceptionData closestPlayerSensed;
    /// <summary>
    /// Closest player not reported dead; null when all players are dead, which IsAnyPlayerAlive
    /// relies on.
    /// </summary>
    [HideInInspector]
    public PlayerPerceptionData closestPlayerAlive;
    /// <summary>
    /// Closest entry regardless of death; Update's sleep test reads its distanceToPlayer.
    /// </summary>
    [HideInInspector]
    public PlayerPerceptionData closestPlayer;
    /// <summary>
    /// Entry whose player object equals the GameManager's local player, refreshed with the other
    /// caches.
    /// </summary>
    public PlayerPerceptionData localPlayerPerception;
    /// <summary>
    /// Mirrors closestPlayerSeen after each cache refresh and is cleared when no living player
    /// remains.
    /// </summary>
    [HideInInspector]
    public PlayerPerceptionData lastPlayerSeen;
    /// <summary>
    /// Mirrors closestPlayerSensed after each cache refresh; ClearPlayerPerceptionData(true) also
    /// clears it.
    /// </summary>
    [HideInInspector]
    public PlayerPerceptionData lastPlayerSensed;

    /// <summary>
    /// The three zone factors are fractions of the vision cone range, each with one unit added.
    /// With range 20 and factor 1, a visible point is ALERT under 20*0.4+1 = 9 units, SUSPECT under
    /// 20*0.7+1 = 15, and NOTICE from there up to 20.
    /// </summary>
    [Header("Perception - Assignable")]
    public float alertZoneFactor = 0.4f;
    public float suspectZoneFactor = 0.7f;
    public float noticeZoneFactor = 1.0f;
    /// <summary>
    /// Declared in rising order, so IsAnyPlayerInCone and GetClosestPlayerInCone can compare levels
    /// with &gt;= and &lt;.
    /// </summary>
    public enum PosInCone
    {
        NONE,
        NOTICE,
        SUSPECT,
        ALERT
    };

    public float noticeZoneTimer;
    public float noticeZoneTime = 4f;
    public float suspectZoneTimer = 0f;
    public float suspectZoneTime1 = 2f;
    public float suspectZoneTime2 = 5f;

    /// <summary>
    /// While above zero, Update tells the behaviour tree to use its chase sensor; StopChase zeroes
    /// it.
    /// </summary>
    public float chaseSensorCounter = 0f;
    public float chaseSensorCount = 2f;

    /// <summary>
    /// Set by ManageLastCautionInput when an input must be walked to; it keeps SuspectSomethingSeen
    /// treating a repeated object as current and makes a CAUTION transition enable the failure
    /// mesh.
    /// </summary>
    public bool hasToInvestigate;
    /// <summary>
    /// Set when the newest input is a sound and cleared at the end of SuspectEvent, so
    /// SetAttentionDegree sees it only during that one suspect pass.
    /// </summary>
    public bool isSoundHeard;

    public EnemyDataScript lastCorpseSeen;

    /// <summary>
    /// Ticked every Update; while it runs, SuspectSoundOrContact only turns the head instead of
    /// adding a new caution input.
    /// </summary>
    public GARRINOTimer soundDetectionCooldownTimer;
    /// <summary>
    /// Seconds of that cooldown, applied each time a sound or contact is accepted.
    /// </summary>
    public float soundDetectionCooldown = 2f;

    // Decoy, Permanent caution
    [HideInInspector]
    public List<Vector3> searchPoints;
    /// <summary>
    /// searchPoints and watchPoints are rebuilt empty in Start; here they are only read by the
    /// debug drawing, where watchPoints is walked as key positions mapped to lists of positions.
    /// </summary>
    [HideInInspector]
    public wp_type watchPoints;

    // Vision angle
    [HideInInspector]
    public float mainHalfV;
    /// <summary>
    /// mainHalfV and mainHalfH hold the cosines of half the sensor's vertical and horizontal
    /// angles. A 90 degree horizontal angle gives cos 45 degrees, about 0.707, and a flattened
    /// direction whose dot product with the head forward exceeds that lies inside the cone.
    /// </summary>
    [HideInInspector]
    public float mainHalfH;
    /// <summary>
    /// The sensor's range, copied in Start; every cone distance and zone band is a fraction of it.
    /// </summary>
    private float mainConeDistance;
    [HideInInspector]
    public Vector3 currentLookAt;
    /// <summary>
    /// SuspectSomethingSeen adds each decoy object here the first time it is seen, so the same
    /// decoy raises suspicion only once until Init clears the set.
    /// </summary>
    [HideInInspector]
    public HashSet<GameObject> detectedSakkakus;
    /// <summary>
    /// Emptied by Init together with the decoy set.
    /// </summary>
    [HideInInspector]
    public HashSet<GameObject> detectedCorpses;
    /// <summary>
    /// Set to suspectTime, or 0.1 for archers already in caution, and copied into working memory as
    /// "suspectTimer".
    /// </summary>
    public float suspectTimer;
    /// <summary>
    /// Counts transitions into CAUTION since the last Init; the third one triggers an achievement.
    /// </summary>
    public int timesSuspecting;

    /// <summary>
    /// Order matters: Suspect treats every value below SOMETHING_HEARD (corpse, player and decoy
    /// sightings) as one visual group when deciding whether an input repeats the previous one.
    /// </summary>
    public enum CautionSources
    {
        CORPSE_SEEN,
        PLAYER_SEEN,
        SAKKAKU_SEEN,
        SOMETHING_HEARD,
        CONTACT
    };

    /// <summary>
    /// One remembered stimulus. Its position is copied when the struct is built, so a tracked
    /// object that moves later does not move the stored point.
    /// </summary>
    [Serializable]
    public struct CautionInput
    {
        public Vector3 position;
        public CautionSources cautionSource;
        public GameObject gameObj;
        /// <summary>
        /// Sound or contact input with no object attached; gameObj stays null, so
        /// SuspectSomethingSeen's object match never finds it.
        /// </summary>
        public CautionInput(Vector3 pos, CautionSources cs)
        {
            position = pos;
            cautionSource = cs;
            gameObj = null;
        }
        /// <summary>
        /// Sighting input that remembers the object so later sightings of the same object can be
        /// matched against it.
        /// </summary>
        public CautionInput(GameObject go, CautionSources cs)
        {
            position = go.transform.position;
            cautionSource = cs;
            gameObj = go;
        }
    };
    /// <summary>
    /// History of caution inputs, newest last; the last entry decides lastPointSensed and the
    /// investigation flags. The capacity given in Awake is only a starting size, not a cap.
    /// </summary>
    public List<CautionInput> cautionInputs;
    /// <summary>
    /// Counts inputs accepted since the last reset; when it reaches maxCautionInputs the enemy goes
    /// to ALERT and the count returns to 0.
    /// </summary>
    public int cautionceptionCount = 0;

    [Header("BT")]
    public bool BTEnabled = true;
    /// <summary>
    /// With the default 3, the first two counted inputs are stored and raise suspicion, and the
    /// third raises an alert instead of being stored.
    /// </summary>
    public int maxCautionInputs = 3;

    // BT floats
    public int timesAlerted;
    public bool corpseSeen = false;
    public float timerLookArround = 0f;
    public float timerLookAt = 0f;
    /// <summary>
    /// shockCooldownTimer counts down in Update and clamps at zero; Shock refuses to fire while it
    /// is above zero and restarts it at shockCoolDownTime, 4 seconds by default.
    /// </summary>
    public float shockTime = 0.6f;
    public float shockCooldownTimer = 0f;
    public float shockCoolDownTime = 4f;
    /// <summary>
    /// Cleared by Init with the other combat flags.
    /// </summary>
    public bool isAttacking = false;

    /// <summary>
    /// Copied into working memory as "lastPlayerPos" every frame the tree runs; Vector3.zero stands
    /// for no chase target, and AbortPathfinding and ChaseSakkaku reset it to that.
    /// </summary>
    public Vector3 targetChasePlayer;
    /// <summary>
    /// Set by ChaseSakkaku, which also clears the player chase target so only one of the two is
    /// active.
    /// </summary>
    public Vector3 targetChaseSakkaku;
    /// <summary>
    /// Point the enemy last reacted to; taken from the newest caution input and sent along with the
    /// notice and suspect RPCs so remote clients look at the same spot.
    /// </summary>
    public Vector3 lastPointSensed;
    /// <summary>
    /// Only read by the debug line drawing.
    /// </summary>
    public Vector3 lastPlayerDir;

    [Header("BT - Assignable")]
    public float suspectTime = 5f;

    /// <summary>
    /// Behaviour tuning read by the tree; lookAroundTime also scales the timer set by
    /// prepareLookAts.
    /// </summary>
    public float searchTime = 30f;
    public float searchRadius = 15f;
    public float lookAroundTime = 3f;
    public float lookAtTime = 2f;

    /// <summary>
    /// Index into searchPoints; the debug drawing checks it against the list size before use.
    /// </summary>
    private int currentSearchPointId;
    public int CurrentSearchPointId
    {
        get { return currentSearchPointId; }
        set { currentSearchPointId = value; }
    }

    /// <summary>
    /// Taken from the child named "AI" in Awake when not assigned, and destroyed in OnDestroy,
    /// after which it is null.
    /// </summary>
    private AIRig aiRig;
    /// <summary>
    /// Working memory reached through this property is the channel between this component and the
    /// behaviour tree: values written here are read on the next Think.
    /// </summary>
    public AI AI { get { return aiRig.AI; }  }
    /// <summary>
    /// Last black-hole position within 4 units, recorded by BlackHoleActivated even when no effect
    /// is applied.
    /// </summary>
    [HideInInspector]
    public Vector3 lastBlackHolePos;

    /// <summary>
    /// Cleared by DisableMovement; while false, GoToPos keeps returning RUNNING without moving.
    /// </summary>
    public bool movementEnabled = true;

    /// <summary>
    /// Frames left before the interrupt flags are cleared. InterruptBT sets 2; each Update resets
    /// the "Interrupt" trigger and decrements it, and when it reaches 0 DisableInterrupt clears all
    /// interrupt flags, so they last through two Updates.
    /// </summary>
    private int interruptBT = 0;

    // Navigation
    [Header("Navigation")]
    public int playgroundId;

    /// <summary>
    /// Issues the paths that GoToPos starts toward a destination.
    /// </summary>
    private Seeker pathfinder;
    /// <summary>
    /// Follows the current path; it is switched on and off with movement and the behaviour tree.
    /// </summary>
    private CustomNavigator navigator;
    public CustomNavigator Navigator { get { return navigator; } }

    /// <summary>
    /// Set by SetAttentionDegree: always off in NORMAL, always on in ALERT, and in CAUTION only
    /// when an investigation or a sound is pending.
    /// </summary>
    public bool canUseFailureMesh;

    /// <summary>
    /// Pushed to working memory every tree frame; AbortPathfinding sets it false and Init sets it
    /// back to true.
    /// </summary>
    public bool playerReachable = true;
    public bool patroler = false;
    public float waypointReachedDist = 1f;
    /// <summary>
    /// -1 after Init, before any waypoint is chosen.
    /// </summary>
    public int currentPatrolWaypoint = -1;
    public int patrolDirection = 1;
    public GameObject waypointRouteObject;

    public float turnCooldownTimer = 0f;
    public float turnCooldownTime = 4f;

    /// <summary>
    /// Cache of reachability tests, matched by position within 0.5 units;
    /// GetNavTargetIfAlreadyChecked drops the oldest entry once there are more than 100.
    /// </summary>
    public List<NavTarget> checkedNavTargets;
    /// <summary>
    /// Last destination handed to the seeker; Vector3.zero means none, which lets GoToPos always
    /// start a fresh path after AbortPathfindAndMovement.
    /// </summary>
    [HideInInspector]
    public Vector3 lastNavTarget;
    [Header("Misc")]
    public string enemy_id = string.Empty;

    // Initial stats
    [HideInInspector]
    public Vector3 initPos;
    /// <summary>
    /// initPos is captured in Awake, then snapped to the floor and lifted 0.2 units in Start; it is
    /// the respawn point for RestoreSelf and the reference for the fall check in Update.
    /// SwitchToGatekeeper can replace both it and initLookAt.
    /// </summary>
    [HideInInspector]
    public Vector3 initLookAt;
    /// <summary>
    /// Where Start places an enemy loaded as already dead on a continued level.
    /// </summary>
    public Vector3 continueDeadPosition = Vector3.zero;

    [Header("Patrolers only")]
    public string waypointRoute = string.Empty;

    [Header("Health")]
    public bool isDead;
    /// <summary>
    /// Recorded by DoSimpleDie; it selects the score message and amount.
    /// </summary>
    public Constants.KillTypes killedByType;

    /// <summary>
    /// Reset to true by Init.
    /// </summary>
    public bool isVulnerable = true;
    /// <summary>
    /// Energy change per second applied by UpdateLightEnergy; a negative value drains it.
    /// </summary>
    public float rechargeRatio;
    /// <summary>
    /// Kept between 0 and 100 by UpdateLightEnergy and reset to 100 by Init.
    /// </summary>
    public float lightEnergy = 100f;
    public bool isObjective;
    /// <summary>
    /// When set before Start, the enemy is killed at once without score; DieStart sets it.
    /// </summary>
    public bool isDeadOnContinuelevel;
    /// <summary>
    /// Only checked with isDeadOnContinuelevel: such an enemy is also vanished with zero durations.
    /// </summary>
    public bool isVanishedOnContinueLevel;

    /// <summary>
    /// Seconds of active updates since Init; sleeping is only considered once this passes 3
    /// seconds, so freshly placed enemies always run a few seconds first.
    /// </summary>
    public float timeActive;

    private NetworkCharacter netCharacter;
    public Constants.EnemyTypes enemyType;

    /// <summary>
    /// Only fetched in multiplayer; in single player AwakeMultiplayer destroys the PhotonView, so
    /// single-player paths must not reach pView.RPC.
    /// </summary>
    [HideInInspector]
    public PhotonView pView;

    [Header("Warrior Only")]
    public bool w_unsheathed;
    public float w_attackRangeEnter;
    public float w_attackRangeExit;
    public float w_midRangeDist;
    public float w_closeRangeDist;
    public float w_lightSlashEnergy;
    public float w_lightShieldTime;
    public float w_lightShieldTimer;

    public float a_shootMaxDistance;

    // Rotations
    private Vector3[] lookAts;
    /// <summary>
    /// lookAts holds up to four free directions found by prepareLookAts, and validLookAts how many
    /// of the entries are valid this time.
    /// </summary>
    private int validLookAts;
    /// <summary>
    /// Rotation restored by RestoreSelf; SwitchToGatekeeper can replace it.
    /// </summary>
    private Quaternion initRotation;

    /// <summary>
    /// When true, Update and LateUpdate keep running during a game cinematic instead of sleeping.
    /// </summary>
    private bool updateInCinematic = false;
    /// <summary>
    /// WakedUp and slept are kept opposite by Sleep and WakeUp; each method returns at once if its
    /// own state is already set, so RPCs and component toggles run once per transition.
    /// </summary>
    private bool WakedUp;
    public bool slept;

    [Header("UI")]
    public GameObject perceptionInterfacePrefab;
    public GameObject visionInterfacePrefab;
    /// <summary>
    /// Created by InstantiateUI when not already assigned; Init needs it, since it calls
    /// SetAlphaToZero on it.
    /// </summary>
    public EnemyUIElements perceptionInterface;
    [HideInInspector]
    public EnemyHeadController enemyHeadController;

    [HideInInspector]
    public WaypointExtension we;
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public CharacterController characterController;
    [HideInInspector]
    public EnemyController enemyController;
    [HideInInspector]
    public BlendShapesScript blendShapesScript;
    [HideInInspector]
    public NetworkEnemy networkEnemy;

    /// <summary>
    /// Blackboard singleton shared by all enemies; it carries the positions of noises, decoys,
    /// alerts and kills that the event handlers read.
    /// </summary>
    private aiBlackboard aiBB;
    private GameManager gm;

    // External events catch
    [Header("Events")]
    public bool event_alerted;
    /// <summary>
    /// event_alerted, event_noise, event_vision and event_playerKilled are raised by the blackboard
    /// handlers at the end of this class and reset by Init; eventSoundPos and the vision fields
    /// hold the positions that came with them.
    /// </summary>
    public bool event_noise;
    public bool event_vision;
    public Vector3 eventSoundPos;
    public Vector3 eventVisionPos;
    public GameObject eventVisionSakkaku;
    public bool event_playerKilled;

    // Debug
    [Header("Debug")]
    public float customTimerDbg;
    /// <summary>
    /// Hit point and object of the last blocked vision sphere cast, or zero and null when the line
    /// was clear; the debug vision line draws to this point when it is set.
    /// </summary>
    public Vector3 visionCol;
    public GameObject visionColObj;
    public bool showSearchPoints;
    public GameObject pathfindCheckDummy;
    public bool decoyDbg;
    public bool showPGAlertTimer;
    public float PGAlertTimer;

    // Chetos
    [Header("Chetos")]
    public bool deadMulti;

    // Auxiliars
    private List<Vector3> auxListV3;
    /// <summary>
    /// auxListV3 and auxListNTs are shared scratch lists for the look-point search; while auxListV3
    /// is not empty, a new search waits for the running one to finish. auxListV3_2 is scratch for
    /// the near-position helpers.
    /// </summary>
    private List<NavTarget> auxListNTs;
    private List<Vector3> auxListV3_2;
    private Vector3 o1; // offset
    private Vector3 p1, p2, p3, p4;

    /*
     * ################# START
     */

    void Awake()
    {
        // Cache the singleton and sibling components first; everything below and the controllers'
        // manual Awake use them.
        gm = MonoSingleton<GameManager>.instance;

        enemyHeadController = GetComponent<EnemyHeadController>();
        animator = GetComponent<Animator>();
        characterController = GetComponent<CharacterController>();
        enemyController = GetComponent<EnemyController>();
        blendShapesScript = GetComponent<BlendShapesScript>();

        pathfinder = GetComponent<Seeker>();
        navigator = GetComponent<CustomNavigator>();

        // Gives each enemy a different starting value for this timer.
        corpsePerceptionTimer = UnityEngine.Random.Range(0f, 0.5f);

        // Must exist before Init, which writes all four slots.
        lookAts = new Vector3[4];
        // Captured before Start snaps it to the floor, so this is the placed position.
        initPos = transform.position;
        initLookAt = transform.forward;
        initRotation = transform.rotation;

        searchPoints = new List<Vector3>();
        watchPoints = new wp_type();
        // The initial capacity comes from maxCautionInputs as set in the inspector.
        cautionInputs = new List<CautionInput>(maxCautionInputs);

        soundDetectionCooldownTimer = new GARRINOTimer();
        detectedSakkakus = new HashSet<GameObject>();
        detectedCorpses = new HashSet<GameObject>();

        // Strips the network components in single player before the AI rig is woken.
        AwakeMultiplayer();
        // The rig can be assigned in the inspector; otherwise it is looked up in the child named
        // "AI".
        if (aiRig == null)
        {
            aiRig = gameObject.transform.FindChild("AI").GetComponent<AIRig>();
        }
        // The rig is woken by hand here instead of by Unity, so its Awake runs after this
        // component's references are cached.
        aiRig.AIAwake();

        // The controller's Awake runs last, when every reference it may read is set.
        enemyController.AwakeManually();
    }

    void AwakeMultiplayer()
    {
        // In multiplayer keep the PhotonView and cache the network character; in single player
        // both components are destroyed, and Destroy takes effect at the end of the frame.
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            pView = GetComponent<PhotonView>();
            GetNetCharacter();
        }
        else
        {
            Destroy(GetComponent<NetworkCharacter>());
            Destroy(GetComponent<PhotonView>());
        }
    }

    public void Start()
    {
        // Fetched here rather than in Awake.
        aiBB = MonoSingleton<aiBlackboard>.instance;

        // Variables
        searchPoints = new List<Vector3>();
        watchPoints = new wp_type();

        // No player is cached as seen, sensed or alive until the first cache refresh.
        closestPlayerAlive = closestPlayerSeen = closestPlayerSensed = null;
        lastPlayerSensed = lastPlayerSeen = null;

        checkedNavTargets = new List<NavTarget>();

        auxListV3 = new List<Vector3>();
        auxListNTs = new List<NavTarget>();
        auxListV3_2 = new List<Vector3>();

        // Vision Angles Calc
        VisualSensor mvs = (VisualSensor)AI.Senses.GetSensor("mainVision");
        // Half-angle cosines: a 60 degree vertical angle gives cos 30 degrees, about 0.866.
        mainHalfV = Mathf.Abs(Mathf.Cos(mvs.VerticalAngle * Mathf.Deg2Rad * 0.5f));
        mainHalfH = Mathf.Abs(Mathf.Cos(mvs.HorizontalAngle * Mathf.Deg2Rad * 0.5f));
        mainConeDistance = mvs.Range;

        //Head Controller
        enemyHeadController.StartManually();

        // Stores this component in working memory as "eds" after the rig starts.
        aiRig.AIStart();
        aiRig.AI.WorkingMemory.SetItem<EnemyDataScript>("eds", this);

        // Without a recast graph, Start stops here: players are not gathered, no UI is created,
        // Init does not run and the enemy is not registered with LevelState.
        if (AstarPath.active == null || AstarPath.active.astarData.recastGraph == null)
        {
            Debug.LogError("THERE'S NO RECAST GRAPH IN THE SCENE!! AI AGENTS WILL BE EVEN MORE USELESS!!");
            return;
        }

        // Snaps the spawn point to the floor found within 1 unit, then lifts it 0.2 units.
        GARRINO.GetFloorFromPoint(initPos, out initPos, 1f);
        initPos += Vector3.up * 0.2f;

        // Players first, then UI, then the controller's Start, because Init calls
        // enemyController.Init and the perception UI.
        PopulatePlayers();
        InstantiateUI();

        enemyController.StartManually();

        Init();

        // Registers the enemy with the level only after it is fully set up.
        MonoSingleton<LevelState>.instance.AddEnemy(this);

        // An enemy saved as dead is killed with a ragdoll and with newKill false, so no score or
        // kill count is added, then moved to its saved position.
        if (isDeadOnContinuelevel)
        {
            SimpleDie(Constants.KillTypes.Base, true, false);
            transform.position = continueDeadPosition;

            if (isVanishedOnContinueLevel)
            {
                // Zero durations make the vanish take effect at once.
                enemyController.Vanish(0f, 0f);
            }
        }
    }

    public void PopulatePlayers()
    {
        // One player in single player; in multiplayer the room's current player count.
        int numPlayers = 1;
        if (gm.GetIsMultiplayer())
        {
            numPlayers = PhotonNetwork.room.playerCount;
        }
        if (playerPerception != null)
        {
            // Empties the old list before a new one replaces it.
            playerPerception.Clear();
        }
        playerPerception = new List<PlayerPerceptionData>(numPlayers);
        // Stops at the first empty slot in gm.players, so slots after a gap are not gathered.
        for (int i = 0; i < numPlayers; i++)
        {
            if (gm.players[i] == null)
            {
                break;
            }
            playerPerception.Add(new PlayerPerceptionData(gm.players[i]));
        }

        // The Yami controller keeps its own player list and is refreshed with it.
        if (enemyController is YamiController)
        {
            (enemyController as YamiController).PopulatePlayers();
        }
    }

    private void InstantiateUI()
    {
        // Needs both prefabs; otherwise an error is logged and no UI exists.
        if (perceptionInterfacePrefab && visionInterfacePrefab)
        {
            GameObject canvasGame = gm.GetCanvasGame();
            if (canvasGame)
            {
                // Builds the UI only once, so calling this again does nothing while an interface
                // exists.
                if (perceptionInterface == null)
                {
                    GameObject newPItf = Instantiate(perceptionInterfacePrefab);
                    // Suffixes "_UIA" and "_UIV" tie the UI objects to this enemy by name.
                    newPItf.name = gameObject.name + "_UIA";

                    perceptionInterface = newPItf.GetComponent<EnemyUIElements>();

                    perceptionInterface.enemyHead = enemyController.boneHead;
                    perceptionInterface.enemy = this.transform;

                    // Both UI objects are parented to the game canvas so they draw with the HUD.
                    newPItf.transform.SetParent(canvasGame.transform);
                    newPItf.SetActive(true);

                    GameObject newVItf = Instantiate(visionInterfacePrefab);
                    newVItf.name = gameObject.name + "_UIV";
                    newVItf.transform.SetParent(canvasGame.transform);

                    perceptionInterface.visionInterface = newVItf;

                    newVItf.SetActive(true);

                    // Started only after the head bone, enemy transform and vision interface are
                    // linked.
                    perceptionInterface.StartManually();
                }
            }
            else
            {
                Debug.LogError("There's no Canvas object in the Scene! Stop and create it!");
            }
        }
        else
        {
            Debug.LogError("EnemyDataScript with no interface prefabs assigned! (" + transform.ToString() + ")");
        }
    }

    void OnDestroy()
    {
        // Tears down the RAIN AI before destroying its rig objects.
        AI.WorkingMemory.Clear();
        AI.Destroy();

        // The rig's children are destroyed at once, then the rig itself, and the reference is
        // nulled.
        for (int i = 0; i < aiRig.transform.childCount; i++)
        {
            DestroyImmediate(aiRig.transform.GetChild(i).gameObject);
        }

        DestroyImmediate(aiRig.gameObject);
        aiRig = null;

        Destroy(perceptionInterface);

        // The blackboard events are static and hold this instance, so handlers must be removed
        // here.
        UnsubscribeDelegates();

        // Skips the level bookkeeping while the application quits, so the singletons are not
        // touched during shutdown.
        if (!MonoSingleton<GameManager>.applicationIsQuitting && MonoSingleton<GameManager>.instance != null && MonoSingleton<GameManager>.instance.GetIsMultiplayer())
            MonoSingleton<LevelState>.instance.aliveEnemies.Remove(this);
    }

    private void Init()
    {
        // Full reset used by Start, RestoreSelf and RestoreSelfRPC. Cancelling every Invoke and
        // coroutine also drops pending ResetReset, NotifyDeath, FinishDying and SendAlertPos
        // calls, path waits and look-point searches.
        CancelInvoke();
        StopAllCoroutines();
        // Kills, without completing them, DOTween tweens registered with this GameObject as their
        // target.
        DOTween.Kill(gameObject, false);

        enemyHeadController.enabled = true;
        enemyHeadController.SetIdle();
        enemyHeadController.Reset();
        transform.localScale = Vector3.one;

        // Also mirrored to other clients when this is the master.
        SetPermanentCaution(false);
        hasToInvestigate = false;
        isSoundHeard = false;

        isDead = false;
        playerReachable = true;
        canUseFailureMesh = false;
        interruptBT = 0;
        w_unsheathed = false;
        isAttacking = false;
        isVulnerable = true;
        corpseSeen = false;
        event_alerted = false;
        event_noise = false;
        event_vision = false;
        event_playerKilled = false;
        // Has no effect on bosses.
        SetDeadMulti(false);

        suspectTimer = 0f;
        timerLookArround = 0f;
        timerLookAt = 0f;
        lightEnergy = 100f;
        w_lightShieldTimer = 0f;
        // Resets the shield duration to 4 seconds, overriding any inspector value.
        w_lightShieldTime = 4f;
        turnCooldownTimer = 0f;
        shockCooldownTimer = 0f;

        timesSuspecting = 0;
        timesAlerted = 0;
        currentPatrolWaypoint = -1;
        targetChasePlayer = Vector3.zero;
        targetChaseSakkaku = Vector3.zero;
        lastPointSensed = Vector3.zero;
        lastPlayerDir = Vector3.zero;
        currentLookAt = Vector3.zero;
        lastBlackHolePos = Vector3.zero;
        lastNavTarget = Vector3.zero;

        cautionInputs.Clear();
        cautionceptionCount = 0;
        detectedSakkakus.Clear();
        detectedCorpses.Clear();

        // All four look directions and the valid count go back to empty.
        lookAts[0] = Vector3.zero;
        lookAts[1] = Vector3.zero;
        lookAts[2] = Vector3.zero;
        lookAts[3] = Vector3.zero;
        validLookAts = 0;

        currentSearchPointId = 0;

        // Despite its name, this turns navigator-driven movement back on.
        DisableRootMotion();
        // Clears every interrupt flag in working memory and the countdown.
        DisableInterrupt();
        lastCorpseSeen = null;

        // Bosses keep their attention degree through a reset.
        if (!IsBoss())
        {
            SetAttentionDegree(AttentionDegrees.NORMAL);
        }
        // The tree is enabled before its variables are set, then ResetBT restarts the mind and
        // sets the variables again.
        EnableBT();
        InitAIVariables();

        ResetBT();

        // Emptying these releases the look-point lock that a cancelled coroutine may have left
        // held.
        auxListV3.Clear();
        auxListNTs.Clear();

        enemyController.Init();

        if (blendShapesScript != null)
        {
            blendShapesScript.ClearAllBlendShapes();
        }
        timeActive = 0f;

        // Hides the perception UI until a new event shows it.
        perceptionInterface.SetAlphaToZero();
    }

    public void InitAIVariables()
    {
        // The variables the behaviour tree uses are set by the controller subclass.
        enemyController.InitAIVariables();
    }

    private void OnEnable()
    {
        // Unsubscribe first so that enabling the component again never registers a handler twice
        // on the static events.
        UnsubscribeDelegates();
        aiBlackboard.OnEnemyAlert += AlertReceived;
        aiBlackboard.OnDecoyUsed += DecoyUsed;
        aiBlackboard.OnPlayerMoving += PlayerMovingHeard;
        aiBlackboard.OnPlayerLanding += PlayerLandingHeard;
        aiBlackboard.OnPlayerKilling += PlayerKillingHeard;
        aiBlackboard.OnSakkakuUsed += SakkakuUsed;
        aiBlackboard.OnBlackHoleUsed += BlackHoleActivated;
        aiBlackboard.OnWarnEnemiesInPlayground += EventEnterPermanentCaution;
        aiBlackboard.OnPlayerWasKilled += SetPlayerKilledCelebration;
    }

    private void UnsubscribeDelegates()
    {
        // Removing a handler that is not registered is harmless, so this is called freely from
        // OnEnable, OnDisable and OnDestroy.
        aiBlackboard.OnEnemyAlert -= AlertReceived;
        aiBlackboard.OnDecoyUsed -= DecoyUsed;
        aiBlackboard.OnPlayerMoving -= PlayerMovingHeard;
        aiBlackboard.OnPlayerLanding -= PlayerLandingHeard;
        aiBlackboard.OnPlayerKilling -= PlayerKillingHeard;
        aiBlackboard.OnSakkakuUsed -= SakkakuUsed;
        aiBlackboard.OnBlackHoleUsed -= BlackHoleActivated;
        aiBlackboard.OnWarnEnemiesInPlayground -= EventEnterPermanentCaution;
        aiBlackboard.OnPlayerWasKilled -= SetPlayerKilledCelebration;
    }

    void OnDisable()
    {
        // Handlers stop while the component is disabled.
        UnsubscribeDelegates();
    }

    public void RestoreSelf()
    {
        // Only the master or a single-player game restores; other clients wait for RestoreSelfRPC.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
            return;

        // Remote clients run their own Init and animator reset through the RPC.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            pView.RPC("RestoreSelfRPC", PhotonTargets.Others);
        }

        Init();

        string waypointRoute = AI.WorkingMemory.GetItem<string>("waypointRoute");
        AI.WorkingMemory.SetItem<string>("waypointRoute", waypointRoute);

        ResetAnimator();

        // The enemy is only put back at its spawn when convT is null.
        if (enemyController.convT == null)
        {
            transform.position = initPos + Vector3.up * 0.1f;
            transform.rotation = initRotation;
        }

        // Movement stays off after restoring until something enables it again.
        DisableMovement();
    }

    [PunRPC]
    public void RestoreSelfRPC()
    {
        // Rebind puts the animator back to its default state before Init runs.
        animator.Rebind();
        CancelInvoke();

        Init();
        ResetAnimator();
    }

    public void UpdateClosestPlayerSensed(int id)
    {
        // INVALID_VIEW clears the sensed player.
        if (id == Constants.INVALID_VIEW)
        {
            closestPlayerSensed = null;
            return;
        }

        // Finds the entry by Photon view ID and logs an error when no player matches.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.pView.viewID == id)
            {
                closestPlayerSensed = playerPerception[i];
                return;
            }
        }
        Debug.LogError("id does not correspond to a player in playerPerception");
    }

    private void ResetAnimator()
    {
        // The animator may have been disabled by sleep or by a disabled tree.
        animator.enabled = true;

        animator.SetFloat("Speed", 0f);
        animator.SetFloat("AttackType", 0f);
        animator.SetInteger("KillSelector", 0);
        animator.SetInteger("TypeKill", 0);
        animator.SetInteger("UnsheatheAttack", 0);
        animator.SetInteger("BlindedStart", 0);

        // Archers have extra aim parameters to clear.
        if (IsArcher())
        {
            animator.SetInteger("Aim", 0);
            animator.SetFloat("Investigating", 0f);
        }

        ResetAnimatorTriggersLocal();

        // The "Reset" trigger is cleared one second later by ResetReset, so if the animator has
        // not used it by then it will not fire later.
        animator.SetTrigger("Reset");
        Invoke("ResetReset", 1f);
    }

    void ResetReset()
    {
        // Called through Invoke from ResetAnimator.
        animator.ResetTrigger("Reset");
    }

    [PunRPC]
    public void ResetAnimatorTriggers()
    {
        // The master forwards the call; receivers are not masters, so they do not forward it
        // again.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
            pView.RPC("ResetAnimatorTriggers", PhotonTargets.Others);

        ResetAnimatorTriggersLocal();
    }

    public void ResetAnimatorTriggersLocal()
    {
        // Chooses the trigger set by controller type; an enemy that is none of the three has no
        // triggers reset.
        if (IsWarrior())
        {
            ResetWarTriggers();
        }
        else if (IsArcher())
        {
            ResetArcherTriggers();
        }
        else if (IsBoss())
        {
            ResetBossTriggers();
        }
    }

    public void ResetWarTriggers()
    {
        // Warrior set; unlike the archer set it also clears the attack and sheathing triggers.
        animator.ResetTrigger("Reset");
        animator.ResetTrigger("Interrupt");
        animator.ResetTrigger("Turn");
        animator.ResetTrigger("SuspectTrigger");
        animator.ResetTrigger("EndSuspectTrigger");
        animator.ResetTrigger("LookArround");
        animator.ResetTrigger("FinishLookArround");
        animator.ResetTrigger("SoundTrigger");
        animator.ResetTrigger("AlertTrigger");
        animator.ResetTrigger("AlertSignal");
        animator.ResetTrigger("LostTarget");
        animator.ResetTrigger("IntruderDead");
        animator.ResetTrigger("SilentKill");
        animator.ResetTrigger("ShadowTechniqueReceived");
        animator.ResetTrigger("Attack");
        animator.ResetTrigger("Unsheathe");
        animator.ResetTrigger("Sheathe");
    }

    public void ResetArcherTriggers()
    {
        // Archer set; it ends with "Shoot" instead of the sword triggers.
        animator.ResetTrigger("Reset");
        animator.ResetTrigger("Interrupt");
        animator.ResetTrigger("Turn");
        animator.ResetTrigger("SuspectTrigger");
        animator.ResetTrigger("EndSuspectTrigger");
        animator.ResetTrigger("LookArround");
        animator.ResetTrigger("FinishLookArround");
        animator.ResetTrigger("SoundTrigger");
        animator.ResetTrigger("AlertTrigger");
        animator.ResetTrigger("AlertSignal");
        animator.ResetTrigger("LostTarget");
        animator.ResetTrigger("IntruderDead");
        animator.ResetTrigger("SilentKill");
        animator.ResetTrigger("ShadowTechniqueReceived");
        animator.ResetTrigger("Shoot");
    }

    public void ResetBossTriggers()
    {
        // The boss controller resets its own triggers.
        enemyController.ResetTriggers();
    }

    private void UpdateSensesTrigger()
    {
        aiRig.AI.WorkingMemory.SetItem<bool>("hasToUpdateSenses", true);
    }

    void Update()
    {
        // Menus only pause enemies in single player; in multiplayer the game keeps running.
        if (gm.InsideMenuThatStopsGameplay() && !gm.GetIsMultiplayer())
        {
            return;
        }

        if (Time.timeScale == 0f)
        {
            return;
        }

        // Runs on every client, including non-masters, so distances and directions stay current
        // everywhere.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].player == null)
                continue;
            // The length is taken before normalizing, so toPlayer ends up as a unit direction and
            // distanceToPlayer as the distance.
            playerPerception[i].toPlayer = playerPerception[i].player.transform.position - transform.position;
            playerPerception[i].distanceToPlayer = playerPerception[i].toPlayer.magnitude;
            playerPerception[i].toPlayer.Normalize();

            // Velocity is only tracked while the player is seen: unit direction times the input
            // speed clamped to 0..1 times the movement speed, so a controllerSpeed of 0.5 and a
            // speed of 4 give a length of 2.
            if (playerPerception[i].isBeingSeen)
            {
                playerPerception[i].playerSpeedV = playerPerception[i].pController.direction.normalized;
                playerPerception[i].playerSpeedV *= Mathf.Clamp(playerPerception[i].pController.controllerSpeed, 0f, 1f) * playerPerception[i].pController.speed;
            }
        }

        // The closest-player caches are only refreshed where the AI runs, and not while asleep.
        if (gm.MultiAndMaster() || !gm.GetIsMultiplayer())
        {
            if (!slept)
            {
                UpdateCachedPlayerPerceptionData();
            }
        }

        // True unless a cinematic is running with updateInCinematic set.
        bool sleepCinematic = (!gm.gameCinematic) || (gm.gameCinematic && !updateInCinematic);
        // Sleep during a cinematic that does not update this enemy, or when no player is in this
        // playground and the closest player is over 50 units away. A closest player 60 units away
        // in another playground makes the enemy sleep; a null closest player never does.
        bool sleep = sleepCinematic && ((gm.gameCinematic && !updateInCinematic) || (!IsAnyPlayerInPlayground() && closestPlayer != null && closestPlayer.distanceToPlayer > 50f));

        // Bosses never sleep, non-master clients do not decide it, and the first 3 seconds after
        // Init always run.
        if (!IsBoss() && !gm.MultiAndNonMaster() && timeActive > 3f)
        {
            if (sleep)
            {
                // Returning here also stops timeActive and all timers while asleep.
                Sleep();
                return;
            }
            else
            {
                WakeUp();
            }
        }

        timeActive += Time.deltaTime;
        // Advances the sound cooldown.
        soundDetectionCooldownTimer.Count();

        // Interrupt countdown; see interruptBT.
        if (interruptBT > 0)
        {
            ResetTrigger("Interrupt");
            interruptBT--;
            if (interruptBT == 0)
            {
                DisableInterrupt();
            }
        }

        // Controllers and the head update even when dead or on a non-master client.
        enemyController.UpdateManually();
        enemyHeadController.UpdateManually();

        if (isDead)
        {
            return;
        }

        if (gm.MultiAndNonMaster())
        {
            return;
        }

        // Counts the shock cooldown down to exactly zero.
        if (shockCooldownTimer > 0)
        {
            shockCooldownTimer -= Time.deltaTime;
            if (shockCooldownTimer < 0)
            {
                shockCooldownTimer = 0f;
            }
        }

        // Cleared each frame; GoToPos sets it again when the tree asks for movement this frame.
        enemyController.isMoving = false;

        // Every 150 frames, a non-boss that is more than 50 units above or below its spawn height
        // is restored.
        if (!IsBoss() && Time.frameCount % 150 == 0)
        {
            if (Mathf.Abs(initPos.y - transform.position.y) > 50f)
            {
                Debug.LogError("Restore Cheto!! - " + transform.name);
                RestoreSelf();
            }
        }

        if (BTEnabled)
        {
            // Written before Think so the tree reads this frame's values.
            aiRig.AI.WorkingMemory.SetItem<Vector3>("lastPlayerPos", targetChasePlayer);
            aiRig.AI.WorkingMemory.SetItem<bool>("playerReachable", playerReachable);
            aiRig.AI.WorkingMemory.SetItem<bool>("useChaseSensor", chaseSensorCounter > 0);

            // The navigator follows whatever path the tree's actions started during this Think.
            aiRig.AI.Think();
            Navigator.UpdateManually();

            UpdateLightEnergy();

            // Only copied for inspection.
            customTimerDbg = AI.WorkingMemory.GetItem<float>("customTimer");
            enemyController.customTimerDbg = customTimerDbg;
        }
        else
        {
            // With the tree off, non-boss animators are disabled.
            if (!IsBoss())
            {
                animator.enabled = false;
            }
        }

        // Rotation and speed are applied after the tree has set its requests.
        enemyController.UpdateRotation();
        enemyController.UpdateSpeed();

        // Tells the tree on its next Think whether a turn is still running.
        AI.WorkingMemory.SetItem<bool>("rotating", enemyController.rotating);

        // Debug
        UpdateDebug();
    }

    void LateUpdate()
    {
        // Same menu pause as Update.
        if (gm.InsideMenuThatStopsGameplay() && !gm.GetIsMultiplayer())
        {
            return;
        }

        // Same sleep test as Update, except that here non-master clients also skip while it holds.
        bool sleepCinematic = (!gm.gameCinematic) || (gm.gameCinematic && !updateInCinematic);
        bool sleep = sleepCinematic && ((gm.gameCinematic && !updateInCinematic) || (!IsAnyPlayerInPlayground() && closestPlayer != null && closestPlayer.distanceToPlayer > 50f));
        if (!IsBoss() && timeActive > 3f && sleep)
        {
            return;
        }

        // Runs on every client, like the controller's Update.
        enemyController.LateUpdateManually();

        if (gm.MultiAndNonMaster())
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        // The rig's late update only runs where the AI runs and while alive.
        aiRig.LateUpdate();
    }

    public void Disappear()
    {
        // Non-masters do nothing; the master also hides the model on other clients through
        // EDisapearRPC.
        if (gm.MultiAndNonMaster())
        {
            return;
        }

        if (gm.GetIsMultiplayer())
        {
            pView.RPC("EDisapearRPC", PhotonTargets.Others);
        }

        enemyController.model.gameObject.SetActive(false);
    }

    private void UpdateLightEnergy()
    {
        // Example: ratio 10, energy 95 and a one-second frame gives 105, clamped to 100.
        lightEnergy += rechargeRatio * Time.deltaTime;
        lightEnergy = Mathf.Clamp(lightEnergy, 0f, 100f);
    }

    /*
    ################################
        BEHAVIOUR TREE FUNCTIONS
    ################################
    */

    public void EnableBT()
    {
        // Turns the tree on, lets the controller react, restarts the navigator with no path and
        // enables movement.
        BTEnabled = true;
        enemyController.OnBTEnabled();

        if (navigator)
        {
            Navigator.enabled = true;
            AbortPathfindAndMovement();
        }

        EnableMovement();
    }

    public void DisableBT()
    {
        // Stops the tree and navigator and drops any path, but leaves movementEnabled as it is.
        BTEnabled = false;

        if (navigator)
        {
            Navigator.enabled = false;
            AbortPathfindAndMovement();
        }

        enemyController.OnBTDisabled();
    }

    public void InterruptBT(InterruptionTypes it)
    {
        // Only the AI owner interrupts; remote clients get the animation through trigger RPCs.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        // Keeps the interrupt flags for two Updates; see interruptBT.
        interruptBT = 2;
        // CORPSE_SEEN sets only its corpse flag besides the general one, ALERT adds the alert
        // flag, MAX adds both the alert and "STInterrupt" flags, and CAUTION sets just
        // "interrupt".
        if (it == InterruptionTypes.CORPSE_SEEN)
        {
            AI.WorkingMemory.SetItem<bool>("corpseInterrupt", true);
        }
        if (it == InterruptionTypes.ALERT)
        {
            AI.WorkingMemory.SetItem<bool>("alertInterrupt", true);
        }
        else if (it == InterruptionTypes.MAX)
        {
            AI.WorkingMemory.SetItem<bool>("alertInterrupt", true);
            AI.WorkingMemory.SetItem<bool>("STInterrupt", true);
        }
        AI.WorkingMemory.SetItem<bool>("interrupt", true);
        // An aiming archer gets the flags but not the animator interrupt, so its aim animation is
        // not cut.
        if (!IsArcher() || !(enemyController as ArcherController).isAiming)
        {
            SetTrigger("Interrupt");
        }
        // Interrupted enemies are free to move again.
        EnableMovement();
    }

    private void DisableInterrupt()
    {
        // Resets every interrupt flag and the trigger; on non-masters it does nothing.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }
        interruptBT = 0;
        AI.WorkingMemory.SetItem<bool>("interrupt", false);
        AI.WorkingMemory.SetItem<bool>("corpseInterrupt", false);
        AI.WorkingMemory.SetItem<bool>("alertInterrupt", false);
        AI.WorkingMemory.SetItem<bool>("STInterrupt", false);

        ResetTrigger("Interrupt");
    }

    public void ResetBT()
    {
        // Restarts the RAIN mind, then sets the tree variables again.
        AI.Mind.AIInit();
        InitAIVariables();

        EnableMovement();

        AbortPathfindAndMovement();
    }

    public void EnableMovement()
    {
        // Sets the flag GoToPos checks and turns the navigator back on.
        movementEnabled = true;
        Navigator.enabled = true;
    }

    public void DisableMovement()
    {
        // The path is dropped before the navigator is switched off so no stale path resumes when
        // it is re-enabled.
        movementEnabled = false;
        AbortPathfindAndMovement();

        Navigator.enabled = false;
    }

    public bool isMovementDisabled()
    {
        // Inverse of movementEnabled.
        return (!movementEnabled);
    }

    public void EnableRootMotion()
    {
        // Root motion here means navigator-driven movement is off.
        DisableMovement();
    }

    public void DisableRootMotion()
    {
        // Re-enables movement; an exception is logged instead of breaking the caller, which
        // includes Init.
        try
        {
            EnableMovement();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /*
    ################################
        ROTATION FUNCTIONS
    ################################
    */

    public void RotateToDirRequest(Vector3 v, float threshold = 15f, bool force = false)
    {
        // Only the horizontal part of the direction counts.
        Vector3 dir = v;
        dir.y = 0f;
        float angle = Vector3.Angle(transform.forward, dir);
        if (angle > 180f)
            angle -= 180f;

        // Unless forced, a turn under 90 degrees waits for the cooldown, and no new turn starts
        // while one is requested or running.
        if (!force)
        {
            if (turnCooldownTimer > 0f && angle < 90f)
                return;

            if (enemyController.rotationRequested || enemyController.rotating)
                return;
        }

        // Directions within the threshold need no turn.
        if (angle < threshold)
        {
            return;
        }

        // The animator gets the angle as a 0..1 fraction of 180 degrees: 135 degrees becomes 0.75.
        angle /= 180f;
        animator.SetFloat("TurnAngleNorm", angle);

        // A positive dot with the right vector means the target is on the right, selecting turn
        // animation 1; otherwise 0.
        if (Vector3.Dot(transform.right, dir) > 0f)
        {
            animator.SetInteger("Selector", 1);
        }
        else
        {
            animator.SetInteger("Selector", 0);
        }

        // Prepare Controller to not let root motion work while rotating
        StopMoving();

        // The controller performs the turn and clears this flag; until then unforced requests are
        // ignored.
        enemyController.rotationRequested = true;

        // Forced turns do not start the cooldown.
        if (!force)
            turnCooldownTimer = turnCooldownTime;
    }

    public void RotateToPoint(Vector3 lookPoint, float threshold = 5f, bool force = false)
    {
        // Only the AI owner starts turns.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        Vector3 dir = lookPoint - transform.position;

        RotateToDirRequest(dir, threshold, force);
    }

    public void ResetRotation()
    {
    }

    /*
    ################################
        CAUTION AND ALERT EVENTS
    ################################
    */

    public void NoticeEvent()
    {
        // The master sends the point so remote clients show the same notice; on those clients the
        // interrupt and turn below return at once, so only the UI and music react.
        if (gm.MultiAndMaster())
        {
            pView.RPC("NoticeEventRemote", PhotonTargets.Others, lastPointSensed);
        }

        // Nullify navigation tasks
        InterruptBT(InterruptionTypes.CAUTION);
        RotateToPoint(lastPointSensed, 0f, true);

        perceptionInterface.NoticeEvent();

        MonoSingleton<MusicManager>.instance.EventNotice(this);
    }

    [PunRPC]
    public void NoticeEventRemote(Vector3 lps)
    {
        // Takes the master's point before replaying the notice.
        lastPointSensed = lps;
        NoticeEvent();
    }

    public void SuspectSomethingSeen(GameObject go, CautionSources cautionSource)
    {
        // Looks for an earlier input from the same object. If one exists while the enemy is still
        // suspicious (suspect timer above zero or an investigation pending), the sighting
        // refreshes attention instead of adding a new input.
        for (int i = 0; i < cautionInputs.Count; i++ )
        {
            if (cautionInputs[i].gameObj != null)
            {
                if (cautionInputs[i].gameObj == go)
                {
                    if (AI.WorkingMemory.GetItem<float>("suspectTimer") > 0f || hasToInvestigate)
                    {
                        // Only when that object is the newest input and the tree is not doing a
                        // turn-only check is the point moved to the object's current position;
                        // archers also get a caution interrupt.
                        if (i == cautionInputs.Count - 1 && AI.WorkingMemory.GetItem<bool>("investigateTurn") == false)
                        {
                            lastPointSensed = go.transform.position;
                            AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", lastPointSensed);

                            if (IsArcher())
                                InterruptBT(InterruptionTypes.CAUTION);
                        }
                        else if (cautionSource == CautionSources.PLAYER_SEEN)
                        {
                            enemyHeadController.SetLookTarget(lastPointSensed, true, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT, false, true);
                        }
                        else
                        {
                            enemyHeadController.SetLookTarget(lastPointSensed, false, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT, false, true);
                        }

                        // Returns without counting, so a remembered object never pushes the enemy
                        // toward ALERT while suspicion lasts.
                        return;
                    }
                }
            }
        }

        // A decoy object raises suspicion only once until Init clears the set.
        if (cautionSource == CautionSources.SAKKAKU_SEEN)
        {
            if (detectedSakkakus.Contains(go))
            {
                return;
            }
            detectedSakkakus.Add(go);
        }

        Vector3 pos = go.transform.position;
        if (cautionSource == CautionSources.CORPSE_SEEN)
        {
            GARRINO.GetFloorFromPoint(pos, out pos, 3f);
        }

        // The new input takes the object's current position.
        Suspect(new CautionInput(go, cautionSource));
    }

    public void SuspectSoundOrContact(Vector3 pos, CautionSources cautionSource)
    {
        // During the cooldown the head looks at the previous point, not the new one, for 2 to 3
        // seconds, and nothing is counted.
        if (!soundDetectionCooldownTimer.Stopped())
        {
            enemyHeadController.SetLookTarget(lastPointSensed, true, UnityEngine.Random.Range(2f, 3f), true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT, false, true);
            return;
        }

        // Accepting the input starts a new cooldown.
        soundDetectionCooldownTimer.SetTarget(soundDetectionCooldown);

        Suspect(new CautionInput(pos, cautionSource));
    }

    private void Suspect(CautionInput ci)
    {
        // Decides whether the new input repeats the previous kind.
        bool repetition = false;

        // Check if they repeat
        if (cautionInputs.Count > 0)
        {
            CautionSources lastCS = cautionInputs[cautionInputs.Count - 1].cautionSource;
            // Any visual source after any visual source counts as repetition: a corpse after a
            // player sighting repeats, a sighting after a sound does not, and a sound or contact
            // repeats only the same kind. The first input never repeats.
            if (ci.cautionSource < CautionSources.SOMETHING_HEARD)
            {
                if (lastCS < CautionSources.SOMETHING_HEARD)
                {
                    repetition = true;
                }
                else
                {
                    repetition = false;
                }
            }
            else
            {
                repetition = ci.cautionSource == lastCS;
            }
        }

        bool countIt = false;

        // CONTROL DECOYS BEING ADDED OVER THEMSELVES OR CORPSES
        if (ci.cautionSource == CautionSources.SAKKAKU_SEEN || ci.cautionSource == CautionSources.SOMETHING_HEARD)
        {
            for (int i = 0; i < cautionInputs.Count; i++)
            {
                if (cautionInputs[i].position == ci.position)
                {
                    if (cautionInputs[i].cautionSource == CautionSources.SOMETHING_HEARD)
                    {
                        cautionInputs.RemoveAt(i);
                    }
                    else
                    {
                        return;
                    }
                    countIt = true;
                    // Only the first entry at that position is handled.
                    break;
                }
            }
        }

        if (!countIt)
        {
            // Replacing a sound does not count toward the alert threshold.
            cautionceptionCount++;
        }

        // Reaching the threshold clears the count and raises an alert instead of storing the
        // input. Because the alert is raised as alertedByOther, AlertEvent then replaces
        // lastPointSensed with the blackboard's alert position.
        if (cautionceptionCount >= maxCautionInputs)
        {
            cautionceptionCount = 0;
            lastPointSensed = ci.position;
            // A corpse as the deciding input also applies the corpse penalty.
            if (ci.cautionSource == CautionSources.CORPSE_SEEN)
            {
                CorpseFound();
            }

            AlertEvent(false, true);
        }
        else
        {
            // Below the threshold the input is stored, its investigation flags are set from the
            // newest entry, and then the suspect event fires, in that order, because
            // SuspectEvent's state change reads isSoundHeard and hasToInvestigate.
            cautionInputs.Add(ci);

            ManageLastCautionInput(repetition);

            SuspectEvent(ci.cautionSource);
        }
    }

    public void ManageLastCautionInput(bool repetition)
    {
        // Nothing to act on with an empty history.
        if (cautionInputs.Count == 0)
        {
            return;
        }

        CautionInput lastCI = cautionInputs[cautionInputs.Count - 1];

        // The newest input becomes the point the tree investigates; the corpse flag is cleared
        // first and set again below only for corpses.
        lastPointSensed = lastCI.position;
        AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", lastPointSensed);
        AI.WorkingMemory.SetItem<bool>("investigateCorpse", false);

        float lookingTime = 0f;
        bool sprintToFaceVision = true;

        // A contact only asks for a turn-only check while already in caution, and the head looks
        // for 2 to 3 seconds.
        if (lastCI.cautionSource == CautionSources.CONTACT)
        {
            if (attentionDegree == AttentionDegrees.CAUTION)
            {
                AI.WorkingMemory.SetItem<bool>("investigateTurn", true);
            }
            lookingTime = UnityEngine.Random.Range(2f, 3f);
        }
        else if (lastCI.cautionSource == CautionSources.SOMETHING_HEARD)
        {
            if (repetition)
            {
                hasToInvestigate = true;
                AI.WorkingMemory.SetItem<bool>("investigate", true);
            }
            if (cautionInputs.Count > 1)
            {
                AI.WorkingMemory.SetItem<bool>("investigateTurn", true);
            }
            else
            {
                hasToInvestigate = true;
                AI.WorkingMemory.SetItem<bool>("investigate", true);
            }
            isSoundHeard = true;
            lookingTime = UnityEngine.Random.Range(3f, 4f);
        }
        else if (lastCI.cautionSource == CautionSources.SAKKAKU_SEEN || lastCI.cautionSource == CautionSources.CORPSE_SEEN || lastCI.cautionSource == CautionSources.PLAYER_SEEN)
        {
            lookingTime = UnityEngine.Random.Range(3f, 5f);

            // For a repeated sighting, compare with the previous input: walk to the new point if
            // the previous one, unless it was a corpse, is no longer in view or if the new point
            // is closer; otherwise only turn.
            if (repetition && cautionInputs.Count > 1)
            {
                CautionInput prevCI = cautionInputs[cautionInputs.Count - 2];

                // The previous point is tested a quarter unit above its stored position, with the
                // under-cone check on.
                if(prevCI.cautionSource != CautionSources.CORPSE_SEEN && CheckPosInSight(prevCI.position + Vector3.up * 0.25f, true) == PosInCone.NONE)
                {
                    hasToInvestigate = true;
                    AI.WorkingMemory.SetItem<bool>("investigate", true);
                }
                else if (Vector3.Distance(transform.position, lastCI.position) < Vector3.Distance(transform.position, prevCI.position))
                {
                    hasToInvestigate = true;
                    AI.WorkingMemory.SetItem<bool>("investigate", true);
                }
                else
                {
                    AI.WorkingMemory.SetItem<bool>("investigateTurn", true);
                }
            }
            else
            {
                hasToInvestigate = true;
                AI.WorkingMemory.SetItem<bool>("investigate", true);
            }

            // Corpses and decoys turn the head at normal speed instead of sprinting; corpses also
            // set the corpse investigation flag.
            if (lastCI.cautionSource == CautionSources.CORPSE_SEEN)
            {
                AI.WorkingMemory.SetItem<bool>("investigateCorpse", true);
                sprintToFaceVision = false;
            }
            else if (lastCI.cautionSource == CautionSources.SAKKAKU_SEEN)
            {
                sprintToFaceVision = false;
            }
        }

        // Head look with SUSPECT priority, for the time chosen above.
        enemyHeadController.SetLookTarget(lastPointSensed, sprintToFaceVision, lookingTime, true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT, false, true);
    }

    public bool DeleteLastCautionInput()
    {
        // Returns false when there was nothing to remove or the history is now empty; emptying it
        // also clears the alert count, while removing one of several entries leaves the count as
        // it was.
        if (cautionInputs.Count == 0)
        {
            return false;
        }

        cautionInputs.RemoveAt(cautionInputs.Count - 1);

        if (cautionInputs.Count == 0)
        {
            cautionceptionCount = 0;
            return false;
        }

        return true;
    }

    private void SuspectEvent(CautionSources cautionSource)
    {
        // The master replays this on other clients with its point; those clients also add to the
        // suspicion statistics and show the subtitle.
        if (gm.MultiAndMaster())
        {
            pView.RPC("SuspectEventRemote", PhotonTargets.Others, lastPointSensed, cautionSource);
        }

        MonoSingleton<LevelState>.instance.currentLevelStats.suspicionsRaised++;
        enemyController.StopConversation();

        // Subtitle by source; a contact has no comment.
        if (cautionSource == CautionSources.PLAYER_SEEN || cautionSource == CautionSources.SAKKAKU_SEEN)
        {
            EnemyCommentSubtitle(Constants.SuspectTriggerTypes.SUSPECT_VISION_PLAYER);
        }
        else if (cautionSource == CautionSources.CORPSE_SEEN)
        {
            EnemyCommentSubtitle(Constants.SuspectTriggerTypes.SUSPECT_VISION_CORPSE);
        }
        else if (cautionSource == CautionSources.SOMETHING_HEARD)
        {
            EnemyCommentSubtitle(Constants.SuspectTriggerTypes.SUSPECT_SOUND);
        }

        // Already in caution: archers get a 0.1 second suspect timer, other enemies restart the
        // full suspectTime for every source except contact.
        if (attentionDegree == AttentionDegrees.CAUTION)
        {
            if (IsArcher())
            {
                suspectTimer = 0.1f;
                AI.WorkingMemory.SetItem<float>("suspectTimer", suspectTimer);
            }
            else if (cautionSource == CautionSources.CORPSE_SEEN || cautionSource == CautionSources.PLAYER_SEEN || cautionSource == CautionSources.SAKKAKU_SEEN || cautionSource == CautionSources.SOMETHING_HEARD)
            {
                suspectTimer = suspectTime;
                AI.WorkingMemory.SetItem<float>("suspectTimer", suspectTimer);
            }
        }
        else if (attentionDegree == AttentionDegrees.NORMAL)
        {
            SetAttentionDegree(AttentionDegrees.CAUTION);
            suspectTimer = suspectTime;
            AI.WorkingMemory.SetItem<float>("suspectTimer", suspectTimer);
        }

        InterruptBT(InterruptionTypes.CAUTION);

        // Cleared only after SetAttentionDegree has read it, so a sound still enables the failure
        // mesh for this transition.
        isSoundHeard = false;
        animator.ResetTrigger("SoundTrigger");
        animator.ResetTrigger("Sheathe");

        perceptionInterface.SuspectEvent();

        MonoSingleton<MusicManager>.instance.EventSuspect(this);
    }

    [PunRPC]
    public void SuspectEventRemote(Vector3 lps, CautionSources cautionSource)
    {
        // Takes the master's point before replaying the event.
        lastPointSensed = lps;
        SuspectEvent(cautionSource);
    }

    public void AlertEvent(bool corpseAlert = false, bool alertedByOther = false)
    {
        // Runs once per alert; while already in ALERT repeated calls do nothing, including the
        // RPC.
        if (attentionDegree == AttentionDegrees.ALERT)
        {
            return;
        }

        if (gm.MultiAndMaster())
        {
            pView.RPC("AlertEventRemote", PhotonTargets.Others, corpseAlert, alertedByOther);
        }

        enemyController.StopConversation();
        // For an enemy that raises the alert itself: shock, chase the closest seen player's
        // current position, start reflex mode when coming straight from NORMAL, and have archers
        // draw.
        if (!corpseAlert && !alertedByOther)
        {
            Shock();
            if (closestPlayerSeen != null && closestPlayerSeen.player)
            {
                targetChasePlayer = closestPlayerSeen.player.transform.position;
            }

            if (attentionDegree == AttentionDegrees.NORMAL)
            {
                ActivateReflexMode();
            }

            if (IsArcher())
            {
                animator.SetInteger("UnsheatheAttack", 1);
            }
        }
        else if (alertedByOther)
        {
            animator.SetTrigger("AlertTrigger");
            lastPointSensed = MonoSingleton<aiBlackboard>.instance.alertPos;            
        }
        
        SetAttentionDegree(AttentionDegrees.ALERT);
        // Only passed-on alerts interrupt the tree here.
        if (alertedByOther)
        {
            InterruptBT(InterruptionTypes.ALERT);
        }

        perceptionInterface.AlertEvent();

        MonoSingleton<MusicManager>.instance.EventAlert(this);
    }

    [PunRPC]
    public void AlertEventRemote(bool corpse, bool alertedByOther)
    {
        AlertEvent(corpse, alertedByOther);
    }

    public void SetAttentionDegree(AttentionDegrees ad)
    {
        // Setting the current value does nothing, so the counters below count real transitions.
        if (attentionDegree == ad)
        {
            return;
        }

        switch (ad)
        {
            case AttentionDegrees.NORMAL:
                canUseFailureMesh = false;
                break;
            case AttentionDegrees.CAUTION:
                // In caution the failure mesh is allowed only when there is something to walk to
                // or a sound was heard.
                if (hasToInvestigate || isSoundHeard)
                {
                    canUseFailureMesh = true;
                }
                else
                {
                    canUseFailureMesh = false;
                }

                timesSuspecting++;
                // Counts reset only in Init: the third move into CAUTION after an Init triggers
                // the achievement.
                if (timesSuspecting >= 3)
                {
                    gm.TriggerAchievement(GameManager.ACHIEVEMENTS.TROLL);
                }
                break;
            case AttentionDegrees.ALERT:
                canUseFailureMesh = true;
                timesAlerted++;
                break;
        }

        attentionDegree = ad;
    }

    /*
    ################################
        VISION SYSTEM METHODS
    ################################
    */

    public PosInCone CheckPosInSight(Vector3 target, bool checkUnderCone, float coneDistFactor, GameObject player, ref float percent)
    {
        // The percent grows as the target gets closer within its zone. With range 20 and factor 1,
        // a SUSPECT target 10 units from this transform gives 1 - 11/15, about 0.27; ALERT always
        // gives 1 and NONE 0.
        percent = 0f;
        PosInCone seenType = CheckPosInSight(target, checkUnderCone, coneDistFactor, player);
        // Measured from this transform's position, not the head sensor, with one unit added.
        float distCheck = Vector3.Distance(target, transform.position) + 1.0f;
        if (seenType == PosInCone.NONE)
        {
            percent = 0f;
        }
        else if (seenType == PosInCone.ALERT)
        {
            percent = 1f;
        }
        else if (seenType == PosInCone.SUSPECT)
        {
            percent = 1f - ((distCheck) / (mainConeDistance * coneDistFactor * suspectZoneFactor + 1.0f));
        }
        else if (seenType == PosInCone.NOTICE)
        {
            percent = 1f - ((distCheck) / (mainConeDistance * coneDistFactor * noticeZoneFactor + 1.0f));
        }

        return seenType;
    }

    public PosInCone CheckPosInSight(Vector3 target, bool checkUnderCone, float coneDistFactor = 1f, GameObject player = null)
    {
        // Classifies a point as NONE, NOTICE, SUSPECT or ALERT from range, both half-angles, walls
        // and distance bands.
        PosInCone result = PosInCone.NONE;
        bool canBeSeen = false;

        // The head bone's up axis is used as the look direction, and the sensor point sits one
        // unit behind the head along it.
        Vector3 headForward = enemyController.boneHead.up;
        Vector3 sensorPoint = enemyController.boneHead.position - headForward;
        Vector3 sensorToTarget = target - sensorPoint;

        float distSensorToTarget = sensorToTarget.magnitude;
        float lenghtHalfCone = mainConeDistance * coneDistFactor;

        // Range test first; the angle and wall tests only run for points inside it.
        canBeSeen = distSensorToTarget < lenghtHalfCone;

        if (canBeSeen)
        {
            float dotHori = 0f;
            float dotVerti = 0f;

            Vector3 v1, v2;

            // Horizontal test: dot product of the flattened direction to the target and the
            // flattened head direction.
            v1 = sensorToTarget;
            v1.y = 0f;
            v1.Normalize();
            v2 = headForward;
            v2.y = 0f;
            v2.Normalize();
            dotHori = Vector3.Dot(v2, v1);

            // Vertical test: the target is projected onto the plane through the sensor with the
            // head bone's forward axis as normal, and that direction is compared with the look
            // direction.
            GARRINO.ProjectPointToPlane(target, new Plane(enemyController.boneHead.forward, sensorPoint), ref v1);
            v1 -= sensorPoint;
            v1.Normalize();

            dotVerti = Vector3.Dot(headForward, v1);

            // In case of target under cone look for it
            if (checkUnderCone)
            {

                // Under-cone check for points within 4 units of the feet: horizontally inside a
                // narrower cone (cosine threshold times 1.1), vertically inside a wider one (times
                // 0.5), between 1 unit below the feet and sensor height, with a clear 0.1 radius
                // sphere cast. Such a point is ALERT at once, before the normal angle test.
                if (GARRINO.CloserThanDistance(transform.position, target, 4f))
                {
                    if (dotHori > mainHalfH * 1.1f && dotVerti > mainHalfV * 0.5f)
                    {
                        if (target.y > transform.position.y - 1.0f && target.y < sensorPoint.y)
                        {
                            if (!GARRINO.SphereCastBetweenPoints(sensorPoint, target, 0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
                            {
                                result = PosInCone.ALERT;
                                return result;
                            }
                        }
                    }
                }
            }

            // Outside either half-angle means not seen.
            if (dotHori <= mainHalfH || dotVerti <= mainHalfV)
            {
                canBeSeen = false;
            }

            if (canBeSeen)
            {
                sensorToTarget = target - sensorPoint;
                sensorToTarget.Normalize();

                // Check walls
                RaycastHit rh;
                // A 0.1 radius sphere cast over the full distance checks for blocking geometry and
                // records the hit for the debug drawing.
                float visionWidth = 0.1f;
                if (Physics.SphereCast(sensorPoint, visionWidth, sensorToTarget, out rh, distSensorToTarget, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
                {
                    canBeSeen = false;
                    visionCol = rh.point;
                    visionColObj = rh.collider.gameObject;
                }
                else
                {
                    visionCol = Vector3.zero;
                    visionColObj = null;
                }
            }
        }
        else
        {
            canBeSeen = false;
        }

        if (canBeSeen)
        {
            // Bands by distance from the sensor plus one unit; see the zone factors for a worked
            // example.
            if (distSensorToTarget < lenghtHalfCone * alertZoneFactor + 1.0f)
            {
                result = PosInCone.ALERT;
            }
            else if (distSensorToTarget < lenghtHalfCone * suspectZoneFactor + 1.0f)
            {
                result = PosInCone.SUSPECT;
            }
            else
            {
                result = PosInCone.NOTICE;
            }
        }
        else
        {
            result = PosInCone.NONE;
        }

        return result;
    }

    private bool checkFloorInShadows()
    {
        o1 = transform.right * 0.5f;

        p1 = transform.position + transform.forward * 3f - o1;
        RaycastHit humbleRaycastHit;
        Physics.Raycast(transform.position + Vector3.up * 0.1f, -Vector3.up, out humbleRaycastHit, 1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION));
        if (GARRINO.GetFloorFromPoint(p1, out p1) && ShadowSystemsController.IsHidden(ShadowSystemsController.CheckHiddenStatus(p1, humbleRaycastHit.normal, 0, false, PlayerController.TeleportType.Ground)))
        {
            return true;
        }

        p2 = transform.position + transform.forward * 3f + o1;
        if (GARRINO.GetFloorFromPoint(p2, out p2) && ShadowSystemsController.IsHidden(ShadowSystemsController.CheckHiddenStatus(p2, humbleRaycastHit.normal, 0, false, PlayerController.TeleportType.Ground)))
        {
            return true;
        }

        p3 = transform.position + transform.forward * 4f - o1;
        if (GARRINO.GetFloorFromPoint(p3, out p3) && ShadowSystemsController.IsHidden(ShadowSystemsController.CheckHiddenStatus(p3, humbleRaycastHit.normal, 0, false, PlayerController.TeleportType.Ground)))
        {
            return true;
        }

        p4 = transform.position + transform.forward * 4f + o1;
        if (GARRINO.GetFloorFromPoint(p4, out p4) && ShadowSystemsController.IsHidden(ShadowSystemsController.CheckHiddenStatus(p4, humbleRaycastHit.normal, 0, false, PlayerController.TeleportType.Ground)))
        {
            return true;
        }

        return false;
    }

    public static float CalculateVisionFactorAtPosition(Vector3 pos, float modifierFactor = 1f)
    {
        // Static, so it can rate any position: shadow halves the factor, light multiplies it by
        // 1.5, and the modifier is applied last. Shadow with modifier 2 gives 1.0.
        float visionFactor = 1f;

        ShadowSystemsController.HiddenStatus hs = ShadowSystemsController.CheckHiddenStatus(pos);
        if (hs == ShadowSystemsController.HiddenStatus.SHADOWS_MAGIC || hs == ShadowSystemsController.HiddenStatus.SHADOWS_NATURAL)
        {
            visionFactor *= 0.5f;
        }
        else if (hs == ShadowSystemsController.HiddenStatus.LIGHT)
        {
            visionFactor *= 1.5f;
        }

        visionFactor *= modifierFactor;

        return visionFactor;
    }

    public float CalculateVisionFactorOfPlayer(PlayerPerceptionData p)
    {
        // Multipliers stack: shadow 0.5, invisible 0.15, light 1.5, then crouching 0.75 and being
        // sensed 1.1. An invisible, crouching, sensed player gets 0.15*0.75*1.1, about 0.124.
        float visionFactor = 1f;

        if (p.sController.hiddenStatus == ShadowSystemsController.HiddenStatus.SHADOWS_MAGIC || p.sController.hiddenStatus == ShadowSystemsController.HiddenStatus.SHADOWS_NATURAL)
        {
            visionFactor *= 0.5f;
        }
        else if (p.sController.hiddenStatus == ShadowSystemsController.HiddenStatus.INVISIBLE)
        {
            visionFactor *= 0.15f;
        }
        else if (p.sController.hiddenStatus == ShadowSystemsController.HiddenStatus.LIGHT)
        {
            visionFactor *= 1.5f;
        }


        if (p.pController.IsCrouching())
        {
            visionFactor *= 0.75f;
        }

        if (p.isBeingSensed)
        {
            visionFactor *= 1.1f;
        }

        return visionFactor;
    }

    /*
    ################################ CONNECTIONS WITH PLAYERCONTROLLER
    ################################
    */

    public bool CanBeKilled()
    {
        // The controller subclass decides whether a kill is possible.
        return enemyController.CanBeKilled();
    }

    /// <summary>
    /// Also an RPC, so other clients stop the boss's tree and raise the static event too.
    /// </summary>
    [PunRPC]
    public void HitBoss()
    {
        DisableBT();
        if (OnBossHit != null)
        {
            OnBossHit();
        }
    }
    public void Die(int killSelector, Constants.KillTypes typeKill, float delay = 0.5f)
    {
        // Bosses are only hit, never killed; their hit is replayed on other clients. Other enemies
        // die through SimpleDie.
        if (IsBoss())
        {
            HitBoss();
            if (gm.GetIsMultiplayer())
            {
                pView.RPC("HitBoss", PhotonTargets.Others);
            }
        }
        else
        {
            SimpleDie(typeKill);
        }

        // A selector of -1 skips the kill animation and its network copy.
        if (killSelector == -1)
            return;

        if (gm.GetIsMultiplayer())
        {
            // Other clients play the same kill animation and drop the light shield flag.
            pView.RPC("AnimateKillRemote", PhotonTargets.Others, killSelector, typeKill);
            SetDeadMulti(true);
            AI.WorkingMemory.SetItem<bool>("hasToLightShield", false);
        }

        // Parameters are set before the trigger fires, so the kill state reads the right values.
        animator.SetInteger("KillSelector", killSelector);
        animator.SetInteger("TypeKill", (int)typeKill);
        animator.SetTrigger("SilentKill");

        // Non-bosses get position and rotation tweens toward the values they have now, over delay
        // seconds.
        if (!IsBoss()){

            Vector3 tpos = transform.position;
            Quaternion qrot = transform.rotation;
            transform.DOMove(tpos, delay);
            transform.DORotate(qrot.eulerAngles, delay);
        }
    }

    [PunRPC]
    public void AnimateKillRemote(int killSelector, int typeKill)
    {
        // Mirror of the master's kill animation, with the same dead flag and shield change.
        SetDeadMulti(true);
        AI.WorkingMemory.SetItem<bool>("hasToLightShield", false);
        animator.SetInteger("TypeKill", typeKill);
        animator.SetInteger("KillSelector", killSelector);
        animator.SetTrigger("SilentKill");
    }

    public void SetDeadMulti(bool deadM)
    {
        // Bosses are never marked dead for trigger filtering.
        if (!IsBoss())
        {
            deadMulti = deadM;
        }
    }

    public void SimpleDie(Constants.KillTypes typeKill, bool useRagdoll = false, bool newKill = true)
    {
        // The death is replayed on other clients with the same arguments, so their DoSimpleDie
        // also applies kill counts and score when newKill is true.
        if (gm.GetIsMultiplayer())
        {
            pView.RPC("DoSimpleDie", PhotonTargets.Others, typeKill, useRagdoll, newKill);
        }
        DoSimpleDie((int)typeKill, useRagdoll, newKill);
    }

    [PunRPC]
    public void DoSimpleDie(int typeKill, bool useRagdoll, bool newKill = true)
    {
        // Records the kill type, stops the enemy's sounds and sends an analytics event with level,
        // position and type.
        killedByType = (Constants.KillTypes)typeKill;
        GetComponent<AudioEnemyManager>().StopSoundsWhenDying();

        UnityEngine.Analytics.Analytics.CustomEvent("EnemyDeath", new Dictionary<string, object>
        {
            { "levelName", MonoSingleton<LevelState>.instance.currentSceneData.sceneName },
            { "position", transform.position },
            { "killType", typeKill }
        });

        // Only new kills count: the global counter triggers an achievement at 100 and again for
        // each later kill.
        if (newKill)
        {
            MonoSingleton<GameData>.instance.save.gameStats.globalStats.total_kills++;
            if (MonoSingleton<GameData>.instance.save.gameStats.globalStats.total_kills >= 100)
            {
                MonoSingleton<GameManager>.instance.TriggerAchievement(GameManager.ACHIEVEMENTS.FEAR_ARAGAMI);
            }
            // POINTS!
            if (killedByType == Constants.KillTypes.Shadow || killedByType == Constants.KillTypes.Shinen)
            {
                enemyController.vanished = true;
                if (killedByType == Constants.KillTypes.Shadow)
                {
                    enemyController.Vanish(0.25f, 3.5f);
                    gm.GetEventMessageUI().TriggerScoreMessage("+" + (125), "Shadow Kill", 3f, 3f, 0.25f);
                    MonoSingleton<LevelState>.instance.AddScore(125);
                }
                else
                {
                    gm.GetEventMessageUI().TriggerScoreMessage("+" + (100), "Shinen Kill", 3f, 3f, 0.25f);
                    MonoSingleton<LevelState>.instance.AddScore(100);
                }
            }
            else if (killedByType == Constants.KillTypes.Kunai)
            {
                gm.GetEventMessageUI().TriggerScoreMessage("+" + (100), "Kunai Kill", 3f, 3f, 0.25f);
                MonoSingleton<LevelState>.instance.AddScore(100);
            }
            else if (killedByType == Constants.KillTypes.Aerial || killedByType == Constants.KillTypes.Ceiling || killedByType == Constants.KillTypes.Wall)
            {
                gm.GetEventMessageUI().TriggerScoreMessage("+" + (100), "Aerial Kill", 3f, 3f, 0.25f);
                MonoSingleton<LevelState>.instance.AddScore(100);
            }
            else if (killedByType == Constants.KillTypes.Explosion)
            {
                gm.GetEventMessageUI().TriggerScoreMessage("+" + (100), "Explosion Kill", 3f, 3f, 0.25f);
                MonoSingleton<LevelState>.instance.AddScore(100);
                gm.TriggerAchievement(GameManager.ACHIEVEMENTS.OWN_MEDICINE);
            }
            else
            {
                gm.GetEventMessageUI().TriggerScoreMessage("+" + (100), "Stealth Kill", 3f, 3f, 0.25f);
                MonoSingleton<LevelState>.instance.AddScore(100);
            }
        }

        // A ragdoll death reports to LevelState at once; bosses never get a ragdoll.
        if (useRagdoll)
        {
            if (!IsBoss())
            {
                enemyController.EnableRagdoll();
            }
            NotifyDeath();
        }

        enemyController.OnDie();

        // Marks dead only after the controller's OnDie, then stops movement and the tree.
        isDead = true;
        Disable();
    }

    public void DieStart()
    {
        // For enemies that start a level already dead: the first kill animation is shown at its
        // last frame, with no score or events.
        isDeadOnContinuelevel = true;

        animator.enabled = true;
        animator.Play("Kill01", 0, 1f);
        enemyController.OnDie();

        isDead = true;
        Disable();
    }

    public void DieSync()
    {
        // Reports the death after 1.5 seconds and finishes after 3; Init's CancelInvoke drops both
        // if the enemy is restored before then.
        Invoke("NotifyDeath", 1.5f);
        Invoke("FinishDying", 3f);
    }

    public void NotifyDeath()
    {
        // Tells LevelState about this death.
        MonoSingleton<LevelState>.instance.NotifyDeath(this);
    }

    public void FinishDying()
    {
        // Final death state: unkillable, dead expression, weapon effects off and the death
        // stinger.
        isDead = true;
        enemyController.SetCanBeKilled(false);

        if (blendShapesScript != null)
        {
            blendShapesScript.SetEmotion(BlendShapesScript.EMOTION.Dead);
        }

        enemyController.DisableWeaponEffects();
        GetComponent<AudioEnemyManager>().AudioDeathStinger();
    }

    private void Disable()
    {
        // Turns off collision movement, zeroes speed, drops the path and stops the tree.
        characterController.enabled = false;
        enemyController.desiredSpeed = 0f;
        AbortPathfindAndMovement();

        DisableBT();
    }

    [PunRPC]
    public void WarDisableRemote()
    {
        // Remote form of Disable that also marks the enemy dead.
        enemyController.desiredSpeed = 0f;
        isDead = true;
        Disable();
    }

    [PunRPC]
    public void Sleep()
    {
        // Only acts on the first call while awake.
        if (slept)
        {
            return;
        }

        // The master tells others to sleep and stops synchronizing this enemy, only if
        // synchronizing was on.
        if (gm.MultiAndMaster() && GetNetCharacter().GetSynchronize())
        {
            pView.RPC("Sleep", PhotonTargets.Others);
            GetNetCharacter().SetSynchronize(false);
        }

        // Sleeping hides the model and turns off animation and collision movement.
        animator.enabled = false;
        characterController.enabled = false;
        enemyController.model.gameObject.SetActive(false);

        slept = true;
        WakedUp = false;
    }

    [PunRPC]
    public void WakeUp()
    {
        // Update calls this every active frame, so the early return keeps repeated calls cheap.
        if (WakedUp)
        {
            return;
        }
        // Dead enemies only get their model back; their animator and collision stay off. The
        // master resumes synchronization if it was stopped.
        if (!isDead)
        {
            if (gm.MultiAndMaster() && !GetNetCharacter().GetSynchronize())
            {
                pView.RPC("WakeUp", PhotonTargets.Others);
                GetNetCharacter().SetSynchronize(true);
            }
            animator.enabled = true;
            characterController.enabled = true;
        }
        enemyController.model.gameObject.SetActive(true);

        WakedUp = true;
        slept = false;
    }

    /*
    ################################
        UTILITY FUNCTIONS and ACCESSORS
    ################################
    */

    public float GetMainConeDistance()
    {
        // Sensor range copied in Start.
        return mainConeDistance;
    }

    public void UpdateCachedPlayerPerceptionData()
    {
        // Runs first because the Get methods below read pController on every entry.
        NullPlayerPerceptionSafeCheck();
        closestPlayer = GetClosestPlayerData();
        closestPlayerAlive = GetClosestPlayerAliveData();
        closestPlayerSeen = GetClosestPlayerSeen();
        closestPlayerSensed = GetClosestPlayerSensed();

        if(closestPlayer != null && closestPlayer.player == null)
        {
            closestPlayer = null;
        }
        if (closestPlayerAlive != null && closestPlayerAlive.player == null)
        {
            closestPlayer = null;
        }
        if (closestPlayerSeen != null && closestPlayerSeen.player == null)
        {
            closestPlayer = null;
        }
        if (closestPlayerSensed != null && closestPlayerSensed.player == null)
        {
            closestPlayer = null;
        }

        //if our closestPlayersAlive is off we will assume it has died, so we update our last.
        lastPlayerSeen = closestPlayerSeen;
        if (closestPlayerAlive == null)
        {
            lastPlayerSeen = null;
        }


        lastPlayerSensed = closestPlayerSensed;
        if(closestPlayerSensed == null)
        {
            lastPlayerSensed = null;
        }

        // Refreshed with the other caches.
        localPlayerPerception = GetLocalPlayerData();
    }

    public void NullPlayerPerceptionSafeCheck()
    {
        // Removes at most one entry per call, the last one found without a controller.
        PlayerPerceptionData nullPlayer = null;
        for(int i = 0; i < playerPerception.Count; i++)
        {
            if(playerPerception[i].pController == null)
            {
                nullPlayer = playerPerception[i];
            }
        }

        if (nullPlayer != null)
        {
            playerPerception.Remove(nullPlayer);
        }
    }

    public void ClearPlayerPerceptionData(bool clearLatest = false)
    {
        // Clears the seen, sensed and chased flags on every entry; the remembered last players are
        // only cleared on request.
        ClearPlayerPerceptionChased();
        ClearPlayerPerceptionSeen();
        ClearPlayerPerceptionSensed();

        if (clearLatest)
        {
            lastPlayerSeen = null;
            lastPlayerSensed = null;
        }
    }

    public PlayerPerceptionData GetLocalPlayerData()
    {
        // Builds the list on first use if it does not exist yet.
        if (playerPerception == null)
        {
            PopulatePlayers();
        }

        GameObject local = gm.GetPlayer();
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].player == local)
            {
                return playerPerception[i];
            }
        }

        return null;
    }

    public PlayerPerceptionData GetClosestPlayerData()
    {
        // Includes dead players. Ties go to the later entry because of <=, so when every entry
        // still has the starting float.MaxValue distance the last one is returned. Null only for
        // an empty list.
        if (playerPerception == null)
        {
            PopulatePlayers();
        }

        float cDist = float.MaxValue;
        if (playerPerception.Count == 0)
        {
            return null;
        }

        PlayerPerceptionData ds = playerPerception[0];
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].distanceToPlayer <= cDist)
            {
                cDist = playerPerception[i].distanceToPlayer;
                ds = playerPerception[i];
            }
        }

        return ds;
    }

    public PlayerPerceptionData GetClosestPlayerAliveData()
    {
        // Same search but skipping dead players; null when all are dead.
        float cDist = float.MaxValue;
        PlayerPerceptionData ds = null;

        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (playerPerception[i].distanceToPlayer <= cDist)
            {
                cDist = playerPerception[i].distanceToPlayer;
                ds = playerPerception[i];
            }
        }

        return ds;
    }

    public bool IsPlayerCloseRange(PlayerPerceptionData p)
    {
        // True at or inside w_closeRangeDist.
        if (p.distanceToPlayer <= w_closeRangeDist)
        {
            return true;
        }
        
        return false;
    }

    public PlayerPerceptionData IsAnyPlayerCloseRange()
    {
        // Uses the cached closest living player, so the answer is as fresh as the last cache
        // refresh.
        if (closestPlayerAlive == null)
        {
            return null;
        }

        if (closestPlayerAlive.distanceToPlayer <= w_closeRangeDist)
        {
            return closestPlayerAlive;
        }
        return null;
    }

    public PlayerPerceptionData IsAnyPlayerChased()
    {
        // First chased living player in list order, not the closest.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (playerPerception[i].isBeingChased)
            {
                return playerPerception[i];
            }
        }

        return null;
    }

    public PlayerPerceptionData IsAnyPlayerSeen()
    {
        // First seen living player in list order.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (playerPerception[i].isBeingSeen)
            {
                return playerPerception[i];
            }
        }

        return null;
    }

    public int GetNumOfSeenPlayers()
    {
        // Counts seen players, skipping dead ones.
        int r = 0;
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (playerPerception[i].isBeingSeen)
            {
                r++;
            }
        }

        return r;
    }

    public PlayerPerceptionData IsAnyPlayerInCone(PosInCone minLevel = PosInCone.NOTICE)
    {
        // First living player at or above the given cone level in list order; the default NOTICE
        // accepts any sighting.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (playerPerception[i].positionInVisionCone >= minLevel)
            {
                return playerPerception[i];
            }
        }

        return null;
    }

    public PlayerPerceptionData GetClosestPlayerBeingChased()
    {
        // Closest living chased player; ties go to the later entry.
        PlayerPerceptionData pd = null;
        float cDist = float.MaxValue;

        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (!playerPerception[i].isBeingChased)
            {
                continue;
            }

            if (playerPerception[i].distanceToPlayer <= cDist)
            {
                cDist = playerPerception[i].distanceToPlayer;
                pd = playerPerception[i];
            }
        }

        return pd;
    }

    public PlayerPerceptionData GetClosestPlayerInCone(PosInCone minLevel = PosInCone.NOTICE)
    {
        // Closest living player at or above the given cone level.
        PlayerPerceptionData pd = null;
        float cDist = float.MaxValue;

        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (playerPerception[i].positionInVisionCone < minLevel)
            {
                continue;
            }

            if (playerPerception[i].distanceToPlayer <= cDist)
            {
                cDist = playerPerception[i].distanceToPlayer;
                pd = playerPerception[i];
            }
        }

        return pd;
    }

    public PlayerPerceptionData GetClosestPlayerSeen()
    {
        // Closest living seen player; this feeds closestPlayerSeen.
        PlayerPerceptionData pd = null;
        float cDist = float.MaxValue;

        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (!playerPerception[i].isBeingSeen)
            {
                continue;
            }

            if (playerPerception[i].distanceToPlayer <= cDist)
            {
                cDist = playerPerception[i].distanceToPlayer;
                pd = playerPerception[i];
            }
        }

        return pd;
    }

    public PlayerPerceptionData GetClosestPlayerSensed()
    {
        // Closest living sensed player; this feeds closestPlayerSensed.
        PlayerPerceptionData pd = null;
        float cDist = float.MaxValue;

        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].pController.isDead())
            {
                continue;
            }

            if (!playerPerception[i].isBeingSensed)
            {
                continue;
            }

            if (playerPerception[i].distanceToPlayer <= cDist)
            {
                cDist = playerPerception[i].distanceToPlayer;
                pd = playerPerception[i];
            }
        }

        return pd;
    }
    
    public void ClearPlayerPerceptionSeen()
    {
        // Clears only the seen flag; cone level and distance stay.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            playerPerception[i].isBeingSeen = false;
        }
    }

    public void ClearPlayerPerceptionSensed()
    {
        for (int i = 0; i < playerPerception.Count; i++)
        {
            playerPerception[i].isBeingSensed = false;
        }
    }

    public void ClearPlayerPerceptionChased()
    {
        for (int i = 0; i < playerPerception.Count; i++)
        {
            playerPerception[i].isBeingChased = false;
        }
    }

    public bool IsAnyPlayerAlive()
    {
        // Uses the cache, so it is only as current as the last cache refresh.
        return (closestPlayerAlive != null);
    }

    public PlayerPerceptionData IsAnyPlayerSensed()
    {
        // Unlike the other queries this one does not skip dead players.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if (playerPerception[i].isBeingSensed)
            {
                return playerPerception[i];
            }
        }

        return null;
    }

    public bool IsAnyPlayerInPlayground()
    {
        // True when any player's current playground matches this enemy's; Update's sleep test
        // depends on it.
        for (int i = 0; i < playerPerception.Count; i++)
        {
            if(playerPerception[i].pController.currentPlayground.id == playgroundId)
            {
                return true;
            }
        }

        return false;
    }

    public LevelState.PlaygroundInfo GetPlayground()
    {
        // Null when the level has no playground with this id.
        if (!MonoSingleton<LevelState>.instance.levelPlaygrounds.ContainsKey(playgroundId))
            return null;
        return MonoSingleton<LevelState>.instance.levelPlaygrounds[playgroundId];
    }

    public NetworkCharacter GetNetCharacter()
    {
        // Fetched lazily and kept.
        if (netCharacter == null)
        {
            netCharacter = GetComponent<NetworkCharacter>();
        }
        return netCharacter;
    }

    public Vector3 GetPlayerTarget(PlayerPerceptionData p)
    {
        // Aim point height: 0.75 units above the feet when crouching, 1.2 otherwise.
        if (p.pController.IsCrouching())
        {
            return p.player.transform.position + Vector3.up * 0.75f;
        }

        return p.player.transform.position + Vector3.up * 1.2f;
    }

    public void StopChase()
    {
        // Ends chasing: the chase sensor stops and every chased flag is cleared.
        chaseSensorCounter = 0;
        ClearPlayerPerceptionChased();
    }

    public IEnumerator AddForce(Vector3 force, Transform bone, float delay = 0f)
    {
        // Does nothing when the bone has no Rigidbody; otherwise waits the delay and applies an
        // instant impulse.
        if (bone.GetComponent<Rigidbody>() == null)
        {
            yield break;
        }

        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        bone.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
    }

    // FX
    public IEnumerator Kurosuna()
    {
        // The reaction trigger fires first and the blinded parameter one frame later.
        animator.SetTrigger("ShadowTechniqueReceived");
        yield return null;
        animator.SetInteger("BlindedStart", 1);
        enemyHeadController.SetIdle();
    }

    // IK Pass through
    void OnAnimatorIK(int aLayerIndex)
    {
        // Forwards the animator's IK pass to the rig.
        aiRig.AIIK(aLayerIndex);
    }

    [PunRPC]
    public void SetPermanentCaution(bool b)
    {
        // The equality check makes repeated calls no-ops, and no RPC is sent for them.
        if(permanentCaution == b)
        {
            return;
        }

        if (gm.MultiAndMaster())
        {
            pView.RPC("SetPermanentCaution", PhotonTargets.Others, b);
        }

        permanentCaution = b;
    }

    public bool IsWarrior()
    {
        // The enemy kind is read from the controller subclass.
        return enemyController is WarriorController;
    }

    public bool IsArcher()
    {
        return enemyController is ArcherController;
    }

    public bool IsHikaru()
    {
        return enemyController is HikaruController;
    }

    public bool IsYami()
    {
        return enemyController is YamiController;
    }

    public bool IsBoss()
    {
        // Three controller types count as bosses.
        return enemyController is HikaruController || enemyController is SoraController || enemyController is YamiController;
    }

    public void SetPosAndRot(Vector3 newPos, Quaternion newRot)
    {
        // A teleport clears the turn cooldown and drops any path.
        transform.position = newPos;
        transform.rotation = newRot;
        turnCooldownTimer = 0f;
        AbortPathfindAndMovement();
    }

    public void SetUpdateInCinematic(bool uic)
    {
        // See updateInCinematic.
        updateInCinematic = uic;
    }

    public void ShadowTechniqueReceived(Constants.ShadowTechniques st, bool upgraded = false)
    {
        // The controller decides the reaction.
        enemyController.ShadowTechniqueReceived(st, upgraded);
    }

    /*
    ################################
        PREPARATION FOR THE BEHAVIOUR TREE
    ################################
    */

    #region Behaviour_Tree

    public void prepareLookAts(float factor = 0f)
    {
        // Casts 2 units from the feet forward, right, back and left, and stores each free
        // direction in that order as a point one unit away. With all four blocked the count is 0
        // and the first slot keeps its earlier value.
        validLookAts = 0;
        if (!Physics.Raycast(transform.position, transform.forward, 2f))
        {
            lookAts[validLookAts] = transform.position + transform.forward;
            validLookAts++;
        }
        if (!Physics.Raycast(transform.position, transform.right, 2f))
        {
            lookAts[validLookAts] = transform.position + transform.right;
            validLookAts++;
        }
        if (!Physics.Raycast(transform.position, -transform.forward, 2f))
        {
            lookAts[validLookAts] = transform.position - transform.forward;
            validLookAts++;
        }
        if (!Physics.Raycast(transform.position, -transform.right, 2f))
        {
            lookAts[validLookAts] = transform.position - transform.right;
            validLookAts++;
        }

        timerLookArround = 0f;
        timerLookAt = 0f;

        // A positive factor starts the look-around timer at that fraction of lookAroundTime: 3
        // seconds times 0.5 gives 1.5.
        if (factor > 0f)
        {
            timerLookArround = lookAroundTime * factor;
        }
        currentLookAt = lookAts[0];
    }

    public void Shock()
    {
        // Only the AI owner starts a shock.
        if (gm.MultiAndNonMaster())
        {
            return;
        }

        // No shock when collision movement is off, as when dead or asleep.
        if (!characterController.enabled)
        {
            return;
        }

        if (shockCooldownTimer > 0f)
        {
            return;
        }

        // The RPC goes out before the archer check below, so it is sent even when the shock itself
        // is skipped.
        if (gm.MultiAndMaster())
        {
            pView.RPC("ShockRPC", PhotonTargets.Others);
        }

        bool doShock = true;
        // An aiming archer is not shocked; a drawing archer resets its bow and stops drawing.
        if (IsArcher())
        {
            if ((enemyController as ArcherController).isAiming)
            {
                doShock = false;
            }
            else
            {
                (enemyController as ArcherController).bowAnimator.SetTrigger("Reset");
                (enemyController as ArcherController).StopDrawing();
            }
        }

        if (doShock)
        {
            // The cooldown only restarts when the shock really plays.
            SetTrigger("ShockTrigger");
            AI.WorkingMemory.SetItem<bool>("shocked", true);

            shockCooldownTimer = shockCoolDownTime;
        }

    }

    [PunRPC]
    public void ShockRPC()
    {
        // Remote side only resets the bow of an archer that is not aiming.
        if (IsArcher())
        {
            if ((enemyController as ArcherController).isAiming == false)
            {
                (enemyController as ArcherController).bowAnimator.SetTrigger("Reset");
            }
        }
    }

    public void SendAlertPosDelayed(float delay)
    {
        // Sends the alert position after a delay; Init cancels it if it is still pending.
        Invoke("SendAlertPos", delay);
    }

    public void SendAlertPos()
    {
        // Posts the alert position and type from working memory to the blackboard, with this enemy
        // as sender.
        aiBB.setAlertPos(AI.WorkingMemory.GetItem<Vector3>("alertPos"), AI.WorkingMemory.GetItem<bool>("alertType"), this);
        PrintDebugMsg("AlertSignal - sent to BB");
    }

    public void SwitchToGatekeeper(int i)
    {
        // Without a route nothing happens, not even the interrupt.
        if (string.IsNullOrEmpty(waypointRoute))
        {
            return;
        }

        WaypointSet ws = RAIN.Navigation.NavigationManager.Instance.GetWaypointSet(waypointRoute);
        // For a valid waypoint index the waypoint becomes the new spawn and guard position.
        if (i < ws.Waypoints.Count)
        {
            initPos = ws.Waypoints[i].Position;
            AI.WorkingMemory.SetItem<Vector3>("GKpos", initPos);

            // WITH EXTRAS
            Quaternion q = waypointRouteObject.GetComponent<WaypointExtension>().extras[i].lookAtRotation;
            // Only the yaw of the waypoint's stored rotation is kept; without a custom look
            // direction the current yaw is used instead.
            q.eulerAngles = new Vector3(0f, q.eulerAngles.y, 0f);
            if (!waypointRouteObject.GetComponent<WaypointExtension>().extras[i].customLookAt)
            {
                q.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
            }
            initRotation = q;
            initLookAt = q * Vector3.forward;

            // Clearing the route in working memory and the patroler flag makes the enemy a
            // stationary guard.
            AI.WorkingMemory.SetItem<string>("waypointRoute", string.Empty);
            patroler = false;
        }

        // Interrupts even when the index is out of range.
        InterruptBT(InterruptionTypes.CAUTION);
    }

    public void SwitchToPatroller()
    {
        if (string.IsNullOrEmpty(waypointRoute))
        {
            return;
        }

        // Restores the patrol route in working memory and interrupts so the tree picks it up.
        AI.WorkingMemory.SetItem<string>("waypointRoute", waypointRoute);

        InterruptBT(InterruptionTypes.CAUTION);
    }

    public void EnterPermanentCaution(Vector3 spotterPos)
    {
        // Interrupt first, then mark caution; the spotter point is lifted 1.8 units for the head
        // and turn targets.
        InterruptBT(InterruptionTypes.CAUTION);
        SetPermanentCaution(true);

        spotterPos += Vector3.up * 1.8f;
        AI.WorkingMemory.SetItem<Vector3>("IKPoint", spotterPos);
        AI.WorkingMemory.SetItem<Vector3>("rotateTarget", spotterPos);
        AI.WorkingMemory.SetItem<bool>("warned", true);

    }

    public void ChaseSakkaku(Vector3 sakkakuPos)
    {
        // Only one chase target is active at a time.
        targetChasePlayer = Vector3.zero;
        targetChaseSakkaku = sakkakuPos;

        AI.WorkingMemory.SetItem<Vector3>("targetChaseSakkaku", targetChaseSakkaku);
    }
    
    public RAINAction.ActionResult GoToPos(Vector3 pos, float desiredSpeed)
    {
        // While turning or with movement off the action keeps running without moving.
        if (enemyController.rotationRequested || enemyController.rotating || !movementEnabled)
        {
            return RAINAction.ActionResult.RUNNING;
        }

        // Asleep, dead or blinded enemies fail the move.
        if (slept || isDead || AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            return RAINAction.ActionResult.FAILURE;
        }
        
        AI.WorkingMemory.SetItem<float>("desiredSpeed", desiredSpeed);

        // The arrival distance never goes below 0.5.
        if (navigator.endReachedDistance < 0.5f)
            navigator.endReachedDistance = 0.5f;
        
        // Arrival needs both horizontal closeness and less than 1 unit of height difference: 0.4
        // units away horizontally but 1.5 units lower still counts as moving.
        if (GARRINO.CloserThanDistance2D(transform.position, pos, navigator.endReachedDistance))
        {
            if (Mathf.Abs(transform.position.y - pos.y) < 1f)
            {
                return RAINAction.ActionResult.SUCCESS;
            }
        }
        enemyController.isMoving = true;

        // A target within 0.5 units of the last one, while the seeker is still working, keeps the
        // current request instead of starting a new path.
        if (lastNavTarget != Vector3.zero && GARRINO.CloserThanDistance(pos, lastNavTarget, 0.5f) && !pathfinder.IsDone())
        {
            lastNavTarget = pos;
            return RAINAction.ActionResult.RUNNING;
        }
        pathfinder.StartPath(transform.position, pos);
        lastNavTarget = pos;

        return RAINAction.ActionResult.RUNNING;
    }

    public void StopMoving()
    {
        // Stops movement by request only; the path remains.
        AI.WorkingMemory.SetItem<float>("desiredSpeed", 0f);
    }

    public void AbortPathfindAndMovement()
    {
        // Drops the navigator's path, the remembered target and all speed.
        if (navigator)
        {
            Navigator.AbortMovement();
        }

        lastNavTarget = Vector3.zero;
        AI.WorkingMemory.SetItem<float>("desiredSpeed", 0f);
        enemyController.currentSpeed = 0f;
    }

    public bool CheckWalkableFloor(ref Vector3 pos, float yOffset = 3f, float maxDist2D = 1f, bool deepTest = false)
    {
        // Non-deep tests first ask the blackboard's shared cache, which can also replace pos.
        if(!deepTest && MonoSingleton<aiBlackboard>.instance.IsPosIntoCheckedWalkablePositions(ref pos))
        {
            return true;
        }
        bool r = false;

        Vector3 fixedPoint = Vector3.zero;

        // Searches for floor starting 1 unit above the point, reaching yOffset plus 1 units down,
        // and accepts it if it lies on the recast navmesh.
        fixedPoint = pos + Vector3.up;
        if (GARRINO.GetFloorFromPoint(fixedPoint, out fixedPoint, yOffset + 1f))
        {
            try
            {
                if (AstarPath.active.astarData.recastGraph.PointOnNavmesh(fixedPoint, null) != null)
                {
                    pos = fixedPoint;
                    r = true;
                }
            }
            catch // EXCEPTION ON NAV THREAD
            {
            }
        }

        // A deep test falls back to the nearest navmesh node, accepted only within maxDist2D
        // horizontally.
        if(!r && deepTest)
        {
            try
            {
                NNInfo nni = AstarPath.active.GetNearest(pos, NNConstraint.Default);
                fixedPoint = (Vector3)nni.node.position;
            }
            catch
            {
                return false;
            }

            if(GARRINO.CloserThanDistance2D(pos, fixedPoint, maxDist2D))
            {
                pos = fixedPoint;
                r = true;
            }
        }

        // Accepted points go into the blackboard cache for later tests.
        if (r)
        {
            MonoSingleton<aiBlackboard>.instance.AddCheckedWalkablePosition(pos);
        }
        return r;
    }

    public NavTarget CheckReachableFloor(Vector3 pos, bool calculateLookPointIfNot, float yOffset = 3f, float maxPathLength = 0f, float maxDist2D = 1f, bool alreadyCheckedIfChecked = false)
    {
        // The last flag skips the cache lookup when true.
        NavTarget r = null;
        // See if we already have check it before
        if (!alreadyCheckedIfChecked)
        {
            r = GetNavTargetIfAlreadyChecked(pos);
            if (r != null)
            {
                return r;
            }
        }

        // Only points snapped onto walkable floor get a path test; otherwise null is returned.
        if (CheckWalkableFloor(ref pos, yOffset, maxDist2D, true))
        {
            r = IsReachableRequest(pos, calculateLookPointIfNot, maxPathLength, true);
        }

        return r;
    }

    public NavTarget IsReachableRequest(Vector3 pos, bool calculateLookPointIfNot, float maxPathLength = 0f, bool alreadyCheckedIfChecked = false)
    {
        // A new NavTarget starts its path query in its constructor and is cached at once, before
        // its result is known.
        NavTarget r = null;
        // See if we already have check it before
        if (!alreadyCheckedIfChecked)
        {
            r = GetNavTargetIfAlreadyChecked(pos);
            if (r != null)
            {
                return r;
            }
        }

        r = new NavTarget(this, pos, calculateLookPointIfNot);
        checkedNavTargets.Add(r);

        return r;
    }
    #endregion Behaviour_Tree

    #region MailMan

    /// <summary>
    /// Tries eight directions 45 degrees apart, starting from a random angle. A candidate at radius
    /// from the raised point must be walkable, stay within 1.1 times radius of the original point,
    /// and have no navigation geometry between it and the raised point. With getPosAnyway the last
    /// candidate tried is written even on failure.
    /// </summary>
    public bool CheckNearWalkablePosCompass(ref Vector3 pos, float radius = 1f, float yOffset = 1f, bool getPosAnyway = false)
    {
        Vector3 point = pos + Vector3.up * yOffset;
        Vector3 dir = Vector3.right;
        Vector3 angle = Vector3.zero;
        angle.y = 45f;

        Vector3 fixedPos = Vector3.zero;
        GARRINO.RotateVector(ref dir, UnityEngine.Random.Range(0f, 360f), Vector3.up);

        for (int i = 0; i < 8; i++)
        {
            fixedPos = point + dir * radius;
            if (CheckWalkableFloor(ref fixedPos, yOffset + 5f) && GARRINO.CloserThanDistance(pos, fixedPos, radius * 1.1f))
            {
                if (!GARRINO.RayBetweenPoints(fixedPos, point, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION), 2f))
                {
                    pos = fixedPos;
                    return true;
                }
            }
            dir = Quaternion.Euler(angle) * dir;
        }

        if (getPosAnyway)
            pos = fixedPos;
        return false;
    }

    /// <summary>
    /// Radii over 3 first try the blackboard's search points near pos, shuffled, taking the first
    /// with a clear navigation ray; smaller radii or no search points fall back to the compass
    /// search.
    /// </summary>
    public bool CheckNearWalkablePos(ref Vector3 pos, float radius = 1f, float yOffset = 1f, bool getPosAnyway = false)
    {
        // Attempt to find search points, and return those better than use compass system
        if(radius > 3)
        {
            MonoSingleton<aiBlackboard>.instance.GetNearSearchPoints(ref auxListV3_2, pos, radius);
        }
        else
        {
            auxListV3_2.Clear();
        }
        if (auxListV3_2.Count == 0)
        {
            return CheckNearWalkablePosCompass(ref pos, radius, yOffset, getPosAnyway);
        }

        GARRINO.Shuffle(auxListV3_2);

        if (auxListV3_2.Count > 0)
        {
            for (int i = 0; i < auxListV3_2.Count; i++)
            {
                if (!GARRINO.RayBetweenPoints(pos, auxListV3_2[i], GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION), 2f))
                {
                    pos = auxListV3_2[i];
                    return true;
                }
            }
        }
        
        return true;
    }

    /// <summary>
    /// Compass search for a shooting spot: like the plain one but always starting along world
    /// right, and the target must also be visible by a 0.1 radius sphere cast from the candidate
    /// raised by yOffset.
    /// </summary>
    public bool CheckNearWalkablePosForShootingCompass(ref Vector3 pos, Vector3 target, float radius = 1f, float yOffset = 1f)
    {
        Vector3 point = pos + Vector3.up * yOffset;
        Vector3 dir = Vector3.right;
        Vector3 angle = Vector3.zero;
        angle.y = 45f;

        Vector3 fixedPos;
        for (int i = 0; i < 8; i++)
        {
            fixedPos = point + dir * radius;
            if (CheckWalkableFloor(ref fixedPos) && GARRINO.CloserThanDistance(pos, fixedPos, radius * 1.1f))
            {
                if (!GARRINO.RayBetweenPoints(point, fixedPos, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION), 2f))
                {
                    if (!GARRINO.SphereCastBetweenPoints(fixedPos + Vector3.up * yOffset, target, 0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
                    {
                        pos = fixedPos;
                        return true;
                    }
                }
            }
            dir = Quaternion.Euler(angle) * dir;
        }

        return false;
    }

    /// <summary>
    /// Same search-point and compass choice as CheckNearWalkablePos, adding the line-of-fire test
    /// toward the target.
    /// </summary>
    public bool CheckNearWalkablePosForShooting(ref Vector3 pos, Vector3 target, float radius = 1f, float yOffset = 1f)
    {

        if (radius > 3f)
        {
            MonoSingleton<aiBlackboard>.instance.GetNearSearchPoints(ref auxListV3_2, pos, radius);
        }
        else
        {
            auxListV3_2.Clear();
        }
        if (auxListV3_2.Count == 0)
        {
            return CheckNearWalkablePosForShootingCompass(ref pos, target, radius, yOffset);
        }

        GARRINO.Shuffle(auxListV3_2);

        if (auxListV3_2.Count > 0)
        {
            for (int i = 0; i < auxListV3_2.Count; i++)
            {
                if (!GARRINO.RayBetweenPoints(pos, auxListV3_2[i], GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION), 2f))
                {
                    if (!GARRINO.SphereCastBetweenPoints(auxListV3_2[i] + Vector3.up * yOffset, target, 0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
                    {
                        pos = auxListV3_2[i];
                        return true;
                    }
                }
            }
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Starts the asynchronous look-point search; the NavTarget is told the result through
    /// OnLookPointTestEnded.
    /// </summary>
    public void GetReachablePosForLooking(NavTarget nt, float radius = 1f, float yOffset = 4f)
    {
        StartCoroutine(GetReachablePosForLookingCoroutine(nt, radius, yOffset));
    }

    private IEnumerator GetReachablePosForLookingCoroutine(NavTarget nt, float radius = 1f, float yOffset = 4f)
    {
        // Waits while another search holds the shared lists, up to about a second in 0.1 second
        // steps, then clears them and goes on.
        float waitCounter = 1f;
        while (auxListV3.Count > 0)
        {
            if(waitCounter < 0f)
            {
                if (GARRINO.IsDebug())
                {
                    Debug.LogError("Too much time waiting. Probably the blocking pathfinding was interrupted");
                }
                auxListV3.Clear();
                auxListNTs.Clear();
                break;
            }
            waitCounter -= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        Vector3 pos = nt.testPoint;

        // Search centre between target and enemy: with radius 5 and the enemy 12 units away it is
        // 2.5 units from the target toward the enemy; with the enemy 4 units away it is the
        // midpoint, 2 units out.
        Vector3 center = transform.position - pos;
        if (center.magnitude > radius)
        {
            center = pos + center.normalized * radius * 0.5f;
        }
        else
        {
            center = pos + center * 0.5f;
        }

        MonoSingleton<aiBlackboard>.instance.GetNearSearchPoints(ref auxListV3, center, radius);
        // No nearby search points means no look point, reported as zero.
        if (auxListV3.Count == 0)
        {
            nt.OnLookPointTestEnded(Vector3.zero);
        }
        else
        {
            GARRINO.Shuffle(auxListV3);

            Vector3 v_offset_y = Vector3.up * 1f;

            // Check if looking at the player point of view we find the target
            // By raycasting direct line of sight against geometry
            for (int i = 0; i < auxListV3.Count; i++)
            {
                // A candidate is kept only if its height differs from the target by less than
                // yOffset, its direction from the target is under 60 degrees from horizontal, and
                // a ray from 1 unit above the target reaches it unblocked.
                if (Mathf.Abs(pos.y - auxListV3[i].y) < yOffset)
                {
                    Vector3 v_dir = auxListV3[i] - pos;
                    float dist = v_dir.magnitude;
                    v_dir.Normalize();
                    Vector3 v_dir2D = v_dir;
                    v_dir2D.y = 0f;
                    v_dir2D.Normalize();
                    if (Vector3.Dot(v_dir, v_dir2D) > 0.5f)
                    {
                        if (!Physics.Raycast(pos + v_offset_y, v_dir, dist, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
                        {
                            continue;
                        }
                    }
                }

                // No viability, remove from list
                auxListV3.RemoveAt(i);
                i--;
            }

            // At most 20 candidates get a path test.
            int maxTests = auxListV3.Count < 20 ? auxListV3.Count : 20;
            for (int i = 0; i < maxTests; i++)
            {
                auxListNTs.Add(IsReachableRequest(auxListV3[i], false));
            }

            // Polls every 0.1 seconds until all path tests report ready.
            yield return new WaitForSeconds(0.1f);
            while (!AllTestsEnded(auxListNTs))
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Search for the point with shortest path
            float bestDist = float.MaxValue;
            NavTarget best = null;
            for (int i = 0; i < auxListNTs.Count; i++)
            {
                NavTarget it = auxListNTs[i];
                if (it.isReachable)
                {
                    float distSqr = (pos - it.testPoint).sqrMagnitude;
                    if (distSqr < bestDist)
                    {
                        bestDist = distSqr;
                        best = it;
                    }
                }
            }

            // Found!
            if (best != null)
            {
                nt.OnLookPointTestEnded(best.testPoint);
            }
            else
            {
                nt.OnLookPointTestEnded(Vector3.zero);
            }
        }

        // Emptying the lists releases the lock for the next search.
        auxListV3.Clear();
        auxListNTs.Clear();
    }

    private bool AllTestsEnded(List<NavTarget> list)
    {
        // True only when every test is ready; an empty list counts as done.
        for(int i = 0; i < list.Count; i++)
        {
            if (!list[i].isReady)
            {
                return false;
            }
        }
        return true;
    }

    public void AbortPathfinding()
    {
        // Debug log only when navigation printing is on.
        if (GARRINO.IsDebug() && MonoSingleton<GameData>.instance.global.AI_DEBUG.PRINT_NAVIGATION)
        {
            Debug.LogError(transform.name + " - AbortPathfinding()");
        }
        // Gives up on the target: stay where the enemy is, look toward the original move target
        // and stop the player chase.
        AI.WorkingMemory.SetItem<Vector3>("moveTargetOK", transform.position);
        AI.WorkingMemory.SetItem<Vector3>("moveLookTarget", AI.WorkingMemory.GetItem<Vector3>("moveTarget"));
        if (targetChasePlayer != Vector3.zero)
        {
            targetChasePlayer = Vector3.zero;
        }
        playerReachable = false;
    }

    public NavTarget GetNavTargetIfAlreadyChecked(Vector3 position, float closeEnoughDist = 0.5f)
    {
        // Drops the single oldest entry when over 100, then searches linearly for one within
        // closeEnoughDist.
        if (checkedNavTargets.Count > 100)
        {
            checkedNavTargets.RemoveAt(0);
        }

        for (int i = 0; i < checkedNavTargets.Count; i++)
        {
            if (GARRINO.CloserThanDistance(checkedNavTargets[i].testPoint, position, closeEnoughDist))
            {
                return checkedNavTargets[i];
            }
        }

        return null;
    }

    public RAINAction.ActionResult AssurePathTarget(ref NavTarget nt)
    {
        // Called repeatedly by a tree action. A null target starts a test for the working memory
        // move target, allowing 4 units of horizontal snapping and a look-point fallback, and
        // reports RUNNING.
        if (nt == null)
        {
            Vector3 pathTarget = AI.WorkingMemory.GetItem<Vector3>("moveTarget");

            nt = CheckReachableFloor(pathTarget, true, 3f, 0f, 4f, true);

            return RAINAction.ActionResult.RUNNING;
        }

        if (!nt.isReady)
        {
            // A test still unfinished 2 seconds after creation is dropped from the cache; one that
            // had the look-point fallback is retried without it, otherwise the action fails and
            // the target is nulled.
            if (nt.IsTooMuchTimeCalculating())
            {
                if (GARRINO.IsDebug() && MonoSingleton<GameData>.instance.global.AI_DEBUG.PRINT_NAVIGATION)
                {
                    Debug.LogError("Enemy " + transform.name + "- Too much time calculating navPoint!!: " + nt.testPoint);
                }
                if (checkedNavTargets.Contains(nt))
                {
                    checkedNavTargets.Remove(nt);
                }
                if (nt.lookPointTest)
                {
                    nt = CheckReachableFloor(nt.testPoint, false, 3f, 0f, 4f, true);
                    return RAINAction.ActionResult.RUNNING;
                }
                nt = null;
                return RAINAction.ActionResult.FAILURE;
            }

            // Wait until navpoint is ready. We suppose it won't take too long...
            return RAINAction.ActionResult.RUNNING;
        }
        else
        {
            // Reachable: move to the point with no separate look target.
            if (nt.isReachable)
            {
                AI.WorkingMemory.SetItem<Vector3>("moveTargetOK", nt.testPoint);
                AI.WorkingMemory.SetItem<Vector3>("moveLookTarget", Vector3.zero);
                return RAINAction.ActionResult.SUCCESS;
            }
            else
            {
                // Not reachable but a look point was found: move there and look at the original
                // point.
                if (nt.lookpointTestTarget != Vector3.zero)
                {
                    AI.WorkingMemory.SetItem<Vector3>("moveTargetOK", nt.lookpointTestTarget);
                    AI.WorkingMemory.SetItem<Vector3>("moveLookTarget", nt.testPoint);
                    return RAINAction.ActionResult.SUCCESS;
                }
                else if (!nt.lookPointTest)
                {
                    nt.LookPointTestRequest();
                    return RAINAction.ActionResult.RUNNING;
                }
                // Nothing works: stay and look toward the target, still reporting success.
                AbortPathfinding();
                return RAINAction.ActionResult.SUCCESS;
            }
        }
    }

    public void WaitForPath(Path path, NavTarget nt)
    {
        // Runs the wait as a coroutine on this component, so Init's StopAllCoroutines also stops
        // it.
        StartCoroutine(WaitForPathCoroutine(path, nt));
    }

    private IEnumerator WaitForPathCoroutine(Path path, NavTarget nt)
    {
        // Checks once per frame until the path query finishes.
        while (!path.IsDone())
        {
            yield return null;
        }

        nt.OnPathFinished();
    }

    [PunRPC]
    public void CorpseFound()
    {
        // A found corpse adds to the statistics and costs 50 points.
        MonoSingleton<LevelState>.instance.currentLevelStats.bodiesFound++;
        MonoSingleton<GameManager>.instance.GetEventMessageUI().TriggerScoreMessage("" + (-50), "Corpse Found", 3f, 3f, 0.25f);
        MonoSingleton<LevelState>.instance.AddScore(-50);
    }

    #region Events

    private void AlertReceived()
    {
        // Only reacts when the blackboard holds an alert position and this enemy's playground is
        // in ALERT.
        if (aiBB.alertPos != Vector3.zero && MonoSingleton<LevelState>.instance.GetPlayground(playgroundId).alertState == LevelState.PlaygroundInfo.ALERT_STATE.ALERT)
        {
            event_alerted = true;
        }
    }

    private void DecoyUsed()
    {
        // Asleep, dead or blinded enemies ignore decoys.
        if (slept)
        {
            return;
        }

        if (!aiBB)
        {
            return;
        }
        // Can't be reached if dead or blinded or sleeping
        if (isDead || AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            return;
        }

        // Heard when the decoy lies within the blackboard's noise radius.
        if (aiBB.decoyPos != Vector3.zero && GARRINO.CloserThanDistance(transform.position, aiBB.decoyPos, aiBB.noiseAreaSize))
        {
            event_noise = true;
            eventSoundPos = aiBB.decoyPos;
        }
    }

    private void PlayerMovingHeard()
    {
        if (slept)
        {
            return;
        }

        // Only the closest living player's footsteps are considered.
        if(closestPlayerAlive == null || closestPlayerAlive.pController == null)
        {
            return;
        }

        // Can't be reached if dead or blinded or sleeping
        if (isDead || AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            return;
        }

        // Sprinting is heard within 6 units; walking at half input speed or more within 2. Hearing
        // also marks the player as sensed.
        if (closestPlayerAlive.pController.IsSprinting())
        {
            if (GARRINO.CloserThanDistance(transform.position, closestPlayerAlive.player.transform.position, 6f))
            {
                event_noise = true;
                closestPlayerAlive.isBeingSensed = true;
                eventSoundPos = closestPlayerAlive.player.transform.position;
            }
        }
        else if (closestPlayerAlive.pController.IsWalking() && closestPlayerAlive.pController.controllerSpeed >= 0.5f)
        {
            if (GARRINO.CloserThanDistance(transform.position, closestPlayerAlive.player.transform.position, 2f))
            {
                event_noise = true;
                closestPlayerAlive.isBeingSensed = true;
                eventSoundPos = closestPlayerAlive.player.transform.position;
            }
        }
    }

    private void PlayerLandingHeard()
    {
        if (slept)
        {
            return;
        }

        // Can't be reached if dead or blinded or sleeping
        if (isDead || AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            return;
        }
        // Landings are heard within 5 units.
        if (aiBB.landingHeardPos != Vector3.zero && GARRINO.CloserThanDistance(transform.position, aiBB.landingHeardPos, 5f))
        {
            event_noise = true;
            eventSoundPos = aiBB.landingHeardPos;
        }
    }

    private void PlayerKillingHeard()
    {
        if (slept)
        {
            return;
        }

        // Can't be reached if dead or blinded or sleeping
        if (isDead || AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            return;
        }

        if (aiBB.killHeardPos != Vector3.zero)
        {
            // A kill position within 0.1 units of this enemy is ignored; others are heard within 6
            // units.
            if (GARRINO.CloserThanDistance(transform.position, aiBB.killHeardPos, 0.1f))
            {
                return;
            }

            if (GARRINO.CloserThanDistance(transform.position, aiBB.killHeardPos, 6f))
            {
                event_noise = true;
                eventSoundPos = aiBB.killHeardPos;
            }
        }
    }

    private void SakkakuUsed()
    {
        if (slept)
        {
            return;
        }

        // Can't be reached if dead or blinded or sleeping
        if (isDead || AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            return;
        }

        // Each interesting vision target is tested with the under-cone check; when several are in
        // view the last one in the list is kept.
        for (int i = 0; i < aiBB.interestingVisionTargets.Count; i++)
        {
            Transform t = aiBB.interestingVisionTargets[i];
            if (CheckPosInSight(t.position, true) != PosInCone.NONE)
            {
                event_vision = true;
                eventVisionPos = t.position;
                eventVisionSakkaku = t.gameObject;
            }
        }
    }

    private void BlackHoleActivated()
    {
        if (slept)
        {
            return;
        }

        // Black holes affect enemies within 4 units: living ones with collision movement on
        // receive Shinen, dead ones vanish.
        if (aiBB.blackHolePos != Vector3.zero && GARRINO.CloserThanDistance(transform.position, aiBB.blackHolePos, 4f))
        {
            lastBlackHolePos = aiBB.blackHolePos;
            if (!isDead)
            {
                if (!GetComponent<CharacterController>().enabled)
                {
                    return;
                }

                ShadowTechniqueReceived(Constants.ShadowTechniques.SHINEN);
            }
            else
            {
                enemyController.Vanish(1f, 0.25f);
            }
        }
    }

    private void EventEnterPermanentCaution()
    {
        // Enters permanent caution only for its own playground, when not already alert or in
        // permanent caution.
        if (aiBB.getCautionPG() == playgroundId && attentionDegree != AttentionDegrees.ALERT && !permanentCaution)
        {
            EnterPermanentCaution(aiBB.spotterPos);
        }
    }

    private void SetPlayerKilledCelebration()
    {
        // Celebrates when it was the killer, is within 20 units, or can see the kill position;
        // bosses always do.
        if(MonoSingleton<aiBlackboard>.instance.playerKiller == transform || GARRINO.CloserThanDistance(transform.position, MonoSingleton<aiBlackboard>.instance.playerKilledPos, 20f) || (CheckPosInSight(MonoSingleton<aiBlackboard>.instance.playerKilledPos, false) != PosInCone.NONE))
        {
            event_playerKilled = true;
        }
        
        if (IsBoss())
        {
            event_playerKilled = true;
        }
    }

    #endregion

    public void ActivateReflexMode()
    {
        // Does nothing unless reflex mode is on in the local settings.
        if (!gm.data.local.game_reflex)
        {
            return;
        }
        // Only one reflex per cooldown
        if (!aiBB.timerReflex.Stopped())
        {
            return;
        }

        // Can only be the one that triggers alert
        if (MonoSingleton<LevelState>.instance.CheckAlertState(playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT))
        {
            return;
        }

        GameObject p = MonoSingleton<GameManager>.instance.GetPlayer();
        PlayerController pc = p.GetComponent<PlayerController>();

        // Can't be while sakkakued or dead
        if (pc.killing || pc.isDead())
        {
            return;
        }

        aiBB.timerReflex.SetTarget(5f);
        pc.cameraController.ActivateReflexMode(transform, 1f);
    }

    public void CancelReflexMode()
    {
        // Turns reflex mode off on the local player's camera, when the setting is on.
        if (!gm.data.local.game_reflex)
        {
            return;
        }

        GameObject p = MonoSingleton<GameManager>.instance.GetPlayer();
        PlayerController pc = p.GetComponent<PlayerController>();
        pc.cameraController.DisableReflexMode();
    }

    public void EventPlayerDead()
    {
        // Clears the celebration flag raised by the kill event.
        event_playerKilled = false;
        // A Yami with no player to kill stored resets its tree and marks the intruder dead.
        if (IsYami() && AI.WorkingMemory.GetItem<PlayerPerceptionData>("killAragami") == null)
        {
            ResetBT();
            AI.WorkingMemory.SetItem<bool>("intruderDead", true);
            return;
        }

        // Refresh the caches so a still-visible second player keeps the alert going.
        UpdateCachedPlayerPerceptionData();
        
        // Alert with no player in sight: reset triggers on all clients, keep the patrol route
        // across the variable reset, return to NORMAL in permanent caution and forget the caution
        // history.
        if (attentionDegree == AttentionDegrees.ALERT && closestPlayerSeen == null)
        {
            ResetAnimatorTriggers();

            // Re-Init BT
            string waypointRoute = AI.WorkingMemory.GetItem<string>("waypointRoute");
            InitAIVariables();
            AI.WorkingMemory.SetItem<string>("waypointRoute", waypointRoute);

            SetAttentionDegree(AttentionDegrees.NORMAL);
            SetPermanentCaution(true);

            cautionceptionCount = 0;
            cautionInputs.Clear();

            // Looks at the kill position for 3 seconds; enemies other than the killer also turn
            // toward it when more than 90 degrees off.
            enemyHeadController.SetLookTarget(MonoSingleton<aiBlackboard>.instance.playerKilledPos, false, 3f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN, false, true);
            if(MonoSingleton<aiBlackboard>.instance.playerKiller != transform)
                RotateToPoint(MonoSingleton<aiBlackboard>.instance.playerKilledPos, 90f, true);
            AI.WorkingMemory.SetItem<bool>("intruderDead", true);

            // MAX sets the interrupt, alert and shadow technique flags together.
            InterruptBT(InterruptionTypes.MAX);
        }
    }

    public IEnumerator faceLocation(Vector3 location, float delay)
    {
        // Linear blend over delay seconds: a 0.5 second delay at 60 frames per second takes about
        // 30 frames. A zero delay gives an infinite step, so the first frame completes the turn.
        float incEffect = 1f / delay;
        float effect = 0f;

        // Only the horizontal direction is used.
        location.y = 0f;
        Vector3 pivot = transform.position;
        pivot.y = 0f;

        Quaternion previousRotation = transform.rotation;

        Quaternion lookTo = Quaternion.LookRotation(location - pivot);

        while (effect < 1f)
        {
            effect += incEffect * Time.deltaTime;
            if (effect > 1f)
            {
                effect = 1f;
            }

            transform.rotation = Quaternion.Lerp(previousRotation, lookTo, effect);

            yield return null;
        }
        Debug.Log("Ending the facelocation");
    }

    [PunRPC]
    public void EnemyCommentSubtitle(Constants.SuspectTriggerTypes type)
    {
        // Subtitles are replayed on other clients; receivers do not forward again.
        if(gm.MultiAndMaster())
        {
            pView.RPC("EnemyCommentSubtitle", PhotonTargets.Others, type);
        }
        
        // Only shown within 10 units of the main camera.
        if (Vector3.Distance(gm.GetMainCamera().transform.position, transform.position) < 10f)
        {
            SubtitleScript s = MonoSingleton<GameManager>.instance.GetSubtitleScript();
            ConversationSet set = gm.conversationsDatabase.GetItemByCateogry(ConversationSet.Conversation_Category.Enemies);
            // The trigger type's numeric value is used as the conversation index in the enemy
            // category.
            ConversationData cData = set.GetConversation((int)type);

            ConversationData.D_Line l = cData.GetRandomLine();

            if (l != null)
            {
                s.AddLine(l, SubtitleScript.subPriority.ENEMY_COMMENT, true, false, gameObject);
                PostGameplayVO(type);
            }
            else
            {
                Debug.LogError("Error! Enemy Conversation line not found!");
            }
        }
    }

    public void PostGameplayVO(Constants.SuspectTriggerTypes type)
    {
        // The voice event path is built from the object name and the enemy's voice number; a name
        // with both words uses the archer prefix, and one with neither leaves the prefix empty.
        string name = gameObject.name;
        string prefix = string.Empty;

        string voNumber = GetComponent<AudioEnemyManager>().m_voiceNumber.ToString();

        // Set prefix based on object name
        if (name.Contains("Warrior"))
        {
            prefix = "WARRIOR";
        }
        if (name.Contains("Archer"))
        {
            prefix = "ARCHER";
        }

        // Several trigger types share the same voice event, such as all chase alerts posting
        // "Alert".
        switch (type)
        {
            case Constants.SuspectTriggerTypes.ALERT_CHASE:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/Alert", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.ALERT_END:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/StopAlert", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.ALERT_VISION_CORPSE:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/FindBodyAlert", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.ALERT_SEARCH_VISION_PLAYER:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/Alert", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.ALERT_CHASE_VISION_LEAP:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/Alert", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.ALERT_SEARCH:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/Alert", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.SUSPECT_VISION_CORPSE:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/NoticeBody", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.SUSPECT_LOOK_AROUND:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/Caution", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.SUSPECT_END:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/StopSearch", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.SUSPECT_SOUND:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/Caution", prefix, voNumber), gameObject);
                break;
            case Constants.SuspectTriggerTypes.SUSPECT_VISION_PLAYER:
                MonoSingleton<AudioManager>.instance.PostEvent(String.Format("VO/Gameplay/{0}/{1}/Caution", prefix, voNumber), gameObject);
                break;
        }
    }

    public void PrintDebugMsg(string msg)
    {
        // Printed only in debug builds with message printing on.
        if (GARRINO.IsDebug() && MonoSingleton<GameData>.instance.global.AI_DEBUG.PRINT_MESSAGES)
            Debug.Log("=> " + gameObject.name + ": " + msg);
    }

    private void UpdateDebug()
    {
        // Only runs in debug builds for an enemy whose controller has debug enabled.
        if (!GARRINO.IsDebug())
        {
            return;
        }

        // Make sure enemy is selected
        if (!enemyController.debugEnabled)
        {
            return;
        }

        if (showPGAlertTimer)
        {
            PGAlertTimer = MonoSingleton<LevelState>.instance.GetPGAlertTimer(playgroundId);
        }

        // Debug drawing only follows the first player entry.
        PlayerPerceptionData p = (playerPerception[0]);

        // Last point player seen and sensed
        if (MonoSingleton<GameData>.instance.global.AI_DEBUG.DRAW_PLAYER_SEEN)
        {
            GARRINO.DebugPos(lastPointSensed, Color.white);
            GARRINO.DebugPos(AI.WorkingMemory.GetItem<Vector3>("lastPointSensed") + Vector3.up * 0.05f, Color.grey);
            GARRINO.DebugPos(lastPointSensed + Vector3.up * 0.25f, Color.white);

            Debug.DrawLine(lastPointSensed + Vector3.up * 0.5f, lastPointSensed + Vector3.up * 0.5f + lastPlayerDir, Color.white);
        }

        // Vision Cone
        if (MonoSingleton<GameData>.instance.global.AI_DEBUG.DRAW_VISION_CONE)
        {
            // Cone lines are drawn centred and at both horizontal edges, with each zone's length
            // scaled by the first player's vision factor.
            float vf = CalculateVisionFactorOfPlayer(p);
            Vector3 eyes = enemyController.boneHead.position - enemyController.boneHead.up;
            Vector3 fwrd = enemyController.boneHead.up;

            Debug.DrawLine(eyes, eyes + fwrd * mainConeDistance * (alertZoneFactor * vf) + fwrd, Color.red);
            Debug.DrawLine(eyes + fwrd * mainConeDistance * (alertZoneFactor * vf) + fwrd, eyes + fwrd * mainConeDistance * (suspectZoneFactor * vf) + fwrd, Color.yellow);
            Debug.DrawLine(eyes + fwrd * mainConeDistance * (suspectZoneFactor * vf) + fwrd, eyes + fwrd * mainConeDistance * (noticeZoneFactor * vf) + fwrd, Color.white);

            float visionAngle = (AI.Senses.GetSensor("mainVision") as VisualSensor).HorizontalAngle * 0.5f;
            GARRINO.RotateVector(ref fwrd, -visionAngle, Vector3.up);

            Debug.DrawLine(eyes, eyes + fwrd * mainConeDistance * (alertZoneFactor * vf) + fwrd, Color.red);
            Debug.DrawLine(eyes + fwrd * mainConeDistance * (alertZoneFactor * vf) + fwrd, eyes + fwrd * mainConeDistance * (suspectZoneFactor * vf) + fwrd, Color.yellow);
            Debug.DrawLine(eyes + fwrd * mainConeDistance * (suspectZoneFactor * vf) + fwrd, eyes + fwrd * mainConeDistance * (noticeZoneFactor * vf) + fwrd, Color.white);

            GARRINO.RotateVector(ref fwrd, visionAngle * 2, Vector3.up);

            Debug.DrawLine(eyes, eyes + fwrd * mainConeDistance * (alertZoneFactor * vf) + fwrd, Color.red);
            Debug.DrawLine(eyes + fwrd * mainConeDistance * (alertZoneFactor * vf) + fwrd, eyes + fwrd * mainConeDistance * (suspectZoneFactor * vf) + fwrd, Color.yellow);
            Debug.DrawLine(eyes + fwrd * mainConeDistance * (suspectZoneFactor * vf) + fwrd, eyes + fwrd * mainConeDistance * (noticeZoneFactor * vf) + fwrd, Color.white);
        }

        // Vision Line
        if (MonoSingleton<GameData>.instance.global.AI_DEBUG.DRAW_VISION_LINE)
        {
            // The vision line is drawn only for a player in range and in front, coloured by cone
            // level, and black to the blocking point when the last cast hit geometry.
            if (p.distanceToPlayer < mainConeDistance)
            {
                float heightOffset = 1.0f;
                if (p.pController.IsCrouching())
                {
                    heightOffset = 0.5f;
                }
                Vector3 toTarget = (p.player.transform.position + Vector3.up * heightOffset) - enemyController.boneHead.transform.position;
                toTarget.Normalize();
                if (Vector3.Dot(toTarget, transform.forward) > 0f)
                {
                    Color c = Color.black;
                    if (p.positionInVisionCone == PosInCone.ALERT)
                    {
                        c = Color.red;
                    }
                    else if (p.positionInVisionCone == PosInCone.SUSPECT)
                    {
                        c = Color.yellow;
                    }
                    else if (p.positionInVisionCone == PosInCone.NOTICE)
                    {
                        c = Color.white;
                    }
                    // Offset offscreen
                    float space = 0.1f;

                    Vector3 boneHeadUp = enemyController.boneHead.up;
                    // For an unseen player in cover the four lines spread wider as the angle to
                    // the look direction grows.
                    if (!p.isBeingSeen && p.pController.coverSide > 0)
                    {
                        float cosV = Vector3.Dot(boneHeadUp, toTarget);
                        space += 0.2f * (1f - cosV);
                    }

                    Vector3 offsetH = Vector3.Cross(Vector3.up, toTarget);
                    Vector3 target;

                    if (visionCol != Vector3.zero)
                    {
                        c = Color.black;
                        target = visionCol;
                    }
                    else
                    {
                        target = p.player.transform.position + Vector3.up * heightOffset;
                    }

                    Debug.DrawLine(enemyController.boneHead.transform.position - offsetH * space, target - offsetH * space, c);
                    Debug.DrawLine(enemyController.boneHead.transform.position + offsetH * space, target + offsetH * space, c);
                    Debug.DrawLine(enemyController.boneHead.transform.position - Vector3.up * space, target - Vector3.up * space, c);
                    Debug.DrawLine(enemyController.boneHead.transform.position + Vector3.up * space, target + Vector3.up * space, c);
                }
            }
        }

        // Search Nodes
        if (MonoSingleton<GameData>.instance.global.AI_DEBUG.SHOW_SEARCHPOINTS && showSearchPoints && searchPoints != null && watchPoints != null)
        {
            // Search points in shadow are drawn white, others blue; watch points are green with
            // yellow links to their keys.
            for (int i = 0; i < searchPoints.Count; i++)
            {
                Color c = Color.blue;
                if (ShadowSystemsController.CheckIsInShadows(searchPoints[i]))
                {
                    c = Color.white;
                }
                GARRINO.DebugPos(searchPoints[i] + Vector3.up, c);
            }
            foreach (KeyValuePair<Vector3, List<Vector3>> kVP in watchPoints)
            {
                for (int i = 0; i < kVP.Value.Count; i++)
                {
                    GARRINO.DebugPos(kVP.Value[i], Color.green);
                    Debug.DrawLine(kVP.Key + Vector3.up * 1.5f, kVP.Value[i] + Vector3.up * 2f, Color.yellow);
                }
            }

            if (currentSearchPointId < searchPoints.Count)
            {
                GARRINO.DebugPos(searchPoints[currentSearchPointId] + Vector3.up * 0.5f, Color.blue);
            }
        }

        // One-shot test: flipping the flag in the inspector feeds a fake sound within 5 units of a
        // fixed point into the caution logic.
        if (decoyDbg)
        {
            decoyDbg = false;
            Vector3 decoyPos = new Vector3(115f, 0f, 50f);
            decoyPos.x += UnityEngine.Random.Range(-5f, 5f);
            decoyPos.z += UnityEngine.Random.Range(-5f, 5f);
            Suspect(new CautionInput(decoyPos, CautionSources.SOMETHING_HEARD));
        }
    }

    /*
    ################################
        MULTIPLAYER FUNCTIONS
    ################################
    */

    public NetworkEnemy GetNetworkEnemy()
    {
        // Fetched lazily and kept.
        if (!networkEnemy)
        {
            networkEnemy = GetComponent<NetworkEnemy>();
        }

        return networkEnemy;
    }

    public void UpdateBehaviourSelector(int pathHash)
    {
        // Only non-master clients apply the selector the master queued for that animator state
        // hash.
        if (!MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        int sel = 0;
        if (GetNetworkEnemy().GetSelector(pathHash, ref sel))
        {
            animator.SetInteger("Selector", sel);
        }
    }

    public void UpdateLookTurn()
    {
        // Non-masters take the last turn direction received from the master.
        if (!MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }
        animator.SetInteger("LookTurnDir", GetNetworkEnemy().GetLastRemoteLookTurn());
    }

    public void SendBehaviourSelector(int pathHash, int sel)
    {
        // Master sends the selector for a state hash; others apply it through
        // UpdateBehaviourSelector.
        if(MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            pView.RPC("EnQueueSelectorRPC", PhotonTargets.Others, pathHash, sel);
        }
    }

    public void SendSelectorAndTurn(int pathHash, int sel, int turn)
    {
        // Same, with the look-turn direction included.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            pView.RPC("EnQueueSelectorAndLookTurnRPC", PhotonTargets.Others, pathHash, sel, turn);
        }
    }

    public void SetTrigger(string triggerName)
    {
        // The master forwards the trigger before setting it locally.
        if(MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            CallSetTriggerRemote(triggerName);
        }

        animator.SetTrigger(triggerName);
    }

    public void CallSetTriggerRemote(string triggerName)
    {
        // Sends the trigger to other clients without any checks of its own.
        pView.RPC("SetETriggerRPC", PhotonTargets.Others, triggerName);
    }

    [PunRPC]
    public void SetLastAttackTypeRPC(float f)
    {
        // Stores the attack type on the warrior's network component.
        GetComponent<NetworkWarrior>().lastAttackType = f;
    }

    public void ResetTrigger(string triggerName)
    {
        // Resets are mirrored the same way as triggers.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            CallResetTriggerRemote(triggerName);
        }

        animator.ResetTrigger(triggerName);
    }

    private void CallResetTriggerRemote(string triggerName)
    {
        pView.RPC("ResetETriggerRPC", PhotonTargets.Others, triggerName);
    }

    [PunRPC]
    public void EnemyDieRPC(int killSelector, int typeKill)
    {
        // Receivers run the whole Die path with the default 0.5 second delay.
        Die(killSelector, (Constants.KillTypes)typeKill, 0.5f);
    }

    [PunRPC]
    public void EDisapearRPC()
    {
        // Hides the model and clears the vanished flag.
        enemyController.vanished = false;
        enemyController.model.gameObject.SetActive(false);
    }

    [PunRPC]
    void ERestoreRPC()
    {
        // Moves the enemy from the dead list back to the alive list and shows it again.
        if (MonoSingleton<LevelState>.instance.deadEnemies.Contains(this))
        {
            MonoSingleton<LevelState>.instance.deadEnemies.Remove(this);
        }
        if (!MonoSingleton<LevelState>.instance.aliveEnemies.Contains(this))
        {
            MonoSingleton<LevelState>.instance.aliveEnemies.Add(this);
        }
        enemyController.model.gameObject.SetActive(true);
        transform.gameObject.SetActive(true);
    }

    [PunRPC]
    public void EFaceLocationRPC(Vector3 location, float delay)
    {
        // Turns over delay seconds with the faceLocation coroutine.
        CallFaceLocation(location, delay);
    }

    [PunRPC]
    public void EPlaceRPC(Vector3 location)
    {
        // Sets position directly, without any path or collision checks.
        gameObject.transform.position = location;
    }

    private void CallFaceLocation(Vector3 location, float delay)
    {
        // Runs as a coroutine, so Init's StopAllCoroutines can cut it short.
        StartCoroutine(faceLocation(location, delay));
    }

    [PunRPC]
    public void StopMovingRPC()
    {
        // Only disables collision movement.
        characterController.enabled = false;
    }

    [PunRPC]
    public void SetEFastIntegerRPC(string name, int val)
    {
        // Sets an animator integer by name.
        animator.SetInteger(name, val);
    }

    [PunRPC]
    public void AreaStunRemote()
    {
        // Plays the shadow technique reaction with selector 1 and idles the head.
        animator.SetInteger("ShadowTechniqueSelector", 1);
        animator.SetTrigger("ShadowTechniqueReceived");
        enemyHeadController.headState = EnemyHeadController.HEAD_STATES.IDLE;
    }

    [PunRPC]
    public void SetETriggerRPC(string triggerName)
    {
        if (animator == null)
        {
            return;
        }

        // Once marked dead, the enemy ignores every trigger except "Reset".
        if (deadMulti)
        {
            if (!triggerName.Equals("Reset"))
            {
                return;
            }
        }
        animator.SetTrigger(triggerName);
    }

    [PunRPC]
    public void ResetETriggerRPC(string triggerName)
    {
        // Ignored when there is no animator.
        if (animator == null)
        {
            return;
        }
        animator.ResetTrigger(triggerName);
    }

    [PunRPC]
    public void SetHasEnemyLight(bool hls)
    {
        (enemyController as WarriorController).hasLightSphere = hls;
    }

    [PunRPC]
    public void RotateEdsRPC(int selector, float turnAngle)
    {
        // Parameters are set before the turn trigger; SetTrigger here does not forward, because
        // receivers are not masters.
        animator.SetFloat("TurnAngleNorm", turnAngle);
        animator.SetInteger("Selector", selector);
        SetTrigger("Turn");
    }

    public Vector3 GetTargetPos()
    {
        // Stored only in working memory under "targetPos".
        return AI.WorkingMemory.GetItem<Vector3>("targetPos");
    }

    public void SetTargetPos(Vector3 pos)
    {
        AI.WorkingMemory.SetItem<Vector3>("targetPos", pos);
    }

    /*
    ################################
        DATA CLASSES
    ################################
    */


    [Serializable]
    public class PlayerPerceptionData
    {
        /// <summary>
        /// Cached with its controller components by SetPlayer.
        /// </summary>
        public GameObject player;
        public PlayerController pController;
        public ShadowSystemsController sController;

        /// <summary>
        /// Highest cone level this player is in; Clear returns it to NONE.
        /// </summary>
        public PosInCone positionInVisionCone;

        /// <summary>
        /// isBeingSeen, isBeingSensed and isBeingChased are independent flags that the queries
        /// above filter on.
        /// </summary>
        public bool isBeingSeen = false;
        public bool isBeingSensed = false;
        public bool isBeingChased = false;

        /// <summary>
        /// Starts at float.MaxValue until Update measures it.
        /// </summary>
        public float distanceToPlayer;
        /// <summary>
        /// Unit direction from the enemy to the player after each Update.
        /// </summary>
        public Vector3 toPlayer;
        /// <summary>
        /// Only updated while the player is seen.
        /// </summary>
        public Vector3 playerSpeedV;

        /// <summary>
        /// Current world position of the player object.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return player.transform.position;
            }
        }

        public PlayerPerceptionData(GameObject g)
        {
            // Caches the components, then starts with unknown distance and no flags.
            SetPlayer(g);
            Init();
        }

        public void SetPlayer(GameObject g)
        {
            // Assumes the object has both controllers.
            player = g;
            pController = player.GetComponent<PlayerController>();
            sController = player.GetComponent<ShadowSystemsController>();
        }

        public void Init()
        {
            // Unknown distance plus cleared flags.
            distanceToPlayer = float.MaxValue;
            Clear();
        }

        public void Clear()
        {
            // Clears perception only; distance and direction stay.
            positionInVisionCone = PosInCone.NONE;
            isBeingSensed = false;
            isBeingSeen = false;
            isBeingChased = false;
        }
    }

    /// <summary>
    /// One reachability test. The constructor starts an A* path from the enemy to the point,
    /// OnPathFinished decides reachability, and an optional look-point search marks the target not
    /// ready again until OnLookPointTestEnded.
    /// </summary>
    [Serializable]
    public class NavTarget
    {
        private EnemyDataScript eds;

        public Vector3 testPoint;
        public bool isReachable;
        public float pathLengthWhenTested;

        public bool lookPointTest;
        public bool forceLookPointTest;
        public float lookPointTestRadius;
        public float lookPointTestYOffset;
        public Vector3 lookpointTestTarget;

        /// <summary>
        /// False while the path or look-point search is pending.
        /// </summary>
        public bool isReady;
        private float timeCreated;
        public float processingTime;

        private ABPath path;

        /// <summary>
        /// Default look-point search radius is 5 and height range 4.
        /// </summary>
        public NavTarget(EnemyDataScript enemyDS, Vector3 point, bool calculateLookPointIfNotReachable = false, float LPTestRadius = 5f, float LPTestYOffset = 4f, bool forceLPTest = false)
        {
            eds = enemyDS;
            testPoint = point;
            lookPointTest = calculateLookPointIfNotReachable;
            lookPointTestRadius = LPTestRadius;
            lookPointTestYOffset = LPTestYOffset;
            forceLookPointTest = forceLPTest;

            PathfindRequest();
        }

        private void PathfindRequest()
        {
            // The path starts from where the enemy stands when the test is created.
            path = ABPath.Construct(eds.transform.position, testPoint);
            AstarPath.StartPath(path, false);

            // processingTime stays -1 until the path result arrives.
            isReady = false;
            timeCreated = Time.timeSinceLevelLoad;
            processingTime = -1f;

            // The owner's coroutine calls OnPathFinished when the query ends.
            eds.WaitForPath(path, this);
        }

        public void OnPathFinished()
        {
            isReady = true;

            // Reachable when the path ends within 0.5 units of the requested point.
            isReachable = false;
            if (!path.error)
            {
                float distToPathOriginalEnd = Vector3.Distance(path.endPoint, path.originalEndPoint);
                if (distToPathOriginalEnd < 0.5f)
                {
                    isReachable = true;
                    eds.Navigator.Seeker.PostProcess(path);
                    pathLengthWhenTested = path.GetTotalLength();
                }
                else if (distToPathOriginalEnd < 3f)
                {
                    if (GARRINO.RayBetweenPoints(path.originalEndPoint, path.originalEndPoint - Vector3.up * 0.25f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION), 0.1f))
                    {
                        if (!GARRINO.RayBetweenPoints(path.endPoint, path.originalEndPoint, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION), 0.1f))
                        {
                            isReachable = true;
                            // Reachable paths are post-processed so the recorded length is that of
                            // the processed path.
                            eds.Navigator.Seeker.PostProcess(path);
                            pathLengthWhenTested = path.GetTotalLength();
                        }
                    }
                }
            }

            // Starts the look-point search when unreachable and requested, or always when forced.
            if ((!isReachable && lookPointTest) || forceLookPointTest)
            {
                LookPointTestRequest();
            }

            // Time from creation to the path result.
            processingTime = Time.timeSinceLevelLoad - timeCreated;
        }

        public void LookPointTestRequest()
        {
            // Not ready again until the look-point search reports.
            isReady = false;
            eds.GetReachablePosForLooking(this, lookPointTestRadius, lookPointTestYOffset);
        }

        public void OnLookPointTestEnded(Vector3 lookPoint)
        {
            // A zero result keeps any earlier look point.
            isReady = true;

            if (lookPoint != Vector3.zero)
            {
                lookpointTestTarget = lookPoint;
            }
        }

        public bool IsTooMuchTimeCalculating()
        {
            // A ready test is never too slow.
            if (isReady)
            {
                return false;
            }

            const float timeTreshold = 2f;
            // More than 2 seconds since creation counts as too long.
            if (Time.timeSinceLevelLoad - timeCreated > timeTreshold)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Kinds passed to InterruptBT; each sets a different set of working memory flags.
    /// </summary>
    public enum InterruptionTypes
    {
        CAUTION,
        CORPSE_SEEN,
        ALERT,
        MAX
    };
}
