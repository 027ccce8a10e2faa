using static Constants;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The lifecycle overrides (AwakeManually, StartManually, Init, UpdateManually) each call the base
/// implementation first; UpdateManually also stops early when the base returns false.
/// </summary>
public class YamiController : EnemyController
{
    /// <summary>
    /// Per-player extra state on top of EnemyDataScript.PlayerPerceptionData: the sixth-sense
    /// meter, heartbeat level, kunai line-of-sight timer and one-shot comment latches.
    /// PopulatePlayers creates one instance for each entry of eds.playerPerception, and Init resets
    /// them all.
    /// </summary>
    [Serializable]
    public class YamiPlayerPerceptionData
    {
        public YamiController yc;
        public EnemyDataScript.PlayerPerceptionData ppd;
        /// <summary>
        /// Not stopped means "this player is detected". UpdateSensesYami counts it every frame,
        /// targets are set to 1 or losePlayerTime while the player is sensed, and
        /// IsDetectingAnyPlayer6thSense and GetAnyPlayerDetected6thSense only check whether it is
        /// stopped.
        /// </summary>
        public GARRINOTimer detectedTimer;
        /// <summary>
        /// Heartbeat intensity from 0 to 1. UpdateHeartBeat raises it 1 per second while the enemy
        /// is busy and lowers it 2 per second otherwise; the value is sent to the audio parameter.
        /// </summary>
        public float heartBeatFactor;
        /// <summary>
        /// Sixth-sense meter from 0 to 1. Update6thSenseVars raises it while the player stays in
        /// light or stands still, and drops it back to 0 at the moment it reaches 1 and reports a
        /// kill trigger.
        /// </summary>
        public float sixthSenseDetection;
        public float timeOutOfShadows;
        public float timeStill;
        /// <summary>
        /// Seconds of accumulated stillness, clamped to 0..maxTimeStill. Each frame adds deltaTime
        /// and removes three times the distance the player moved, so movement drains it quickly.
        /// </summary>
        public float stillChecker;
        /// <summary>
        /// Seconds this player has been in sight during a hunt. A throw happens once it passes
        /// kunaiOnSightTime. After a throw it is set to -3, so a negative value works as extra
        /// delay before the next throw.
        /// </summary>
        public float kunaiOnSightTimer;
        /// <summary>
        /// Whether this player's camera frustum contains the enemy. UpdateSensesYami refreshes it
        /// every 0.25 s and forces it false while the enemy is leaping.
        /// </summary>
        public bool seeingYami;
        /// <summary>
        /// Latches for the light, still and patience subtitles. Each is set when its comment plays
        /// and cleared when its value falls back below the threshold, so a comment plays once per
        /// crossing rather than every frame.
        /// </summary>
        public bool commentL;
        public bool commentS;
        public bool commentP;
        /// <summary>
        /// Tracks whether the heartbeat event is playing, so it is posted and stopped only on
        /// transitions. The event name is shared by all players' instances.
        /// </summary>
        public bool heartBeatSounding;

        /// <summary>
        /// Takes the owning controller (stored as yc) and the base perception record, then resets
        /// everything through Init.
        /// </summary>
        public YamiPlayerPerceptionData(YamiController ycont, EnemyDataScript.PlayerPerceptionData ppdata)
        {
            ppd = ppdata;
            yc = ycont;
            detectedTimer = new GARRINOTimer();
            Init();
        }

        /// <summary>
        /// Puts the per-player state back to a fresh attempt. The heartbeat event it stops is the
        /// shared one, so re-initialising any player silences it for all of them.
        /// </summary>
        public void Init()
        {
            detectedTimer.Stop(false);
            sixthSenseDetection = timeOutOfShadows = timeStill = 0f;
            stillChecker = 0f;
            seeingYami = false;
            kunaiOnSightTimer = 0f;
            commentL = commentS = commentP = false;
            heartBeatSounding = false;
            MonoSingleton<AudioManager>.instance.StopEvent("Misc/YamiHeartbeat");
        }

        /// <summary>
        /// Advances this player's meter by one frame and returns true exactly once each time it
        /// fills. Light branch with the default maxTimeOutOfShadows of 6: the first 1.8 s (30%) are
        /// grace, then the meter rises at 1/4.2 per second, so it fills after 6 s in total. Still
        /// branch with maxTimeStill of 10: stillChecker has to pass 3, then the meter rises at 1/7
        /// per second, filling after about 10 s of total stillness.
        /// </summary>
        public bool Update6thSenseVars()
        {
            // While any subtitle is on screen the whole meter is frozen: it neither rises nor
            // decays, and it cannot trigger.
            if (MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubtitle != null)
                return false;

            // The light branch applies when light sensing is on and the player's hiddenStatus is
            // none of the three shadow or invisible states.
            if (yc.sixthSenseLightEnabled && ppd.sController.hiddenStatus != ShadowSystemsController.HiddenStatus.INVISIBLE &&
                ppd.sController.hiddenStatus != ShadowSystemsController.HiddenStatus.SHADOWS_MAGIC && ppd.sController.hiddenStatus != ShadowSystemsController.HiddenStatus.SHADOWS_NATURAL)
            {
                timeOutOfShadows += Time.deltaTime;

                if (timeOutOfShadows > yc.maxTimeOutOfShadows * 0.3f)
                {
                    if (!commentL) { yc.YamiCommentSubtitle(SuspectTriggerTypes.YAMI_LIGHT); commentL = true; }
                    // Growth begins only after the 30% grace period, and the remaining 70% of
                    // maxTimeOutOfShadows is the time needed to go from empty to full.
                    sixthSenseDetection += Time.deltaTime / (yc.maxTimeOutOfShadows * 0.7f);
                }
                else commentL = false;

                // Stillness is reset while the player is lit, so time spent in light never counts
                // toward the still meter afterwards.
                stillChecker = 0f;
            }
            else if (yc.sixthSenseStillEnabled)
            {
                timeOutOfShadows = 0f;

                float lastStillCheckerValue = stillChecker;
                // playerSpeed is first a per-frame displacement times 3. For example, moving 0.1
                // units this frame removes 0.3 s from stillChecker, which outweighs the deltaTime
                // added at roughly 60 fps.
                float playerSpeed = Vector3.Distance(ppd.pController.transform.position, ppd.pController.posBefore) * 3f;
                stillChecker += Time.deltaTime;
                stillChecker -= playerSpeed;
                stillChecker = Mathf.Clamp(stillChecker, 0f, yc.maxTimeStill);
                // From here playerSpeed is per second, and it only scales the meter drain below.
                playerSpeed /= Time.deltaTime;

                if (stillChecker > yc.maxTimeStill * 0.3f)
                {
                    if (!commentS) { yc.YamiCommentSubtitle(SuspectTriggerTypes.YAMI_STILL); commentS = true; }

                    // The meter grows when stillChecker rose this frame or sits at its cap. If
                    // movement lowered it, the meter drains in proportion to speed, so the faster
                    // the player moves, the faster suspicion fades.
                    if (lastStillCheckerValue - stillChecker < 0f || stillChecker == yc.maxTimeStill)
                        sixthSenseDetection += Time.deltaTime / (yc.maxTimeStill * 0.7f);
                    else
                        sixthSenseDetection -= (Time.deltaTime / (yc.maxTimeStill * 0.7f)) * playerSpeed;
                }
                else
                {
                    // Below the 30% stillness threshold the meter drains at 0.5 per second and the
                    // still comment latch is cleared.
                    sixthSenseDetection -= Time.deltaTime * 0.5f;
                    commentS = false;
                }
            }
            else
            {
                // Neither sensing branch applies (the player is in shadows and still sensing is
                // off, or light sensing is off too), so both counters reset and the meter drains
                // at 2 per second: a full meter empties in 0.5 s.
                timeOutOfShadows = 0f;
                stillChecker = 0f;
                sixthSenseDetection -= Time.deltaTime * 2f;
            }

            sixthSenseDetection = Mathf.Clamp(sixthSenseDetection, 0f, 1f);

            // The patience comment plays when the meter first goes past half, and it can play
            // again after the meter drops back to 0.5 or below.
            if (sixthSenseDetection > 0.5f)
            {
                if (!commentP) { yc.YamiCommentSubtitle(SuspectTriggerTypes.YAMI_PATIENCE1); commentP = true; }
            }
            else commentP = false;

            // All players write to the same UI, so the scale shown is that of the last player
            // updated in the frame.
            if (yc.sixthSenseUI != null) 
                yc.sixthSenseUI.SetScale(sixthSenseDetection);

            // The exact comparison works because Mathf.Clamp returns exactly 1 for any larger
            // value.
            if (sixthSenseDetection == 1.0f)
            {
                sixthSenseDetection = 0f;
                yc.YamiCommentSubtitle(SuspectTriggerTypes.YAMI_PATIENCE2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called once per player per frame from BTSpecificUpdate. Starting from 0 with enable
        /// true, the factor reaches 0.7 after 0.7 s, and music ducking is added from then on. With
        /// enable false it falls 2 per second, so from 1 it stops the event after 0.5 s.
        /// </summary>
        public void UpdateHeartBeat(bool enable)
        {
            if (enable)
                heartBeatFactor += Time.deltaTime;
            else
                heartBeatFactor -= Time.deltaTime * 2f;

            heartBeatFactor = Mathf.Clamp(heartBeatFactor, 0f, 1f);

            if (heartBeatFactor > 0f)
            {
                if (!heartBeatSounding)
                {
                    MonoSingleton<AudioManager>.instance.PostEvent("Misc/YamiHeartbeat");
                    heartBeatSounding = true;
                }
                MonoSingleton<AudioManager>.instance.SetParameter("Misc/YamiHeartbeat", "Default", heartBeatFactor, MonoSingleton<AudioManager>.instance.gameObject);
                // The two checks are complementary: at 0.7 or above the ducking preset is added
                // every frame, and below 0.7 it is removed every frame while the heartbeat sounds.
                if (heartBeatFactor >= 0.7)
                {
                    MonoSingleton<AudioManager>.instance.AddPreset("DuckMusic");
                }
                if (heartBeatFactor < 0.7)
                {
                    MonoSingleton<AudioManager>.instance.RemovePreset("DuckMusic");
                }
            }
            else if (heartBeatSounding)
            {
                MonoSingleton<AudioManager>.instance.StopEvent("Misc/YamiHeartbeat");
                heartBeatSounding = false;
            }
        }
    }

    /// <summary>
    /// Stored in working memory as an int under "detectionState", so the behaviour tree reads these
    /// by numeric order. WANDERING is the default and the fallback whenever no player is detected.
    /// </summary>
    public enum YamiDetectionStates
    {
        WANDERING,
        HUNTING,
        APPROACHING
    }

    /// <summary>
    /// COUNT is the sentinel after the last real attack.
    /// </summary>
    public enum YAMI_ATTACKS
    {
        SHADOW_KAME,
        COUNT
    }

    [Header("Fight Process ====================")]
    public bool bossFightStarted;
    /// <summary>
    /// Number of hits taken, capped at 3 by HitReceived. At exactly 3, sensing, speed and the
    /// behaviour switch to the last-hit routine.
    /// </summary>
    public int numOfHits;
    /// <summary>
    /// Last-hit sub-phase. Init sets 0, BTLastHitUpdate handles -1 (start rising), -2 (waiting to
    /// reach the middle anchor) and 1 (active), and each frame it is read back from working memory
    /// so tree nodes can change it.
    /// </summary>
    public int lastHitPhase;
    /// <summary>
    /// Each shadow technique counts once. A repeat makes the enemy comment and flee, except that
    /// Shinen and kunai hits count again while the "blinded" flag is set.
    /// </summary>
    public bool hitShinen, hitKurosuna, hitKurosunaSakkaku, hitKunai;
    public bool fooledBySakkaku;

    [Header("Detection")]
    public YamiDetectionStates detectionState;
    public List<YamiPlayerPerceptionData> yppds;
    /// <summary>
    /// Must hold the same records as yppds; PopulatePlayers clears and refills both together.
    /// Lookups by a perception record not added there would throw KeyNotFoundException.
    /// </summary>
    public Dictionary<EnemyDataScript.PlayerPerceptionData, YamiPlayerPerceptionData> yppdsD;
    /// <summary>
    /// Target given to a player's detectedTimer while they are seen during a hunt or approach. The
    /// approach also ends once the counter falls 2 below it.
    /// </summary>
    public float losePlayerTime;
    /// <summary>
    /// Throttles the camera frustum sphere casts for seeingYami to one pass every 0.25 s.
    /// </summary>
    private GARRINOTimer updateInPlayerSightTimer;

    /// <summary>
    /// During the last hit the enemy keeps targeting this player for as long as they are sensed,
    /// rather than picking a random detected player each frame.
    /// </summary>
    public EnemyDataScript.PlayerPerceptionData lastHitTargetPlayer;

    private SixthSenseUI sixthSenseUI;

    [Header("Navigation")]
    public YamiNavPoint currentNavPoint;
    /// <summary>
    /// covered is true while within 1 unit of currentNavPoint (squared distance under 1). leaping
    /// is true from Leap until the move tween calls CompleteLeap.
    /// </summary>
    public bool covered, leaping;
    public float wanderLTCurrentRadius;
    public Vector3 wanderLookTarget;
    public YamiNavPoint wanderNavTarget;
    public Vector3 huntLookTarget;
    /// <summary>
    /// Set when an approach leap lands: true when the enemy ended up on floor 0. On higher floors
    /// the enemy rotates toward the target and the kunai timer keeps running.
    /// </summary>
    public bool approachTypeIsFloor;

    [Header("BT funtionalities")]
    public float wanderTimer;
    public int wanderChanges, currentWanderChange;
    public float huntTimer;
    /// <summary>
    /// huntEndTimer counts unseen time near the hunt target; after huntEndTime the hunt ends.
    /// huntPatienceTimer starts at huntPatienceTime in Init and is compared with 0 when choosing to
    /// approach.
    /// </summary>
    public float huntEndTimer, huntPatienceTimer;
    EnemyDataScript.PlayerPerceptionData huntedPlayer;
    public float approachTimer;
    /// <summary>
    /// Failed searches for a position behind the hunted player. On reaching maxApproachPlayerTries
    /// the enemy comments, resets the count and either throws a kunai or goes for the kill.
    /// </summary>
    public int approachPlayerTries;
    /// <summary>
    /// Once set by Discovered, further Discovered calls are ignored until discoveredCooldownTime
    /// has passed.
    /// </summary>
    public GARRINOTimer discoveredCooldownTimer;

    [Header("Last Hit")]
    public float lastHitTimer;
    /// <summary>
    /// Heights of the low, middle and high last-hit anchors, read in Init. UpdateLastHitPos uses
    /// them as the vertical bands it moves within.
    /// </summary>
    public float minY, midY, maxY;
    public Vector3 LH_desiredPos;
    public float LH_currentSpeed;
    public GARRINOTimer turnTimer, areaAttackTimer;
    public YamiAreaAttackController areaAttackC;
    /// <summary>
    /// distFromMidPos is refreshed each phase-1 frame. CanBeKilledLastHit requires it to be 2 or
    /// less, and a value above 1 starts the drift back to the middle.
    /// </summary>
    public float LH_timeSinceLastSeen, LH_timeAwayFromMid, distFromMidPos;
    public bool lastHitHintTriggered;

    [Header("Shadow Powers Logic")]
    public bool hidden;
    public Light feetShadowOrb;
    public GameObject yamiShinnenGO;
    public float shinnenTimer;
    public List<YamiShinnenController> createdShinnens;
    [HideInInspector]
    public Vector3 shinnenPos;
    public GameObject yamiKunaiGO;
    public PlayerController kunaiTarget;

    [Header("Shadow Visuals")]
    public float shadowTrailDiffDistSqr;
    private Vector3 lastShadowTrailPos;
    public GameObject shadowLeapFxGO;
    public ShadowLeapController_particles shadowLeapFx;
    public InstantiatorScript shieldInstantiator;
    public GameObject ShadowOrbGO;
    public GameObject HandCharge;
    public GameObject HandChargeSmall;
    public GameObject Attack2Particles;
    public GameObject FXEnv;
    public GameObject shadowkame;
    public GameObject shadowkameMini;
    public GameObject shadowkameMiniFail;
    public GameObject Yami;
    public GameObject FinalExplo;
    public Transform hand, hand2;
    public GameObject tateryu;
    public GameObject ImpactBanana;
    public GameObject ondaSombria;
    public GameObject powersYami;
    public GameObject kunaiFly;
    public GameObject kunaiCreation;
    public GameObject kunaiCreation_2;
    public GameObject ffatuo;
    public GameObject LeapTrail;
    public GameObject DustOnLanding;
    public GameObject ShadowHand;
    public GameObject AragamiAura;
    public bool withhand;
    public GameObject YamikillUparticles;
    public Transform kunaiCinematicTransform;
    public GameObject expansiveWave;
    public GameObject ParticlesCine;
    /// <summary>
    /// Forces one flee on the first master update after StartManually.
    /// </summary>
    public bool firstFlee;
    public int numOfHuntPoints;
    public List<YamiNavPoint> huntNavPoints;
    public Transform eyesStand;
    public Transform eyesCrouched;
    public GameObject sixthSenseUIPrefab;

    /// <summary>
    /// Full time to fill the sixth-sense meter in light or while still; 30% of each is grace before
    /// the meter moves.
    /// </summary>
    public float maxTimeOutOfShadows = 6f;
    public float maxTimeStill = 10f;
    public bool sixthSenseLightEnabled = true;
    public bool sixthSenseStillEnabled = true;

    /// <summary>
    /// Leaps last distance / leapSpeed seconds, capped at 1 s: 6 units takes 0.4 s, and anything
    /// beyond 15 units takes 1 s.
    /// </summary>
    public float leapSpeed = 15f;
    /// <summary>
    /// Range for cover-to-cover leaps and for the hunt's "close enough" checks. A hunted player
    /// beyond it makes the enemy ask for a new cover.
    /// </summary>
    public float leapDistMax = 20f;
    public float wanderLTMaxRadius = 10f;
    public float wanderLTTimeMax = 10f;
    public float wanderLTTimeMin = 6f;
    /// <summary>
    /// huntTime is the wait at cover before trying to approach. huntEndTime is how long the hunted
    /// player can stay unseen before the hunt ends.
    /// </summary>
    public float huntTime = 10f;
    public float huntEndTime = 5f;
    public float huntPatienceTime = 5f;
    /// <summary>
    /// Seconds of continuous sight during a hunt before a kunai throw is attempted.
    /// </summary>
    public float kunaiOnSightTime = 3f;
    public float approachTime = 3f;
    /// <summary>
    /// Number of failed approach searches before the enemy gives up waiting and throws or attacks.
    /// </summary>
    public int maxApproachPlayerTries = 5;
    public float discoveredCooldownTime = 1.5f;
    public float LH_rotSpeed = 50f;
    public float lastHitHintTime = 60f;
    public float shinnenCooldown = 20f;
    public int maxShinnens = 4;

    /// <summary>
    /// Set by KillAragamiCoroutine. While true, CompleteLeap leaves the character controller
    /// disabled.
    /// </summary>
    public bool killing;

    /// <summary>
    /// Reused scratch lists, so GetPosBehindPlayer and SetWanderPoint do not allocate new lists
    /// each call.
    /// </summary>
    private List<Vector3> v3list, v3list2;
    private List<YamiNavPoint> navPoints;

    [Header("Misc")]
    public float areaAttackRadius = 6f;

    [Header("Debug")]
    public bool showCurrentNavPoint;
    public bool showWanderPoints;
    public bool showHuntLookPoint;
    public bool showHuntPoints;
    public bool showSixhSenseTextUI;
    public bool printYamiMessages;
    public bool stayStillDbg;
    /// <summary>
    /// When true the sixth-sense meter still fills and resets, but its kill trigger is ignored.
    /// </summary>
    public bool disableSixthSenseKill;

    /// <summary>
    /// Eight directions around a player, from straight behind through the sides to straight ahead.
    /// KillAragami scales each by 1.1 in the player's local space to test kill positions.
    /// </summary>
    private readonly Vector3[] teleportCastDirections = new Vector3[]
    {
        Vector3.back, (Vector3.back + Vector3.left).normalized, (Vector3.back + Vector3.right).normalized, Vector3.right, Vector3.left, (Vector3.forward + Vector3.right).normalized, (Vector3.forward + Vector3.left).normalized, Vector3.forward
    };

    public static float GetAttackFloat(YAMI_ATTACKS ya) { return (float)ya / ((float)YAMI_ATTACKS.COUNT - 1.0f); }

    /// <summary>
    /// Registers itself in working memory as "yc" so tree nodes can reach the controller, and
    /// creates the scratch lists.
    /// </summary>
    public override void AwakeManually()
    {
        base.AwakeManually();

        eds.AI.WorkingMemory.SetItem<YamiController>("yc", this);
        detectionState = YamiDetectionStates.WANDERING;
        updateInPlayerSightTimer = new GARRINOTimer(0.25f);
        // The foot orb starts dark. UpdateManually only starts fades from the exact values 0 and
        // 8, so it depends on this start value.
        feetShadowOrb.intensity = 0f;
        v3list = new List<Vector3>();
        v3list2 = new List<Vector3>();
        navPoints = new List<YamiNavPoint>();
    }
    void Start()
    {
        // Resets the global blend that ChangeTexture tweens, so every scene starts with the
        // default texture.
        Shader.SetGlobalFloat("_BlendYami", 0f);
    }
    /// <summary>
    /// Has to run before Init: Init clears createdShinnens and stops turnTimer and areaAttackTimer,
    /// all of which are created here.
    /// </summary>
    public override void StartManually()
    {
        base.StartManually();

        eds.playgroundId = 1;

        ParticlesCine = GameObject.Find("ParticlesCine");
        if (!ParticlesCine)
        {
            Debug.LogError("ParticlesCine must exist in the scene!");
        }

        firstFlee = false;

        shinnenTimer = shinnenCooldown;
        createdShinnens = new List<YamiShinnenController>();
        discoveredCooldownTimer = new GARRINOTimer();
        // The area-attack controller sits on the shield instantiator's object and stays inactive
        // until last-hit phase -1 turns it on.
        areaAttackC = shieldInstantiator.go.GetComponent<YamiAreaAttackController>();
        areaAttackC.gameObject.SetActive(false);
        turnTimer = new GARRINOTimer();
        areaAttackTimer = new GARRINOTimer();

        eds.enemyType = EnemyTypes.Yami;

        InstantiateUI();
    }
    /// <summary>
    /// Rebuilds the per-player data for each entry of eds.playerPerception, with matching indices
    /// in yppds. The dictionary Add throws if the same record appears twice.
    /// </summary>
    public void PopulatePlayers()
    {
        if (yppds == null)
            yppds = new List<YamiPlayerPerceptionData>();
        if (yppdsD == null)
            yppdsD = new Dictionary<EnemyDataScript.PlayerPerceptionData, YamiPlayerPerceptionData>();

        yppds.Clear();
        yppdsD.Clear();

        for (int i = 0; i < eds.playerPerception.Count; i++)
        {
            yppds.Add(new YamiPlayerPerceptionData(this, eds.playerPerception[i]));
            yppdsD.Add(eds.playerPerception[i], yppds[i]);
        }
    }
    /// <summary>
    /// Resets the enemy for a new attempt. At three hits only the last-hit phase and timers reset,
    /// so the fight resumes in the final phase. Otherwise all hit progress is cleared.
    /// </summary>
    public override void Init()
    {
        base.Init();

        enabled = true;
        detectionState = YamiDetectionStates.WANDERING;

        for (int i = 0; i < yppds.Count; i++)
        {
            yppds[i].Init();
        }

        covered = false;
        hidden = false;
        leaping = false;
        killing = false;

        boneEyes.rotation = eyesStand.rotation;

        // Keeps numOfHits at 3 so a retry after dying in the final phase does not replay the
        // earlier phases.
        if (numOfHits == 3)
        {
            lastHitPhase = 0;

            turnTimer.Stop(false);
            areaAttackTimer.Stop(false);

            if (lastHitTimer < lastHitHintTime - 10f)
                lastHitTimer = lastHitHintTime - 10f;
        }
        else
        {
            numOfHits = 0;
            lastHitPhase = 0;

            hitShinen = hitKurosuna = hitKurosunaSakkaku = hitKunai = fooledBySakkaku = false;
            lastHitTimer = 0f;
        }

        // Written immediately so the tree sees the reset phase before the next UpdateManually
        // syncs it again.
        eds.AI.WorkingMemory.SetItem<int>("lastHitPhase", lastHitPhase);

        //si el jefe no ha empezado, desactivamos BT
        if (!bossFightStarted)
        {
            eds.DisableBT();
        }

        wanderLookTarget = Vector3.zero;
        wanderNavTarget = null;
        huntLookTarget = Vector3.zero;
        huntedPlayer = null;
        lastHitTargetPlayer = null;

        currentWanderChange = -1;
        huntTimer = 0f;
        huntEndTimer = 0f;
        huntPatienceTimer = huntPatienceTime;
        approachTimer = 0f;
        approachPlayerTries = 0;
        wanderLTCurrentRadius = wanderLTMaxRadius;

        lastHitHintTriggered = false;

        // The anchor heights come from the fight singleton each Init, so they follow any movement
        // of the anchor objects between attempts.
        minY = MonoSingleton<YamiBossFight>.instance.lastHitPosLowGO.transform.position.y;
        midY = MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.position.y;
        maxY = MonoSingleton<YamiBossFight>.instance.lastHitPosHighGO.transform.position.y;

        LH_timeSinceLastSeen = 0f;
        LH_timeAwayFromMid = 0f;

        eds.AI.Mind.AIInit();

        createdShinnens.Clear();
        eds.animator.SetInteger("LookAround", 0);

        // The reference is cleared so the next Leap or LeapCinematic creates a fresh effect
        // object.
        if (shadowLeapFx)
            Destroy(shadowLeapFx);
        shadowLeapFx = null;

        if (sixthSenseUI != null) sixthSenseUI.Init();
        // Cancels a pending CompleteLeapCinematic and any running coroutine started here (hit
        // dialog, delayed kill check, kill sequence), so none of them fires into the new attempt.
        CancelInvoke();
        StopAllCoroutines();

        if (gm.MultiAndNonMaster())
            eds.GetNetCharacter().EnableTransformSync();
    }
    public override void InitWeapon()
    {
        base.InitWeapon();
    }
    /// <summary>
    /// Seeds every working-memory key the tree reads with a neutral value, so the first reads start
    /// from known state. wanderWait starts at the shortest wander wait.
    /// </summary>
    public override void InitAIVariables()
    {
        base.InitAIVariables();

        eds.AI.WorkingMemory.SetItem("changeCover", false);
        eds.AI.WorkingMemory.SetItem("createShinnen", false);
        eds.AI.WorkingMemory.SetItem("flee", false);
        eds.AI.WorkingMemory.SetItem("hasToAttack1", false);
        eds.AI.WorkingMemory.SetItem("hasToAttack2", false);
        eds.AI.WorkingMemory.SetItem("huntLookTarget", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<EnemyDataScript.PlayerPerceptionData>("killAragami", null);
        eds.AI.WorkingMemory.SetItem("lastHitPhase", lastHitPhase);
        eds.AI.WorkingMemory.SetItem("leapFirst", false);
        eds.AI.WorkingMemory.SetItem("leapLast", false);
        eds.AI.WorkingMemory.SetItem("leapMid", false);
        eds.AI.WorkingMemory.SetItem("moveToNext", false);
        eds.AI.WorkingMemory.SetItem("numOfHits", numOfHits);
        eds.AI.WorkingMemory.SetItem("shinnenPos", Vector3.zero);
        eds.AI.WorkingMemory.SetItem("shocked", false);
        eds.AI.WorkingMemory.SetItem("shockTime", 0f);
        eds.AI.WorkingMemory.SetItem("throwKunai", false);
        eds.AI.WorkingMemory.SetItem("wanderChanges", 0);
        eds.AI.WorkingMemory.SetItem("wanderWait", wanderLTTimeMin);
    }
    public override void DropWeapon()
    {
        base.DropWeapon();
    }
    /// <summary>
    /// Clears the attack, kill and blinded animator triggers so a trigger set before a reset does
    /// not fire afterwards.
    /// </summary>
    public override void ResetTriggers()
    {
        base.ResetTriggers();
        animator.ResetTrigger("Attack1");
        animator.ResetTrigger("Attack2");
        animator.ResetTrigger("KillAragami");
        animator.ResetTrigger("BlindedStart");
        animator.ResetTrigger("BlindedStart");
    }
    /// <summary>
    /// Puts the enemy at a fixed spot facing 180 degrees after the fight has started.
    /// SetStateToVisible runs before Init because Init clears hidden directly, and after that
    /// SetStateToVisible would return early and leave the invisible shader on. Outside the final
    /// phase the enemy flees straight away.
    /// </summary>
    public void Reset()
    {
        if (!bossFightStarted)
            return;

        transform.position = new Vector3(0f, 0f, 9f);
        transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        SetStateToVisible();

        Init();
        if (numOfHits != 3)
            Flee();
    }

    /// <summary>
    /// Creates one sixth-sense UI per enemy, named after its GameObject and parented to the game
    /// canvas. The null check stops repeated StartManually calls from creating duplicates; without
    /// a prefab nothing happens, and without a canvas an error is logged.
    /// </summary>
    private void InstantiateUI()
    {
        if (sixthSenseUIPrefab)
        {
            GameObject Canvas = MonoSingleton<GameManager>.instance.GetCanvasGame();

            if (Canvas)
            {
                if (sixthSenseUI == null)
                {
                    GameObject go = Instantiate(sixthSenseUIPrefab) as GameObject;
                    go.name = gameObject.name;
                    sixthSenseUI = go.GetComponent<SixthSenseUI>();
                    sixthSenseUI.enemyC = this;
                    go.transform.SetParent(Canvas.transform);
                    go.SetActive(true);
                }
            }
            else Debug.LogError("There's no Canvas object in the Scene! Stop and create it!");
        }
    }

    void OnEnable()
    {
    }
    void OnDisable()
    {
    }

    /// <summary>
    /// Restarts the animator and turns the character controller back on, since leaps and kills
    /// switch it off.
    /// </summary>
    public override void OnBTEnabled()
    {
        GetComponent<Animator>().SetTrigger("Reset");
        eds.characterController.enabled = true;
    }
    public override void OnBTDisabled()
    {
        base.OnBTDisabled();
    }

    /// <summary>
    /// Requires vulnerability first. In the final phase the stricter last-hit rules decide;
    /// otherwise any vulnerable moment is a valid kill.
    /// </summary>
    public override bool CanBeKilled()
    {
        if (!eds.isVulnerable)
            return false;
        else if (numOfHits == 3)
            return CanBeKilledLastHit();
        else
            return true;
    }

    /// <summary>
    /// Non-master clients use the flag replicated by the network object. The master allows the kill
    /// only while the area attack is idle, the enemy is within 2 units of the middle anchor, and no
    /// player's detection timer is running.
    /// </summary>
    public bool CanBeKilledLastHit()
    {
        if (gm.MultiAndNonMaster())
        {
            return (eds.GetNetworkEnemy() as NetworkYami).canbeKilledRemote;
        }
        return (!areaAttackC.IsAttacking() && distFromMidPos <= 2f && !IsDetectingAnyPlayer6thSense());
    }

    /// <summary>
    /// Ignored in the final phase. The two Kurosuna variants blind instead of counting as a hit,
    /// and while blinded a second Shinen or kunai still counts. For example: Shinen hits (1),
    /// Kurosuna blinds, then Shinen again hits (2) because "blinded" is true.
    /// </summary>
    public override void ShadowTechniqueReceived(ShadowTechniques st, bool upgraded = false)
    {
        if (numOfHits == 3)
            return;

        switch (st)
        {
            case ShadowTechniques.SHINEN:

                // A repeat Shinen counts only while blinded; otherwise the enemy comments and
                // flees.
                if (!hitShinen || eds.AI.WorkingMemory.GetItem<bool>("blinded"))
                {
                    HitReceived();
                    hitShinen = true;
                }
                else
                {
                    YamiCommentSubtitle(SuspectTriggerTypes.YAMI_ST_AGAIN);
                    Flee();
                }
                break;
            case ShadowTechniques.KUROSUNA:

                if (!hitKurosuna)
                {
                    hitKurosuna = true;
                    SetStateToVisible();
                    eds.ResetBT();
                    // The blinded flag also makes UpdateSensesYami clear all perception and skip
                    // detection until the tree clears it.
                    eds.AI.WorkingMemory.SetItem<bool>("blinded", true);
                    animator.SetTrigger("BlindedStart");
                    Debug.Log("Yami: Aaaarhg!! My eeeeeyes!!");
                }
                else
                {
                    YamiCommentSubtitle(SuspectTriggerTypes.YAMI_ST_AGAIN);
                    Flee();
                }
                break;
            case ShadowTechniques.KUROSUNA_SAKKAKU:

                if (!hitKurosunaSakkaku)
                {
                    hitKurosunaSakkaku = true;
                    SetStateToVisible();
                    eds.ResetBT();
                    eds.AI.WorkingMemory.SetItem<bool>("blinded", true);
                    animator.SetTrigger("BlindedStart");
                    Debug.Log("Yami: Aaaarhg!! My eeeeeyes!!");
                }
                else
                {
                    YamiCommentSubtitle(SuspectTriggerTypes.YAMI_ST_AGAIN);
                    Flee();
                }
                break;
            case ShadowTechniques.KUNAI:

                if (!hitKunai || eds.AI.WorkingMemory.GetItem<bool>("blinded"))
                {
                    hitKunai = true;
                    HitReceived();
                    // Releases the wait that NotifyKunai set, once the kunai has landed.
                    eds.AI.WorkingMemory.SetItem<bool>("waitForKunai", false);
                }
                else
                {
                    YamiCommentSubtitle(SuspectTriggerTypes.YAMI_ST_AGAIN);
                    Flee();
                }
                break;
        }
    }

    /// <summary>
    /// On an incoming kunai, unless one has already hit, the tree restarts with "waitForKunai" set
    /// so it can react to the projectile.
    /// </summary>
    public void NotifyKunai()
    {
        if (hitKunai)
            return;
        else
        {
            eds.ResetBT();
            eds.AI.WorkingMemory.SetItem<bool>("waitForKunai", true);
        }
    }

    /// <summary>
    /// Counts a hit, capped at 3. The third hit restarts the tree, stops any rotation tween and
    /// sends the enemy to the last-hit ground position; earlier hits make it flee. The tree is
    /// enabled either way, and a hit dialog is scheduled 2 s later.
    /// </summary>
    public void HitReceived()
    {
        if (numOfHits < 3)
            numOfHits++;

        if (numOfHits == 3)
        {
            eds.ResetBT();
            DOTween.Kill("YamiRotation");
            eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", MonoSingleton<YamiBossFight>.instance.lastHitPosGround);
        }
        else Flee();

        eds.EnableBT();

        // The hit count is passed by value, so a later hit during the 2 s delay does not change
        // which dialog plays.
        StartCoroutine(TriggerHitConversation(numOfHits, 2f));
    }

    /// <summary>
    /// Plays the line for the first or second hit; any other count plays the third line.
    /// </summary>
    private IEnumerator TriggerHitConversation(int numOfHit, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (numOfHit == 1)
            MonoSingleton<GameManager>.instance.LaunchDialog("F/22", SubtitleScript.subPriority.YAMIKO_COMMENT, overwrite: true);
        else if (numOfHit == 2)
            MonoSingleton<GameManager>.instance.LaunchDialog("F/23", SubtitleScript.subPriority.YAMIKO_COMMENT, overwrite: true);
        else
            MonoSingleton<GameManager>.instance.LaunchDialog("F/24", SubtitleScript.subPriority.YAMIKO_COMMENT, overwrite: true);
    }

    /// <summary>
    /// The master forwards the comment to the other clients and also plays it locally. The
    /// conversation is looked up by the numeric value of the trigger type.
    /// </summary>
    [PunRPC]
    public void YamiCommentSubtitle(SuspectTriggerTypes type)
    {
        if (gm.MultiAndMaster())
        {
            pView.RPC("YamiCommentSubtitle", PhotonTargets.Others, type);
        }

        SubtitleScript subtitleScript = MonoSingleton<GameManager>.instance.GetSubtitleScript();
        ConversationSet conversationSet = gm.conversationsDatabase.GetItemByCateogry(ConversationSet.Conversation_Category.Enemies);
        ConversationData conversationData = conversationSet.GetConversation((int)type);
        ConversationData.D_Line line = conversationData.GetRandomLine();
        // The speech particles play even when no line is found.
        TriggerParticlesNoiseSpeech();
        if (line != null)
        {
            subtitleScript.AddLine(line, SubtitleScript.subPriority.YAMIKO_COMMENT, true, false, gameObject);
        }
        else
        {
            Debug.LogError("Error! Yami Conversation line not found!");
        }
    }

    /// <summary>
    /// Order matters here: perception is refreshed before BTSpecificUpdate so the hunt and approach
    /// logic reads this frame's data, and the hit and phase values are written to memory after
    /// BTSpecificUpdate so the tree sees any phase change made in it.
    /// </summary>
    public override bool UpdateManually()
    {
        if (!base.UpdateManually())
            return false;

        if (gm.MultiAndNonMaster())
        {
            UpdateNonMaster();
            return false;
        }

        // The first master update always starts with a flee, so the fight opens with the enemy
        // moving away.
        if (!firstFlee)
        {
            Flee();
            firstFlee = true;
        }

        if (currentNavPoint != null)
        {
            if ((currentNavPoint.transform.position - transform.position).sqrMagnitude < 1f)
                covered = true;
            else
                covered = false;
        }

        UpdateSensesYami();
        BTSpecificUpdate();

        // BTLastHitUpdate may have moved lastHitPhase (for example -1 to -2), so it is written
        // back after the update.
        eds.AI.WorkingMemory.SetItem<int>("numOfHits", numOfHits);
        eds.AI.WorkingMemory.SetItem<int>("lastHitPhase", lastHitPhase);

        discoveredCooldownTimer.Count();

        //Shadow Visual
        if (leaping)
        {
            // Fades start only from the exact end values 0 or 8, so a tween already running is not
            // restarted each frame. The orb goes dark during leaps, glows while hidden and fades
            // when visible.
            if (feetShadowOrb.intensity == 8f)
                feetShadowOrb.DOIntensity(0f, 0.1f);
        }
        else if (hidden)
        {
            if (feetShadowOrb.intensity == 0f)
                feetShadowOrb.DOIntensity(8f, 1f);

            UpdateShadowTrail();
        }
        else
        {
            if (feetShadowOrb.intensity == 8f)
                feetShadowOrb.DOIntensity(0f, 0.5f);
        }

        // Once markedTime reaches 10, the mark is removed.
        if(markedTime >= 10f)
        {
            EnableMarked(false);
        }


        return true;
    }

    /// <summary>
    /// Non-master clients do no sensing or decisions; they only keep animation and collision active
    /// when not leaping.
    /// </summary>
    public void UpdateNonMaster()
    {
        if (!leaping)
        {
            animator.enabled = true;
            characterController.enabled = true;
        }
    }

    /// <summary>
    /// Updates what this Yami perceives of every player
    /// </summary>
    private void UpdateSensesYami()
    {
        // While dying or blinded all perception is wiped and the rest of the sensing (detection,
        // sixth sense, touch flee) is skipped for this frame.
        if (eds.AI.WorkingMemory.GetItem<bool>("hasToDie") || eds.AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            eds.CancelReflexMode();
            eds.StopChase();
            eds.ClearPlayerPerceptionData(true);
            eds.UpdateCachedPlayerPerceptionData();
            return;
        }
        else if (!eds.IsAnyPlayerAlive())
        {
            eds.CancelReflexMode();
            eds.StopChase();
            eds.ClearPlayerPerceptionData(true);
            eds.UpdateCachedPlayerPerceptionData();

            if (eds.event_playerKilled) eds.EventPlayerDead();
            return;
        }

        // Sensed flags are cleared, then UpdatePlayersInSight sets them again for this frame.
        eds.ClearPlayerPerceptionSensed();

        UpdatePlayersInSight();

        // The closest player in the ALERT zone counts as seen, and the closest in the NOTICE zone
        // as sensed. The state machine below uses these two.
        EnemyDataScript.PlayerPerceptionData closestPlayerSeen = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.ALERT);
        EnemyDataScript.PlayerPerceptionData closestPlayerSensed = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.NOTICE);

        #region 6th Sense logic
        //get the 6th sense health values too (considered seen)
        for (int k = 0; k < yppds.Count; k++)
        {
            yppds[k].detectedTimer.Count();
        }

        // In the final phase the enemy sticks to its current target while that player is sensed;
        // otherwise it picks one detected player at random each frame.
        EnemyDataScript.PlayerPerceptionData detected = null;
        if (lastHitTargetPlayer != null && lastHitTargetPlayer.isBeingSensed)
        {
            detected = lastHitTargetPlayer;
        }
        else
        {
            detected = GetAnyPlayerDetected6thSense();
        }

        // With no running detection timer the state drops to WANDERING, even in the middle of a
        // hunt or approach. This is how a hunt ends once all timers have stopped.
        if (detected == null)
            detectionState = YamiDetectionStates.WANDERING;

        #endregion

        // In the final phase every sensed player's detection timer is topped to 1 and attention
        // stays at ALERT, whatever the detection state.
        if (numOfHits == 3)
        {
            if (detected != null)
            {
                lastHitTargetPlayer = detected;
                eds.targetChasePlayer = detected.player.transform.position;
                eds.lastPointSensed = detected.player.transform.position;
                eds.AI.WorkingMemory.SetItem<bool>("playerSeen", true);
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);

                //get direction correctly (180 degrees error considering that the forward is the other way around)
                eds.lastPlayerDir = detected.pController.direction;
                eds.lastPlayerDir.Normalize();
                // Movement vector used to lead kunai throws: unit direction times
                // min(controllerSpeed, 1) times speed. For example, controllerSpeed 0.5 and speed
                // 6 give length 3.
                eds.lastPlayerDir *= Mathf.Clamp(detected.pController.controllerSpeed, 0f, 1f) * detected.pController.speed;
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

                eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 2f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN);
            }
            for (int k = 0; k < eds.playerPerception.Count; k++)
            {
                if (eds.playerPerception[k].isBeingSensed)
                {
                    yppdsD[eds.playerPerception[k]].detectedTimer.SetTarget(1f);
                }
            }
            eds.attentionDegree = EnemyDataScript.AttentionDegrees.ALERT;
        }
        else if (detectionState == YamiDetectionStates.HUNTING || detectionState == YamiDetectionStates.APPROACHING)
        {
            //hunt & approach behaviour
            if (closestPlayerSensed != null)
            {
                // While hunting or approaching, the closest sensed player becomes the chase target
                // and hunt target each frame, and each seen player keeps their detection alive and
                // builds up the kunai timer.
                EnemyDataScript.PlayerPerceptionData ppd = closestPlayerSensed;

                eds.targetChasePlayer = ppd.player.transform.position;
                eds.lastPointSensed = ppd.player.transform.position;
                eds.AI.WorkingMemory.SetItem<bool>("playerSeen", true);
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);

                //get direction correctly (180 degrees error considering that the forward is the other way around)
                eds.lastPlayerDir = ppd.pController.direction;
                eds.lastPlayerDir.Normalize();
                eds.lastPlayerDir *= Mathf.Clamp(ppd.pController.controllerSpeed, 0f, 1f) * ppd.pController.speed;
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

                SetHuntTarget(closestPlayerSensed);

                eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 1f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN);

                for (int k = 0; k < eds.playerPerception.Count; k++)
                {
                    if (eds.playerPerception[k].isBeingSeen)
                    {
                        // Keeps this seen player's detection running for losePlayerTime.
                        yppdsD[eds.playerPerception[k]].detectedTimer.SetTarget(losePlayerTime);

                        // During a leap the kunai timers of seen players neither grow nor decay.
                        if (leaping) continue;

                        //approach behaviour - kunai behind cover
                        if (detectionState == YamiDetectionStates.HUNTING ||
                            (detectionState == YamiDetectionStates.APPROACHING && !approachTypeIsFloor))
                        {
                            // The timer grows while hunting, or while approaching from a high
                            // spot. On a floor approach it decays instead.
                            yppdsD[eds.playerPerception[k]].kunaiOnSightTimer += Time.deltaTime;

                            if (yppdsD[eds.playerPerception[k]].kunaiOnSightTimer > kunaiOnSightTime
                                && TryToThrowKunai(eds.playerPerception[k]))
                            {
                                eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);
                                // After a throw the timer drops to -3, so a second throw at the
                                // same player needs 6 s more of sight (from -3 up past 3 with the
                                // default kunaiOnSightTime).
                                yppdsD[eds.playerPerception[k]].kunaiOnSightTimer = -3f;
                                // Only one throw is set up per frame; the timers of later players
                                // are left unchanged this frame.
                                break;
                            }
                        }
                        else
                        {
                            yppdsD[eds.playerPerception[k]].kunaiOnSightTimer -= Time.deltaTime * 2f;
                        }
                    }
                    else
                    {
                        yppdsD[eds.playerPerception[k]].kunaiOnSightTimer -= Time.deltaTime * 2f;
                    }
                }
            }

            // The suspicion timer drains while hunting, so a later return to wandering starts with
            // less built up.
            eds.suspectZoneTimer -= Time.deltaTime;
            if (eds.suspectZoneTimer < 0f) eds.suspectZoneTimer = 0f;
            eds.attentionDegree = EnemyDataScript.AttentionDegrees.ALERT;
        }
        else
        {
            // While wandering, a seen player starts the hunt at once with a comment. A sensed
            // player builds the suspicion timer until it passes suspectZoneTime2 and then starts
            // the hunt. With nobody sensed the timer drains to 0.
            if (closestPlayerSeen != null)
            {
                eds.lastPointSensed = closestPlayerSeen.player.transform.position;
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);

                //get direction correctly (180 degrees error considering that the forward is the other way around)
                eds.lastPlayerDir = closestPlayerSeen.pController.direction;
                eds.lastPlayerDir.Normalize();
                eds.lastPlayerDir *= Mathf.Clamp(closestPlayerSeen.pController.controllerSpeed, 0f, 1f) * closestPlayerSeen.pController.speed;
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

                eds.perceptionInterface.AlertEvent();

                detectionState = YamiDetectionStates.HUNTING;
                SetHuntTarget(closestPlayerSeen);

                for (int k = 0; k < eds.playerPerception.Count; k++)
                {
                    if (eds.playerPerception[k].isBeingSensed)
                    {
                        yppdsD[eds.playerPerception[k]].detectedTimer.SetTarget(1f);
                    }
                }

                YamiCommentSubtitle(SuspectTriggerTypes.YAMI_PLAYER_SEEN);
            }

            //closestPlayerSensed != null
            else if (closestPlayerSensed != null)
            {
                eds.lastPointSensed = closestPlayerSensed.player.transform.position;
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);

                //get direction correctly (180 degrees error considering that the forward is the other way around)
                eds.lastPlayerDir = closestPlayerSensed.pController.direction;
                eds.lastPlayerDir.Normalize();
                eds.lastPlayerDir *= Mathf.Clamp(closestPlayerSensed.pController.controllerSpeed, 0f, 1f) * closestPlayerSensed.pController.speed;
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

                eds.suspectZoneTimer += Time.deltaTime;

                // The hunt starts only after the suspicion timer passes suspectZoneTime2, so a
                // brief sensing does not alert the enemy.
                if (eds.suspectZoneTimer > eds.suspectZoneTime2)
                {
                    detectionState = YamiDetectionStates.HUNTING;
                    eds.perceptionInterface.AlertEvent();

                    SetHuntTarget(closestPlayerSensed);

                    for (int k = 0; k < eds.playerPerception.Count; k++)
                    {
                        if (eds.playerPerception[k].isBeingSensed)
                        {
                            yppdsD[eds.playerPerception[k]].detectedTimer.SetTarget(1f);
                        }
                    }

                    YamiCommentSubtitle(SuspectTriggerTypes.YAMI_PLAYER_SEEN);
                }
            }
            else
            {
                eds.suspectZoneTimer -= Time.deltaTime;
                if (eds.suspectZoneTimer < 0f) eds.suspectZoneTimer = 0f;
            }
            eds.attentionDegree = EnemyDataScript.AttentionDegrees.CAUTION;
        }

        #region Discovery Manual Detection
        // Touch check: any living, non-leaping player this close makes the enemy flee, unless the
        // enemy is leaping itself.
        bool flee = false;

        for (int i = 0; i < eds.playerPerception.Count; i++)
        {
            EnemyDataScript.PlayerPerceptionData ppd = eds.playerPerception[i];

            if (ppd.pController.isDead() || ppd.pController.leaping || leaping)
                continue;

            // A player within 0.9 units on the ground plane and 1.5 vertically counts as touching.
            // The enemy looks at them and flees. Dead players and leaps on either side are ignored.
            if (Mathf.Abs(eds.transform.position.y - ppd.player.transform.position.y) < 1.5f && GARRINO.CloserThanDistance2D(eds.transform.position, ppd.player.transform.position, 0.9f))
            {
                ppd.isBeingSensed = true;
                flee = true;
            }
        }
        // The head looks at the closest living player rather than the one who touched, then the
        // enemy flees.
        if (flee)
        {
            eds.enemyHeadController.SetLookTarget(eds.closestPlayerAlive.player.transform.position, false, 1f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.MAX, true);
            Flee();
        }
        #endregion

        //the event vision values
        if (eds.event_vision)
        {
            eds.event_vision = false;
        }

        if (eds.event_playerKilled)
            eds.EventPlayerDead();

        #region 6th Sense detection behavior

        if (!leaping)
        {
            // The frustum checks run only when the 0.25 s timer fires, so seeingYami can be up to
            // a quarter second old.
            if (updateInPlayerSightTimer.Count())
            {
                for (int i = 0; i < yppds.Count; i++)
                {
                    // Without a target camera a player is treated as not seeing the enemy.
                    if (!yppds[i].ppd.pController.targetCamera)
                    {
                        yppds[i].seeingYami = false;
                        continue;
                    }

                    // Tests a point 1.3 units above the enemy's feet with a 0.1 radius sphere cast
                    // on the AI vision layers, so an enemy behind geometry does not count as seen.
                    yppds[i].seeingYami = GARRINO.IsPosInsideFrustrumSpherecast(transform.position + Vector3.up * 1.3f, yppds[i].ppd.pController.targetCamera, 0.1f, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.AI_VISION), 45f);
                }
            }
        }
        else
        {
            for (int i = 0; i < yppds.Count; i++)
            {
                yppds[i].seeingYami = false;
            }
        }

        // The sixth sense runs only before the final phase. The first living player whose meter
        // fills triggers the kill, and the break stops the meters of later players for this frame.
        if (numOfHits != 3)
        {
            for (int i = 0; i < yppds.Count; i++)
            {
                if (yppds[i].ppd.pController.isDead())
                    continue;

                if (yppds[i].Update6thSenseVars() && !disableSixthSenseKill)
                {
                    SetKillAragamiState(yppds[i].ppd);
                    break;
                }
            }
        }
        else
        {
            // In the final phase the shared heartbeat is silenced for every player who had it
            // playing.
            for (int i = 0; i < yppds.Count; i++)
            {
                if (yppds[i].heartBeatSounding)
                {
                    MonoSingleton<AudioManager>.instance.StopEvent("Misc/YamiHeartbeat");
                    yppds[i].heartBeatSounding = false;
                }
            }
        }
        #endregion

        eds.UpdateCachedPlayerPerceptionData();

        // Written after the cached data is refreshed, so the tree gets this frame's result.
        eds.AI.WorkingMemory.SetItem<bool>("playerSeen", eds.closestPlayerSeen != null);
        eds.AI.WorkingMemory.SetItem<int>("detectionState", (int)detectionState);
    }

    /// <summary>
    /// For each player: dead or leaping players are cleared, the eye point is raised 0.5
    /// (crouching) or 1 unit, the normal vision cone is checked, and a second check from the
    /// current cover point may raise the result. The better zone sets the seen and sensed flags.
    /// </summary>
    private void UpdatePlayersInSight()
    {
        for (int i = 0; i < eds.playerPerception.Count; i++)
        {
            EnemyDataScript.PlayerPerceptionData ppd = eds.playerPerception[i];

            if (ppd.pController.isDead() || ppd.pController.leaping)
            {
                ppd.isBeingSensed = false;
                ppd.isBeingSeen = false;
                ppd.positionInVisionCone = EnemyDataScript.PosInCone.NONE;
                continue;
            }

            Vector3 position = ppd.player.transform.position;

            if (ppd.pController.IsCrouching())
                position += Vector3.up * 0.5f;
            else
                position += Vector3.up * 1f;

            float factor;
            // The computed vision factor only applies while wandering before the final phase;
            // otherwise a fixed 1 is passed to the cone check.
            if (numOfHits != 3 && detectionState == YamiDetectionStates.WANDERING)
                factor = eds.CalculateVisionFactorOfPlayer(ppd);
            else
                factor = 1f;

            ppd.positionInVisionCone = eds.CheckPosInSight(position, true, factor, ppd.player);

            EnemyDataScript.PosInCone posCurrentSpot = EnemyDataScript.PosInCone.NONE;
            // At cover the nav point's own visibility test is a second way to see the player. Its
            // range is the main cone distance, halved except for HIGH_DOWN points. For example, a
            // 20 unit cone on an ordinary point gives 10, and ALERT applies under 10 ×
            // alertZoneFactor.
            if (covered)
            {
                if (currentNavPoint.IsPosVisible(position))
                {
                    float dist = eds.GetMainConeDistance();
                    if (currentNavPoint.type != YamiNavPoint.YamiNavPointType.HIGH_DOWN)
                        dist *= 0.5f;

                    if (ppd.distanceToPlayer < dist * eds.alertZoneFactor)
                        posCurrentSpot = EnemyDataScript.PosInCone.ALERT;
                    else if (ppd.distanceToPlayer < dist * eds.suspectZoneFactor)
                        posCurrentSpot = EnemyDataScript.PosInCone.SUSPECT;
                    else
                        posCurrentSpot = EnemyDataScript.PosInCone.NOTICE;
                }
                else
                {
                    posCurrentSpot = EnemyDataScript.PosInCone.NONE;
                }
            }
            else
            {
                posCurrentSpot = EnemyDataScript.PosInCone.NONE;
            }

            // PosInCone is compared by its enum order, so the closer of the two zones wins.
            if (posCurrentSpot > ppd.positionInVisionCone)
            {
                ppd.positionInVisionCone = posCurrentSpot;
            }

            if (ppd.positionInVisionCone == EnemyDataScript.PosInCone.ALERT)
            {
                ppd.isBeingSeen = true;
                ppd.isBeingSensed = true;
                ppd.isBeingChased = true;
            }
            else if (ppd.positionInVisionCone != EnemyDataScript.PosInCone.NONE)
            {
                ppd.isBeingSeen = true;
                ppd.isBeingSensed = true;
            }
            else
            {
                ppd.isBeingSeen = false;
                ppd.isBeingSensed = false;
            }


            // A chased player stays seen while sensed, or within 5 units while chaseSensorCounter
            // is above 0, even when the cone result was weaker.
            if (ppd.isBeingChased)
            {
                if (ppd.isBeingSensed || (eds.chaseSensorCounter > 0f && ppd.distanceToPlayer < 5f))
                {
                    ppd.isBeingChased = true;
                    ppd.isBeingSeen = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs the non-tree side of the current behaviour and works out inAction, which drives every
    /// player's heartbeat. In the final phase only the last-hit routine runs and the heartbeat
    /// fades.
    /// </summary>
    private void BTSpecificUpdate()
    {
        bool inAction = false;

        if (numOfHits == 3)
        {
            BTLastHitUpdate();

            for (int i = 0; i < yppds.Count; i++)
            {
                yppds[i].UpdateHeartBeat(inAction);
            }
            return;
        }
        else
        {
            // Animation and collision come back every frame outside leaps, since leaps and kills
            // turn them off.
            if (!leaping)
            {
                animator.enabled = true;
                characterController.enabled = true;
            }
        }

        // While a kill is pending, the victim's meter stays at 0 so it cannot trigger again.
        if (eds.AI.WorkingMemory.GetItem<EnemyDataScript.PlayerPerceptionData>("killAragami") != null)
        {
            yppdsD[eds.AI.WorkingMemory.GetItem<EnemyDataScript.PlayerPerceptionData>("killAragami")].sixthSenseDetection = 0f;
            inAction = true;
        }
        else if (!eds.AI.WorkingMemory.GetItem<bool>("flee"))
        {
            // Priority when not fleeing: a pending throw, then the approach, then the hunt (a
            // non-zero huntLookTarget), then wandering.
            if (eds.AI.WorkingMemory.GetItem<bool>("throwKunai"))
            {
                inAction = true;

                YamiPlayerPerceptionData yppd = null;

                //if someone is seeing me, flee instead of throwing
                IsAnyoneSensedByYami(ref yppd, huntedPlayer);

                // The check prefers the hunted player among sensed players. If that player is
                // seen, sees the enemy and is within 3 units, the throw is dropped for a flee.
                if (yppd != null && yppd.ppd.isBeingSeen && yppd.seeingYami && yppd.ppd.distanceToPlayer < 3f)
                {
                    if (printYamiMessages)
                        Debug.Log("BTSpecificUpdate (throwKunai) - Special case 1: In danger because of " + yppd.ppd.player.name);
                    Flee();
                    return; //flee "cancels previous dice roll"
                }
            }
            else if (detectionState == YamiDetectionStates.APPROACHING)
            {
                BTApproachPlayerUpdate();
                inAction = true;
            }
            else if (huntLookTarget != Vector3.zero)
            {
                BTHuntPlayerUpdate();
                if (covered)
                {
                    // At cover, on floor 0 the head looks straight ahead; on higher floors it
                    // looks half a unit lower, toward the ground below.
                    if (currentNavPoint.floor == 0)//floor
                        eds.enemyHeadController.SetLookTarget(boneEyes.position + transform.forward, false, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY);
                    else//high
                        eds.enemyHeadController.SetLookTarget(boneEyes.position + transform.forward - Vector3.up * 0.5f, false, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY);
                }
                inAction = true;
            }
            else if (detectionState == YamiDetectionStates.WANDERING)
            {
                BTWanderUpdate();
                if (covered)
                {
                    if (currentNavPoint.floor == 0)//floor
                        eds.enemyHeadController.SetLookTarget(boneEyes.position + transform.forward, false, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY);
                    else //High
                        eds.enemyHeadController.SetLookTarget(boneEyes.position + transform.forward - Vector3.up * 0.5f, false, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY);
                }
            }
        }

        // Leaving wander clears its targets and timer, so the next wander picks a new point from
        // scratch.
        if (detectionState != YamiDetectionStates.WANDERING)
        {
            wanderLookTarget = Vector3.zero;
            wanderNavTarget = null;
            wanderTimer = 0f;
            wanderLTCurrentRadius = wanderLTMaxRadius;
        }

        for (int i = 0; i < yppds.Count; i++)
        {
            yppds[i].UpdateHeartBeat(inAction);
        }
    }

    /// <summary>
    /// Handles the final phase. Phase -1 starts the rise to the middle anchor, phase -2 waits until
    /// it is reached, and phase 1 tracks, turns, area-attacks and drifts back to the middle. The
    /// character controller stays off because tweens and direct transform changes do the moving.
    /// </summary>
    private void BTLastHitUpdate()
    {
        lastHitTimer += Time.deltaTime;
        eds.characterController.enabled = false;

        if (!lastHitHintTriggered && lastHitTimer > lastHitHintTime)
        {
            MonoSingleton<GameManager>.instance.LaunchDialog("F/25", SubtitleScript.subPriority.YAMIKO_COMMENT);
            lastHitHintTriggered = true;
        }

        // Read back each frame because tree nodes can set the phase (for example to -1) between
        // updates.
        lastHitPhase = eds.AI.WorkingMemory.GetItem<int>("lastHitPhase");

        // Start of the final phase: face the middle anchor's direction, become visible, rise over
        // 6 s on a vertical tween, enable the shield, schedule the first turn in 7 to 11 s, and
        // then wait in -2.
        if (lastHitPhase == -1)
        {
            eds.transform.rotation = MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.rotation;
            SetStateToVisible();
            eds.transform.DOMoveY(MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.position.y, 6f).SetEase(Ease.InOutCubic).SetId("YamiLastHitPos");
            currentNavPoint = null;
            areaAttackC.gameObject.SetActive(true);
            turnTimer.SetTarget(UnityEngine.Random.Range(7f, 11f));
            lastHitPhase = -2; //transition
        }
        else if (lastHitPhase == -2)
        {

            // The tween only moves the height, so the 0.1 unit check also needs the horizontal
            // position from the earlier leap to match the middle anchor.
            if (GARRINO.CloserThanDistance(eds.transform.position, MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.position, 0.1f))
            {
                LH_desiredPos = transform.position;
                LH_currentSpeed = 0f;
                LH_timeAwayFromMid = 0f;
                lastHitPhase = 1;

                MonoSingleton<ObjectiveManager>.instance.SetObjective(ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI, boneChest, false, false, true);
                MonoSingleton<ObjectiveManager>.instance.ShowObjectiveUIs();
            }
        }
        else if (lastHitPhase == 1)
        {
            distFromMidPos = Vector3.Distance(transform.position, MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.position);

            UpdateLastHitPos();

            // A sensed target stops the looking-around animation, resets the unseen time, turns
            // toward the player and, once per attack, sets the kunai target and starts attack 1.
            if (lastHitTargetPlayer != null && lastHitTargetPlayer.isBeingSensed)
            {
                eds.animator.SetInteger("LookAround", 0);
                LH_timeSinceLastSeen = 0f;
                RotateToPlayerUpdate(lastHitTargetPlayer);
                if (!eds.AI.WorkingMemory.GetItem<bool>("hasToAttack1"))
                {
                    SetKunaiTarget(lastHitTargetPlayer.pController);
                    eds.AI.WorkingMemory.SetItem<bool>("hasToAttack1", true);
                    MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/Attacks/AreaAttack/2", gameObject);
                }
            }
            else
            {

                // Idle behaviour runs only when no attack is pending, so turns and area attacks do
                // not overlap an attack in progress.
                bool hasToDoAttack = eds.AI.WorkingMemory.GetItem<bool>("hasToAttack1") || eds.AI.WorkingMemory.GetItem<bool>("hasToAttack2");

                if (!hasToDoAttack)
                {
                    eds.animator.SetInteger("LookAround", 1);

                    LH_timeSinceLastSeen += Time.deltaTime;

                    // A stopped turn timer gets a new 7 to 11 s target and the enemy turns 180
                    // degrees.
                    if (turnTimer.Stopped())
                    {
                        turnTimer.SetTarget(UnityEngine.Random.Range(7f, 11f));
                        LastHitTurn();
                    }
                    else
                        turnTimer.Count();

                    if (areaAttackTimer.Stopped())
                    {
                        areaAttackTimer.SetTarget(UnityEngine.Random.Range(5f, 11f));
                        eds.AI.WorkingMemory.SetItem<bool>("hasToAttack2", true);
                        eds.animator.SetInteger("LookAround", 0);
                    }
                    else
                        areaAttackTimer.Count();

                    // After 2 s without sight and more than 1 unit from the middle, time away
                    // builds up. Past 3 s, a 3 s tween returns the enemy to the middle.
                    if (LH_timeSinceLastSeen > 2f && distFromMidPos > 1f)
                    {
                        LH_timeAwayFromMid += Time.deltaTime;

                        if (LH_timeAwayFromMid > 3f && !DOTween.IsTweening("YamiLastHitPos"))
                        {
                            DOTween.Kill("YamiLastHitPos");
                            eds.transform.DOMove(MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.position, 3f).SetEase(Ease.InOutCubic).SetId("YamiLastHitPos");
                            // Dropping to -5 means 8 s must build up again (from -5 past 3) before
                            // another return is considered.
                            LH_timeAwayFromMid = -5f; //prevent next executions until tween stops
                        }
                    }
                    else if (distFromMidPos <= 1f)
                    {
                        LH_timeAwayFromMid = 0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// approachTimer works as a state: -2 is set when the approach is chosen, it becomes -1 once
    /// the leap starts, and 0 once the leap has ended and the floor type is recorded. Only from 0
    /// does it count time, and until then the update returns early.
    /// </summary>
    private void BTApproachPlayerUpdate()
    {
        if (approachTimer == -2f && leaping)
            approachTimer = -1f;

        if (approachTimer == -1 && !leaping)
        {
            approachTimer = 0f;
            approachTypeIsFloor = MonoSingleton<YamiBossFight>.instance.GetFloor(transform.position) == 0;
            eds.AI.WorkingMemory.SetItem<bool>("approachTypeIsFloor", approachTypeIsFloor);
        }

        if (approachTimer >= 0f)
            approachTimer += Time.deltaTime;
        else
            return;

        // On the second hit the approach timer jumps to approachTime, so the too-slow kunai
        // fallback applies from the next frame.
        if(numOfHits == 2 && approachTimer < approachTime)
        {
            approachTimer = approachTime;
        }

        if (huntedPlayer == null)
        {
            if (printYamiMessages)
                Debug.Log("BTApproachPlayerUpdate - Exit Case 0: Strange");
            return;
        }

        //if the player cant be seen for a while, exit (not in the first phase to assure visual appearence)
        if (yppdsD[huntedPlayer].detectedTimer.counter < losePlayerTime - 2f && approachTimer > 1f)
        {
            if (printYamiMessages)
                Debug.Log("BTApproachPlayerUpdate - Exit Case 1: not seeing player");
            // Stopping the timer lets UpdateSensesYami drop back to WANDERING when no other
            // player's timer runs. The timer is only checked after the first second, so the enemy
            // is visible at least that long.
            yppdsD[huntedPlayer].detectedTimer.Stop(false);
            return;
        }

        EnemyDataScript.PlayerPerceptionData discoveredByPlayerPD = null;
        // Being seen by a player who is also looking at the enemy ends the approach with
        // Discovered (kunai or close kill).
        if (IsAnyoneSeenAndSeeingYami(ref discoveredByPlayerPD, huntedPlayer))
        {
            if (printYamiMessages)
                Debug.Log("BTApproachPlayerUpdate - Exit Case 2: Kunai to " + discoveredByPlayerPD.player.name);
            Discovered(discoveredByPlayerPD);

            return;
        }

        // On arrival the enemy keeps hunting the same player if still detected, otherwise the
        // closest sensed player, and flees if there is neither.
        if (eds.AI.WorkingMemory.GetItem<bool>("approached"))
        {
            if (!yppdsD[huntedPlayer].detectedTimer.Stopped())
            {
                detectionState = YamiDetectionStates.HUNTING;
                SetHuntTarget(huntedPlayer);
                eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);

                if (printYamiMessages)
                    Debug.Log("BTApproachPlayerUpdate - Exit Case 3: Reached moveTarget. Hunting player: " + huntedPlayer.player.name);
            }
            else if (eds.closestPlayerSensed != null)
            {
                detectionState = YamiDetectionStates.HUNTING;
                SetHuntTarget(eds.closestPlayerSensed);
                eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);

                if (printYamiMessages)
                    Debug.Log("BTApproachPlayerUpdate - Exit Case 3: Reached moveTarget. Hunting player: " + eds.closestPlayerSensed.player.name);
            }
            else
            {
                yppdsD[huntedPlayer].detectedTimer.Stop(false);
                Flee();

                if (printYamiMessages)
                    Debug.Log("BTApproachPlayerUpdate - Exit Case 3: Reached moveTarget. No player to hunt");
            }

            return;
        }
        else
        {
            // On a high approach the enemy turns toward the player and the timer runs at double
            // speed.
            if (!approachTypeIsFloor)
            {
                RotateToPlayerUpdate(huntedPlayer);
                approachTimer += Time.deltaTime; //faster when this Yami is rotating
            }

            // Reaching within 2 units of the closest seen player, with neither side leaping, goes
            // straight to the kill.
            if (eds.closestPlayerSeen != null && eds.closestPlayerSeen.distanceToPlayer < 2f
                && !leaping && !eds.closestPlayerSeen.pController.leaping)
            {
                if (printYamiMessages)
                    Debug.Log("BTApproachPlayerUpdate - Base Case: Aragami reached");
                SetKillAragamiState(eds.closestPlayerSeen);
                return;
            }

            //if this Yami approach took to much time, try to reach with a kunai
            if (approachTimer > approachTime)
            {
                // Approach taking too long: try a kunai. If no throw position is found, the
                // approach continues.
                if (printYamiMessages)
                    Debug.Log("BTApproachPlayerUpdate - Special case: Too much time");
                if (TryToThrowKunai(huntedPlayer, false))
                {
                    eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);
                    return;
                }
            }

            //progressallowed if other players are difficult to reach
            for(int i = 0; i < yppds.Count; i++)
            {
                // Every other living player sensed within 5 units adds another deltaTime, so with
                // two such players the timer runs about four times as fast while high, or three
                // times on the floor.
                if (yppds[i].ppd == huntedPlayer)
                    continue;
                if (yppds[i].ppd.pController.isDead())
                    continue;
                if (yppds[i].ppd.isBeingSensed && yppds[i].ppd.distanceToPlayer < 5f)
                    approachTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Hunting from cover: huntTimer measures the wait, huntEndTimer measures unseen time near the
    /// target, and after huntTime the enemy tries to approach. Discovery checks at the end can
    /// interrupt any of this.
    /// </summary>
    private void BTHuntPlayerUpdate()
    {
        huntTimer += Time.deltaTime;

        // A missing target clears the hunt, and the next frame falls back to wandering.
        if (huntedPlayer == null)
        {
            if (printYamiMessages)
                Debug.Log("BTHuntPlayerUpdate - Stop Case 1: Strange");
            huntEndTimer = 0f;
            huntTimer = 0f;
            SetHuntTarget(null);
            return;
        }

        if (covered)
        {
            // The hunt can only time out while at cover within leap range of the last known
            // position; elsewhere huntEndTimer decays at 2 per second.
            if (GARRINO.CloserThanDistance(transform.position, huntLookTarget, leapDistMax))
            {
                eds.enemyHeadController.SetLookTarget(huntLookTarget, true, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT);
                if (!huntedPlayer.isBeingSeen)
                {
                    huntEndTimer += Time.deltaTime;
                    if (huntEndTimer > huntEndTime)
                    {
                        if (printYamiMessages)
                            Debug.Log("BTHuntPlayerUpdate - Stop Case 2: Back to Wander");
                        huntEndTimer = 0f;
                        huntTimer = 0f;
                        SetHuntTarget(null);
                        return;
                    }
                }
                else
                {
                    huntEndTimer -= Time.deltaTime * 2f;
                    if (huntEndTimer < 0f)
                        huntEndTimer = 0f;
                }
            }
            else
            {
                huntEndTimer -= Time.deltaTime * 2f;
                if (huntEndTimer < 0f)
                    huntEndTimer = 0f;
            }
        }
        else
        {
            huntEndTimer -= Time.deltaTime * 2f;
            if (huntEndTimer < 0f)
                huntEndTimer = 0f;
        }

        if (huntTimer > huntTime)
        {
            // The approach is tried only when the player is within leap range, or when
            // huntPatienceTimer is exactly 0.
            if (huntedPlayer.distanceToPlayer < leapDistMax || huntPatienceTimer == 0f)
            {
                Vector3 desiredPos = Vector3.zero;
                // Looks up to 6 units behind the player and rejects spots closer than 4 units
                // (squared 16).
                bool isApproachingPos = GetPosBehindPlayer(huntedPlayer, 6f, ref desiredPos, 16f);

                if (isApproachingPos)
                {
                    if (printYamiMessages)
                    {
                        Debug.Log("BTHuntPlayerUpdate - Base Case - ApproachPlayer correct");
                        Debug.Log("--> Floor: " + MonoSingleton<YamiBossFight>.instance.GetFloor(desiredPos));
                    }
                    // Switch to approaching: store the leap target, keep the player detected, and
                    // put approachTimer in its pre-leap state. huntTimer is set to half of
                    // huntTime (5 s with the default 10), so a return to hunting retries sooner.
                    detectionState = YamiDetectionStates.APPROACHING;
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", desiredPos);
                    yppdsD[huntedPlayer].detectedTimer.SetTarget(losePlayerTime);
                    eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
                    approachPlayerTries = 0;
                    approachTimer = -2f;
                    huntTimer = huntTime - (huntTime * 0.5f);
                    return;
                }
                else
                {
                    if (printYamiMessages)
                        Debug.Log("BTHuntPlayerUpdate - Base Case - ApproachPlayer incorrect");
                    // A failed search is retried 2 s later (huntTimer set to huntTime - 2). After
                    // maxApproachPlayerTries failures in a row the enemy comments and throws a
                    // kunai, or attacks if no throw is possible.
                    approachPlayerTries++;
                    if (approachPlayerTries == maxApproachPlayerTries)
                    {
                        if (printYamiMessages)
                            Debug.Log("BTHuntPlayerUpdate - Base Case - ApproachPlayer incorrect - max times reached");
                        YamiCommentSubtitle(SuspectTriggerTypes.YAMI_PATIENCE2);
                        approachPlayerTries = 0;
                        if (TryToThrowKunai(huntedPlayer, false))
                        {
                            eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);
                            return;
                        }
                        else
                        {
                            SetKillAragamiState(huntedPlayer); //i like it the surprise factor
                        }
                    }
                    else
                    {
                        huntTimer = huntTime - 2f; //try one more time
                    }
                }
            }
        }

        YamiPlayerPerceptionData yppd = null;
        IsAnyoneSensedByYami(ref yppd, huntedPlayer);

        // A sensed player (preferring the hunted one) who is seen, looking at the enemy and within
        // 5 units triggers Discovered and a cover change.
        if (yppd != null && yppd.ppd.isBeingSeen && yppd.seeingYami && yppd.ppd.distanceToPlayer < 5f)
        {
            if (printYamiMessages)
                Debug.Log("BTHuntPlayerUpdate - Special case 1: Discovered by " + yppd.ppd.player.name);
            Discovered(yppd.ppd);
            eds.AI.WorkingMemory.SetItem<bool>("changeCover", true);
            return;
        }
        else 
        {
            //suspected higher cases
            for (int i = 0; i < yppds.Count; i++)
            {
                // Any living player sensed within 4 units without being seen also counts as
                // discovery.
                if (yppds[i].ppd.pController.isDead())
                    continue;

                if (!yppds[i].ppd.isBeingSeen && yppds[i].ppd.isBeingSensed && yppds[i].ppd.distanceToPlayer < 4f)
                {
                    if (printYamiMessages)
                        Debug.Log("BTHuntPlayerUpdate - Special case: Compromised by " + yppd.ppd.player.name);
                    Discovered(yppds[i].ppd);
                    return;
                }
            }
        }

        // When a player within 30 units sees the enemy, the hunt clock runs at three times normal
        // speed. Otherwise a hunted player beyond leap range makes the enemy look for a closer
        // cover.
        if (yppd != null && yppd.ppd.isBeingSeen && yppd.seeingYami && yppd.ppd.distanceToPlayer < 30f) //this Yami's been discovered
            huntTimer += Time.deltaTime * 2f;
        else if (huntedPlayer.distanceToPlayer >= leapDistMax) //too far to wait more
            eds.AI.WorkingMemory.SetItem<bool>("changeCover", true);
    }

    /// <summary>
    /// Keeps the hunt clock at 0 while wandering, and reacts to discovery: seen and looking within
    /// 5 units, or sensed without being seen within 4 units.
    /// </summary>
    private void BTWanderUpdate()
    {
        huntTimer = 0f;

        wanderTimer += Time.deltaTime;

        EnemyDataScript.PlayerPerceptionData discoveredByPlayerPD = null;
        IsAnyoneSeenAndSeeingYami(ref discoveredByPlayerPD, null);

        EnemyDataScript.PlayerPerceptionData sensedByPlayerPD = null;
        IsAnyoneNotSeenAndSensed(ref sensedByPlayerPD, 4f);

        if (discoveredByPlayerPD != null && discoveredByPlayerPD.distanceToPlayer < 5f)
        {
            if (printYamiMessages)
                Debug.Log("BTWanderUpdate - Special case 1: Discovered by " + discoveredByPlayerPD.player.name);
            Discovered(discoveredByPlayerPD);
        }
        else if (sensedByPlayerPD != null)
        {
            if (printYamiMessages)
                Debug.Log("BTWanderUpdate - Special case: Compromised by " + sensedByPlayerPD.player.name);
            Discovered(sensedByPlayerPD);
        }
    }

    /// <summary>
    /// Leaves a shrinking shadow orb each time the enemy has moved more than the set spacing since
    /// the last orb. SetStateToHidden resets the reference point, so the first orb needs fresh
    /// movement.
    /// </summary>
    private void UpdateShadowTrail()
    {
        float distSqr = (transform.position - lastShadowTrailPos).sqrMagnitude;

        if (distSqr > shadowTrailDiffDistSqr)
        {
            GameObject go = Instantiate(ShadowOrbGO, transform.position, Quaternion.identity) as GameObject;
            go.tag = "ShadowOrb";
            go.name = "ShadowOrbYami";
            go.GetComponent<ShadowOrbScript>().direction = 1;
            go.GetComponent<ShadowOrbScript>().SetMaxSize(1f);
            go.GetComponent<ShadowOrbScript>().SetShrinkRatio(2f);
            go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;

            lastShadowTrailPos = transform.position;
        }
    }

    /// <summary>
    /// Debug key bindings. They only run in debug builds with debugEnabled set on this enemy, and
    /// they also draw the nav, wander and hunt markers.
    /// </summary>
    void Update()
    {
        if (!GARRINO.IsDebug()) return;
        if (!debugEnabled) return;

        if (Input.GetKeyDown(KeyCode.J))
        {
            if (hidden)
            {
                SetStateToVisible();
                Debug.Log("YamiDbg: SetStateToVisible");
            }
            else {
                SetStateToHidden();
                Debug.Log("YamiDbg: SetStateToHidden");
            }
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            SetIdle();
            Debug.Log("YamiDbg: IdleStand");
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            SetIdleCrouch();
            Debug.Log("YamiDbg: IdleCrouch");
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            SetIdleLevitate();
            Debug.Log("YamiDbg: IdleLevitate");
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            Debug.Log("YamiDbg: hit triggered");
            eds.Die(-1, KillTypes.Base, 0.5f);
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            kunaiTarget = eds.closestPlayerAlive.pController;
            EnemyDataScript.PlayerPerceptionData ppd = null;
            if (eds.playerPerception.Count > 0)
                ppd = eds.playerPerception[0];
            bool thrown = false;

            if (ppd != null)
                thrown = TryToThrowKunai(ppd);

            if(thrown)
                eds.ResetBT();

            Debug.Log("YamiDbg - ThrowKunai: " + thrown);
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            shinnenPos = transform.position;
            eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);
            eds.AI.WorkingMemory.SetItem<bool>("createShinnen", true);
            eds.AI.WorkingMemory.SetItem<Vector3>("shinnenPos", shinnenPos);
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            Debug.Log("YamiDbg: BossFight started");
            MonoSingleton<YamiBossFight>.instance.StartBossFight();
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            Debug.Log("YamiDbg: last hit triggered");
            MonoSingleton<YamiBossFight>.instance.StartBossFight();
            // Setting the hit count before HitReceived keeps it at 3, so this goes straight to the
            // final phase.
            numOfHits = 3;
            HitReceived();
        }

        if (Input.GetKeyDown(KeyCode.O))
         {
            if(eds.closestPlayerAlive != null)
                SetKillAragamiState(eds.closestPlayerAlive);
        }

        // Toggles the stay-still debug mode and moves the enemy to the world origin.
        if (Input.GetKeyDown(KeyCode.N))
        {
            eds.ResetBT();
            stayStillDbg = !stayStillDbg;
            eds.AI.WorkingMemory.SetItem<bool>("stayStillDbg", stayStillDbg);
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
        }

        //print
        if (showCurrentNavPoint && currentNavPoint != null)
            GARRINO.DebugPos(currentNavPoint.transform.position + Vector3.up * 1f, Color.blue);

        if (showWanderPoints && wanderNavTarget != null)
        {
            GARRINO.DebugPos(wanderNavTarget.transform.position + Vector3.up * 0.25f, Color.yellow);

            if (wanderLookTarget != Vector3.zero)
            {
                GARRINO.DebugPos(wanderLookTarget + Vector3.up * 0.5f, Color.yellow);
                Debug.DrawLine(wanderNavTarget.transform.position + Vector3.up * 0.25f, wanderLookTarget + Vector3.up * 0.5f, Color.yellow);
            }
        }

        if (showHuntLookPoint && huntLookTarget != Vector3.zero)
        {
            GARRINO.DebugPos(huntLookTarget + Vector3.up * 0.5f, Color.red);
            Debug.DrawLine(huntLookTarget + Vector3.up * 0.5f, transform.position + Vector3.up * 0.5f, Color.red);
        }

        if (showHuntPoints)
        {
            for (int i = 0; i < huntNavPoints.Count; i++)
            {
                Debug.DrawLine(huntNavPoints[i].transform.position, huntNavPoints[i].transform.position + Vector3.up * 3f, Color.red);
            }
        }
    }

    #region Movement
    /// <summary>
    /// Computes the navigator speed. During cinematics nothing changes. Leaping or movement
    /// disabled forces zero; otherwise the target comes from "desiredSpeed" in working memory.
    /// </summary>
    public override void UpdateSpeed() //interp version
    {
        if (MonoSingleton<GameManager>.instance.gameCinematic) return;

        if (!eds.movementEnabled || leaping)
        {
            desiredSpeed = 0f;
            currentSpeed = 0f;
        }
        else
        {
            desiredSpeed = eds.AI.WorkingMemory.GetItem<float>("desiredSpeed");
        }

        if (desiredSpeed == 0f) //stop conditions
        {
            eds.Navigator.rotationSpeed = 0f;

            if (currentSpeed > 0f)
            {
                // Slows down frame-rate dependently and snaps to 0 below 0.1. For example, from 3
                // at 60 fps each frame keeps about 92%, so it stops after roughly 0.7 s.
                currentSpeed = Mathf.Lerp(currentSpeed, 0f, Time.deltaTime * 5f);
                if (currentSpeed < 0.1f)
                    currentSpeed = 0f;
            }
            eds.Navigator.maxSpeed = currentSpeed;

        }
        else
        {
            eds.Navigator.maxSpeed = desiredSpeed;

            // When levitating past 0.25 the enemy uses alert rotation and acceleration; on foot
            // the rotation scales with the current velocity.
            if (eds.animator.GetFloat("Levitate") > 0.25)
            {
                eds.Navigator.rotationSpeed = rotationSpeedAlert;
            }
            else
            {
                eds.Navigator.rotationSpeed = rotationSpeedCaution * eds.Navigator.Velocity.magnitude;
            }

            currentSpeed = eds.Navigator.CurrentSpeed;
        }

        if (eds.animator.GetFloat("Levitate") > 0.25)
            eds.Navigator.acceleration = alertAccel;
        else
            eds.Navigator.acceleration = normalAccel;

        SendSpeedToAnimatorInterp();

        eds.AI.WorkingMemory.SetItem<float>("currentSpeed", currentSpeed);
    }
    /// <summary>
    /// Normalises speed for the animator: by runSpeed while levitating, half of walkSpeed at
    /// walking speed, and by fastWalkSpeed otherwise.
    /// </summary>
    public override void SendSpeedToAnimator()
    {
        if (eds.animator.GetFloat("Levitate") > 0f)
            animator.SetFloat("Speed", currentSpeed / runSpeed);
        else if (desiredSpeed == walkSpeed)
            animator.SetFloat("Speed", currentSpeed * 0.5f / walkSpeed);
        else
            animator.SetFloat("Speed", currentSpeed / fastWalkSpeed);
    }
    public override void UpdateRotation()
    {
        //compleatly handled with animations and BT
    }
    /// <summary>
    /// Turns the animator transform at most LH_rotSpeed × deltaTime degrees per frame toward the
    /// horizontal direction from the player to the enemy, snapping when the remaining angle is
    /// smaller. With the default 50 at 60 fps that is about 0.83° per frame, so a 90° gap takes 1.8
    /// s.
    /// </summary>
    private void RotateToPlayerUpdate(EnemyDataScript.PlayerPerceptionData ppd)
    {
        Vector3 enemyForward = transform.position - ppd.player.transform.position;
        enemyForward.y = 0f;
        enemyForward.Normalize();
        float angle = Vector3.Angle(enemyForward, animator.transform.forward);
        float shortestDist = Time.deltaTime * LH_rotSpeed;

        // The sign of the dot product with the right axis chooses the turn direction, because
        // Vector3.Angle alone gives no sign.
        if (Vector3.Dot(animator.transform.right, enemyForward) > 0) //to my right
        {
            if (shortestDist > angle)
                animator.transform.Rotate(Vector3.up, angle);
            else
                animator.transform.Rotate(Vector3.up, shortestDist);
        }
        else //to my left
        {
            if (shortestDist > angle)
                animator.transform.Rotate(Vector3.up, -angle);
            else
                animator.transform.Rotate(Vector3.up, -shortestDist);
        }
    }
    /// <summary>
    /// While any player is detected and a last seen player exists, the enemy moves toward a height
    /// 2 units above that player, stopping any return-to-middle tween. It only moves when the gap
    /// is over 1 unit, and it goes toward the next anchor in that direction.
    /// </summary>
    private void UpdateLastHitPos()
    {
        if (IsDetectingAnyPlayer6thSense() && eds.lastPlayerSeen != null)
        {
            DOTween.Kill("YamiLastHitPos");

            float desiredY = eds.lastPlayerSeen.player.transform.position.y + 2f;

            if (Mathf.Abs(desiredY - transform.position.y) > 1f)
            {
                Vector3 desiredPos = Vector3.zero;
                Vector3 anchorPos;
                if (desiredY < transform.position.y)
                {
                    // At or below minY the enemy does not move down, and at or above maxY it does
                    // not move up, so it stays within the anchor band.
                    if (transform.position.y > minY)
                    {
                        if (transform.position.y <= midY)
                        {
                            anchorPos = MonoSingleton<YamiBossFight>.instance.lastHitPosLowGO.transform.position;
                            anchorPos.y = desiredY; //horizontal position is irrelevant
                            desiredPos = anchorPos - transform.position;
                        }
                        else
                        {
                            anchorPos = MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.position;
                            anchorPos.y = desiredY; //horizontal position is irrelevant
                            desiredPos = anchorPos - transform.position;
                        }
                    }
                }

                if (desiredY > transform.position.y)
                {
                    if (transform.position.y < maxY)
                    {
                        if (transform.position.y < midY)
                        {
                            anchorPos = MonoSingleton<YamiBossFight>.instance.lastHitPosMidGO.transform.position;
                            anchorPos.y = desiredY; //horizontal position is irrelevant
                            desiredPos = anchorPos - transform.position;
                        }
                        else
                        {
                            anchorPos = MonoSingleton<YamiBossFight>.instance.lastHitPosHighGO.transform.position;
                            anchorPos.y = desiredY; //horizontal position is irrelevant
                            desiredPos = anchorPos - transform.position;
                        }
                    }
                }

                if (desiredPos.magnitude != 0)
                {
                    float dist = desiredPos.magnitude;
                    dist = Mathf.Clamp(dist, 0f, 10f);
                    // currentSpeed eases toward the remaining distance (capped at 10) and is
                    // applied per frame without deltaTime. For example, 4 units away with
                    // currentSpeed 0 at 60 fps gives a first step of about 0.07 units.
                    currentSpeed = Mathf.Lerp(currentSpeed, dist, Time.deltaTime);
                    desiredPos.Normalize();
                    transform.position += desiredPos * currentSpeed;
                }
            }
        }
    }
    #endregion

    #region Setters and Getters
    public void SetCurrentNavPoint(YamiNavPoint ynp)
    {
        currentNavPoint = ynp;
    }

    /// <summary>
    /// The master replicates the target so clients aim the same projectiles.
    /// </summary>
    [PunRPC]
    public void SetKunaiTarget(PlayerController pc)
    {
        if (gm.MultiAndMaster())
        {
            pView.RPC("SetKunaiTarget", PhotonTargets.Others, pc);
        }
        kunaiTarget = pc;
    }

    public YamiNavPoint GetCurrentNavPoint()
    {
        return currentNavPoint;
    }

    /// <summary>
    /// Floor index by height: under firstFloorMaxY is 0, under secondFloorMaxY is 1, anything
    /// higher is 2.
    /// </summary>
    public int GetCurrentFloor()
    {
        if (transform.position.y < MonoSingleton<YamiBossFight>.instance.firstFloorMaxY)
            return 0;
        else if (transform.position.y < MonoSingleton<YamiBossFight>.instance.secondFloorMaxY)
            return 1;
        else
            return 2;
    }

    private void SetCrouchFloat(float value) { animator.SetFloat("Crouch", value); }
    private float GetCrouchFloat() { return animator.GetFloat("Crouch"); }
    private void SetLevitateFloat(float value) { animator.SetFloat("Levitate", value); }
    private float GetLevitateFloat() { return animator.GetFloat("Levitate"); }

    /// <summary>
    /// Any non-stopped detection timer counts, whichever player it belongs to.
    /// </summary>
    private bool IsDetectingAnyPlayer6thSense()
    {
        for (int i = 0; i < yppds.Count; i++)
        {
            if (!yppds[i].detectedTimer.Stopped())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Picks uniformly among detected players by counting them, drawing an index and walking the
    /// list again. For example, with players A, B and C where only A and C are detected, a draw of
    /// 0 returns A and a draw of 1 returns C.
    /// </summary>
    private EnemyDataScript.PlayerPerceptionData GetAnyPlayerDetected6thSense()
    {
        int detectedCount = 0;
        for (int i = 0; i < yppds.Count; i++)
        {
            if (!yppds[i].detectedTimer.Stopped())
                detectedCount++;
        }

        if (detectedCount == 0)
            return null;

        int rand = UnityEngine.Random.Range(0, detectedCount);
        int j = 0;

        for (int i = 0; i < yppds.Count; i++)
        {
            if (!yppds[i].detectedTimer.Stopped())
            {
                if (j == rand)
                    return yppds[i].ppd;
                j++;
            }
        }
        return null;
    }

    /// <summary>
    /// Blends the crouch and levitate animator floats to 0 over blendTime. Killing the
    /// "YamiChangeIdle" id first means only the latest idle blend runs. The eye bone snaps to the
    /// standing orientation right away.
    /// </summary>
    public void SetIdle(float blendTime = 1f)
    {
        if (gm.MultiAndMaster())
        {
            pView.RPC("SetIdleYamiRPC", PhotonTargets.Others, blendTime);
        }

        DOTween.Kill("YamiChangeIdle");
        Sequence seq = DOTween.Sequence();
        seq.Insert(0f, DOTween.To(SetCrouchFloat, GetCrouchFloat(), 0f, blendTime).SetEase(Ease.OutCubic));
        seq.Insert(0f, DOTween.To(SetLevitateFloat, GetLevitateFloat(), 0f, blendTime).SetEase(Ease.OutCubic));
        seq.SetId("YamiChangeIdle");
        boneEyes.rotation = eyesStand.rotation;

    }

    [PunRPC]
    public void SetIdleYamiRPC(float blendTime)
    {
        SetIdle(blendTime);
    }

    public void SetIdleCrouch(float blendTime = 1f)
    {
        if (gm.MultiAndMaster())
        {
            pView.RPC("SetIdleCrouchYamiRPC", PhotonTargets.Others, blendTime);
        }
        // Crouching also zeroes the desired speed so the enemy stops moving.
        eds.AI.WorkingMemory.SetItem<float>("desiredSpeed", 0f);
        DOTween.Kill("YamiChangeIdle");
        Sequence seq = DOTween.Sequence();
        seq.Insert(0f, DOTween.To(SetCrouchFloat, GetCrouchFloat(), 1f, blendTime).SetEase(Ease.OutCubic));
        seq.Insert(0f, DOTween.To(SetLevitateFloat, GetLevitateFloat(), 0f, blendTime).SetEase(Ease.OutCubic));
        seq.SetId("YamiChangeIdle");
        boneEyes.rotation = eyesCrouched.rotation;
    }

    [PunRPC]
    public void SetIdleCrouchYamiRPC(float blendTime = 1f)
    {
        SetIdleCrouch(blendTime);
    }

    public void SetIdleLevitate(float blendTime = 1f)
    {
        if (gm.MultiAndMaster())
        {
            pView.RPC("SetIdleLevitateYamiRPC", PhotonTargets.Others, blendTime);
        }
        DOTween.Kill("YamiChangeIdle");
        Sequence seq = DOTween.Sequence();
        seq.Insert(0f, DOTween.To(SetCrouchFloat, GetCrouchFloat(), 0f, blendTime).SetEase(Ease.OutCubic));
        seq.Insert(0f, DOTween.To(SetLevitateFloat, GetLevitateFloat(), 1f, blendTime).SetEase(Ease.OutCubic));
        seq.SetId("YamiChangeIdle");
        boneEyes.rotation = eyesStand.rotation;
    }

    [PunRPC]
    public void SetIdleLevitateYamiRPC(float blendTime = 1f)
    {
        SetIdleLevitate(blendTime);
    }

    /// <summary>
    /// The early return keeps repeated calls (including echoed RPCs) from re-running the fade and
    /// shader switch. Hiding also removes the objective marker from the enemy.
    /// </summary>
    [PunRPC]
    public void SetStateToHidden()
    {
        if (hidden)
            return;

        if (gm.GetIsMultiplayer())
            pView.RPC("SetStateToHidden", PhotonTargets.Others);

        feetShadowOrb.DOIntensity(8f, 1f);
        // Resets the trail origin so the first shadow orb drops only after new movement.
        lastShadowTrailPos = transform.position;
        SelectShaderMode(SHADER_MODE.INVISIBLE);
        MonoSingleton<ObjectiveManager>.instance.ClearTarget(transform);
        hidden = true;
    }

    /// <summary>
    /// Reverses SetStateToHidden. The objective marker is not restored here; the final phase sets
    /// its own objective.
    /// </summary>
    [PunRPC]
    public void SetStateToVisible()
    {
        if (!hidden)
            return;

        if (gm.GetIsMultiplayer())
            pView.RPC("SetStateToVisible", PhotonTargets.Others);

        feetShadowOrb.DOIntensity(0f, 1f);
        SelectShaderMode(SHADER_MODE.DEFAULT);
        hidden = false;
    }

    /// <summary>
    /// A null target clears huntLookTarget to Vector3.zero, which BTSpecificUpdate reads as "not
    /// hunting". A real target stores a snapshot of the player's position and asks for a cover
    /// change. Every call interrupts the tree at CAUTION level.
    /// </summary>
    private void SetHuntTarget(EnemyDataScript.PlayerPerceptionData target_PD)
    {
        huntedPlayer = target_PD;
        if (target_PD == null)
        {
            huntLookTarget = Vector3.zero;
        }
        else
        {
            huntLookTarget = target_PD.player.transform.position;
            eds.AI.WorkingMemory.SetItem<bool>("changeCover", true);
        }
        eds.AI.WorkingMemory.SetItem<Vector3>("huntLookTarget", huntLookTarget);
        eds.InterruptBT(EnemyDataScript.InterruptionTypes.CAUTION);
    }

    /// <summary>
    /// Chooses where to wander. A random living player's position is jittered by up to
    /// wanderLTMaxRadius (except on the first call), then a cover is picked among those around it
    /// within 60% of the main cone distance (12 for a 20 unit cone). If none is found, partial
    /// covers are tried, then any nav point with no look target.
    /// </summary>
    public void SetWanderPoint(bool firstOne = false)
    {
        //get a player around the game
        GameObject player = MonoSingleton<GameManager>.instance.GetRandomAlivePlayer();
        if (player == null)
        {
            wanderLookTarget = Vector3.zero;
            wanderNavTarget = MonoSingleton<YamiBossFight>.instance.GetRandomNavPoint();
        }
        else
        {
            wanderLookTarget = player.transform.position;
            if (!firstOne)
                eds.CheckNearWalkablePos(ref wanderLookTarget, UnityEngine.Random.Range(0f, wanderLTMaxRadius));

            //get the best wander nav point available
            MonoSingleton<YamiBossFight>.instance.GetCoversAround(wanderLookTarget, eds.GetMainConeDistance() * 0.6f, wanderLookTarget + Vector3.up, ref navPoints);

            //if we found less wander points, widen the range so it can find one
            if (navPoints.Count == 0)
            {
                MonoSingleton<YamiBossFight>.instance.GetPartialCoversAround(wanderLookTarget, eds.GetMainConeDistance() * 0.6f, wanderLookTarget, ref navPoints);

                //no navpoints found, get a random one (very odd situation)
                if (navPoints.Count == 0)
                {
                    wanderLookTarget = Vector3.zero;
                    wanderNavTarget = MonoSingleton<YamiBossFight>.instance.GetRandomNavPoint();
                }
                else
                {
                    wanderNavTarget = navPoints[UnityEngine.Random.Range(0, navPoints.Count)];
                }
            }
            else
            {
                wanderNavTarget = navPoints[UnityEngine.Random.Range(0, navPoints.Count)];
            }
        }
    }
    #endregion

    /// <summary>
    /// Ignored while a flee is already pending. Otherwise it restarts the tree, stops any rotation
    /// tween, sets "flee" and cancels a pending throw. Something outside this code has to clear
    /// "flee" again.
    /// </summary>
    public void Flee()
    {
        if (eds.AI.WorkingMemory.GetItem<bool>("flee"))
            return;

        eds.ResetBT();
        DOTween.Kill("YamiRotation");
        eds.AI.WorkingMemory.SetItem<bool>("flee", true);
        eds.AI.WorkingMemory.SetItem<bool>("throwKunai", false);
    }

    /// <summary>
    /// Moves in a straight line over distance / leapSpeed seconds, capped at 1 s, with collision
    /// off until CompleteLeap. Also switches to the levitate pose, dissolves the body if visible,
    /// reuses or creates the leap effect, and plays the teleport sound. The master forwards the
    /// leap to the other clients.
    /// </summary>
    public void Leap(Vector3 pos)
    {
        if (gm.MultiAndMaster())
        {
            eds.pView.RPC("YamiLeapRPC", PhotonTargets.Others, pos);
        }
        leaping = true;
        float time = Vector3.Distance(transform.position, pos) / leapSpeed;

        if (time > 1f) time = 1f;
        eds.characterController.enabled = false;

        DOTween.Kill("YamiLeap");
        transform.DOMove(pos, time).SetEase(Ease.Linear).OnComplete(CompleteLeap).SetId("YamiLeap");

        SetIdleLevitate(0.5f);

        if (!hidden)
            Dissolve(1f, 0f, time, Ease.InQuart, 0f);

        if (shadowLeapFx == null)
        {
            GameObject go = Instantiate(shadowLeapFxGO, transform.position, Quaternion.identity) as GameObject;
            go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
            shadowLeapFx = go.GetComponent<ShadowLeapController_particles>();
        }

        shadowLeapFx.fxAtTheEnd = true;
        shadowLeapFx.parent = boneChest;
        shadowLeapFx.LL_Start();

        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/Teleport", gameObject);
    }
    [PunRPC]
    public void YamiLeapRPC(Vector3 pos)
    {
        Leap(pos);
    }

    /// <summary>
    /// Ends a leap. The character controller returns unless a kill is running. Kunai timers are
    /// pulled back so players get a moment to see the enemy first: a timer at 4 drops to 2 (1 s
    /// short of the default 3), and one at 1.5 drops to 0.5.
    /// </summary>
    public void CompleteLeap()
    {
        leaping = false;

        if(!killing)
            eds.characterController.enabled = true;

        eds.AbortPathfindAndMovement();

        if (shadowLeapFx != null)
            shadowLeapFx.LL_end();

        //make the player see a Yami when it arrives (at least once)
        for (int i = 0; i < yppds.Count; i++)
        {
            if (yppds[i].kunaiOnSightTimer > kunaiOnSightTime)
            {
                yppds[i].kunaiOnSightTimer = kunaiOnSightTime - 1f; //wait slightly before showing
            }
            else
            {
                yppds[i].kunaiOnSightTimer--;
                if (yppds[i].kunaiOnSightTimer < 0f)
                    yppds[i].kunaiOnSightTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Plays the leap visuals and sound without moving the enemy, and ends the effect after the
    /// given time.
    /// </summary>
    public void LeapCinematic(float time = 0.1f)
    {
        if (!hidden)
            Dissolve(1f, 0f, 0.1f, Ease.InQuart, 0f);

        if (shadowLeapFx == null)
        {
            GameObject go = Instantiate(shadowLeapFxGO, transform.position, Quaternion.identity) as GameObject;
            go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
            shadowLeapFx = go.GetComponent<ShadowLeapController_particles>();
        }

        shadowLeapFx.fxAtTheEnd = true;
        shadowLeapFx.parent = boneChest;
        shadowLeapFx.LL_Start();

        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/Teleport", gameObject);
        Invoke("CompleteLeapCinematic", time);
    }

    public void CompleteLeapCinematic()
    {
        if (shadowLeapFx != null)
            shadowLeapFx.LL_end();
    }

    //navigation (for now, the next point stuff)
    public void SetPathToNavPoint(YamiNavPoint next, bool midLeap = false)
    {
        //base: the approach logic
        YamiNavPoint current = GetCurrentNavPoint();

        // Encodes the route to next as tree flags: leapFirst (leap to "leapPos"), moveToNext (walk
        // to "moveTarget") and leapLast (leap to "leapPosEnd"). Going from high to high far away,
        // for example, leaps down to a floor neighbour, walks to a floor neighbour of the target,
        // then leaps up.
        if (current.floor > 0) //i am in a higher floor
        {
            if (next.floor == 0) //i want to got to the floor
            {
                if (current.floorNeighbours.Contains(next)) //The chosen navpoint is next to me
                {
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", next.transform.position);
                    eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
                    eds.AI.WorkingMemory.SetItem<bool>("moveToNext", false);
                    eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
                }
                else //The chosen navpoint is far from my position
                {
                    // The target is far on the floor, so the enemy leaps down to one of its own
                    // floor neighbours and walks the rest.
                    YamiNavPoint firstNeighbour = current.GetRandomFloorNeighbour();
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", firstNeighbour.transform.position);
                    eds.AI.WorkingMemory.SetItem<Vector3>("moveTarget", next.transform.position);
                    eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
                    eds.AI.WorkingMemory.SetItem<bool>("moveToNext", true);
                    eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
                }
            }
            else //i want to got to another floor navpoint
            {
                // Two high points closer than leapDistMax are joined by one direct leap.
                if ((current.transform.position - next.transform.position).magnitude < leapDistMax) //close enough
                {
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", next.transform.position);
                    eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
                    eds.AI.WorkingMemory.SetItem<bool>("moveToNext", false);
                    eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
                }
                else
                {
                    YamiNavPoint firstNeighbour = current.GetRandomFloorNeighbour();
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", firstNeighbour.transform.position);
                    eds.AI.WorkingMemory.SetItem<Vector3>("moveTarget", next.GetRandomFloorNeighbour().transform.position);
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPosEnd", next.transform.position);
                    eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
                    eds.AI.WorkingMemory.SetItem<bool>("moveToNext", true);
                    eds.AI.WorkingMemory.SetItem<bool>("leapLast", true);
                }
            }
        }
        else //i am in the floor
        {
            // Floor to floor is a plain walk with no leaps.
            if (next.floor == 0) //another floor navpoint
            {
                eds.AI.WorkingMemory.SetItem<Vector3>("moveTarget", next.transform.position);
                eds.AI.WorkingMemory.SetItem<bool>("leapFirst", false);
                eds.AI.WorkingMemory.SetItem<bool>("moveToNext", true);
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
            }
            else //higher floot navpoint
            {
                // From the floor, a single leap works only when the current point is listed as a
                // floor neighbour of the target.
                if (next.floorNeighbours.Contains(current)) //close enough
                {
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", next.transform.position);
                    eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
                    eds.AI.WorkingMemory.SetItem<bool>("moveToNext", false);
                    eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
                }
                else
                {
                    eds.AI.WorkingMemory.SetItem<Vector3>("moveTarget", next.GetRandomFloorNeighbour().transform.position);
                    eds.AI.WorkingMemory.SetItem<Vector3>("leapPosEnd", next.transform.position);
                    eds.AI.WorkingMemory.SetItem<bool>("leapFirst", false);
                    eds.AI.WorkingMemory.SetItem<bool>("moveToNext", true);
                    eds.AI.WorkingMemory.SetItem<bool>("leapLast", true);
                }
            }
        }

        //adicional, only when the yamiko's in the floor and not the only other yami in the floor
        if (midLeap && eds.AI.WorkingMemory.GetItem<bool>("moveToNext"))
        {
            // With midLeap, the walking leg becomes a leap ("leapMid").
            eds.AI.WorkingMemory.SetItem<bool>("moveToNext", false);
            eds.AI.WorkingMemory.SetItem<bool>("leapMid", true);
        }
        else
        {
            eds.AI.WorkingMemory.SetItem<bool>("leapMid", false);
        }
    }

    /// <summary>
    /// Finds an attack spot behind the player. On floor 0 it casts nine rays from the player in a
    /// fan; on higher floors it returns the nav point closest to the enemy among partial covers
    /// within 90% of the main cone distance. Vector3.zero marks a rejected ray, and false means
    /// nothing usable was found.
    /// </summary>
    private bool GetPosBehindPlayer(EnemyDataScript.PlayerPerceptionData ppd, float maxDist, ref Vector3 posBehind, float minDistSqr = 9f)
    {
        if (ppd == null)
            return false;

        //search a place to attack from, depending on which floor the player is aiming
        int floor = MonoSingleton<YamiBossFight>.instance.GetFloor(ppd.player.transform.position);

        if (floor == 0) //dont use navpoints (yami lags and people get annoyed)
        {
            Vector3 origin, direction;

            // With a camera, the fan starts from the camera backward direction at the player's
            // height plus 1; without one, from the player's transform and forward direction.
            if (ppd.pController.cameraController)
            {
                origin = ppd.pController.cameraController.transform.position;
                origin.y = ppd.player.transform.position.y + 1f;
                direction = -ppd.pController.cameraController.transform.forward;
                direction.y = 0f;
                direction.Normalize();
            }
            else
            {
                origin = ppd.pController.transform.position;
                direction = ppd.pController.transform.forward;
                direction.y = 0f;
                direction.Normalize();
            }

            //9 raycasts sweeping around the back direction
            GARRINO.RotateVector(ref direction, 88f, Vector3.up);

            v3list.Clear();

            RaycastHit hitInfo;
            Vector3 nav;

            // After the 88° turn, each ray rotates -22°, covering 88, 66, 44, 22, 0, -22, -44, -66
            // and -88 degrees from the base direction.
            for (int i = 0; i < 9; i++)
            {
                if (Physics.Raycast(origin, direction, out hitInfo, maxDist, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.NAVIGATION)))
                {
                    // The spot is pulled 0.5 units back from the wall, then kept only if walkable
                    // ground is near and it is farther from the origin than the square root of
                    // minDistSqr.
                    nav = hitInfo.point - direction * 0.5f;

                    if (eds.CheckWalkableFloor(ref nav, 2f))
                    {
                        if ((nav - origin).sqrMagnitude > minDistSqr)
                            v3list.Add(nav);
                        else
                            v3list.Add(Vector3.zero); //too close to the player
                    }
                    else
                    {
                        v3list.Add(Vector3.zero); //invalid position
                    }
                }
                else
                {
                    // A ray that hits nothing uses the point at full range and only checks that it
                    // is walkable.
                    nav = origin + direction * maxDist;
                    if (eds.CheckWalkableFloor(ref nav, 2f))
                    {
                        v3list.Add(nav);
                    }
                    else
                        v3list.Add(Vector3.zero); //invalid position
                }
                GARRINO.RotateVector(ref direction, -22f, Vector3.up);
            }

            v3list2.Clear();

            // Rays 2 to 6 (within 44° of the base direction) are preferred; the outer four are
            // used only when all the central ones failed.
            for(int i = 2; i < 7; i++)
            {
                if (v3list[i] != Vector3.zero)
                    v3list2.Add(v3list[i]);
            }

            if (v3list2.Count > 0)
            {
                posBehind = v3list2[UnityEngine.Random.Range(0, v3list2.Count)];
                return true;
            }

            v3list2.Clear();

            if (v3list[0] != Vector3.zero)
                v3list2.Add(v3list[0]);
            if (v3list[1] != Vector3.zero)
                v3list2.Add(v3list[1]);
            if (v3list[7] != Vector3.zero)
                v3list2.Add(v3list[7]);
            if (v3list[8] != Vector3.zero)
                v3list2.Add(v3list[8]);

            if (v3list2.Count > 0)
            {
                posBehind = v3list2[UnityEngine.Random.Range(0, v3list2.Count)];
                return true;
            }

            return false;
        }

        //higher floor cases use navPoints
        MonoSingleton<YamiBossFight>.instance.GetPartialCoversAroundPlayerHigh(ppd, eds.GetMainConeDistance() * 0.9f, ref navPoints, true);

        //else, choose the closest one
        YamiNavPoint result = null;
        float minDist = float.MaxValue;
        float tempDist;

        // Picks the cover closest to the enemy, so higher-floor approaches take the shortest leap.
        for (int i = 0; i < navPoints.Count; i++)
        {
            tempDist = (navPoints[i].transform.position - transform.position).sqrMagnitude;
            if (tempDist < minDist)
            {
                minDist = tempDist;
                result = navPoints[i];
            }
        }

        if (result != null)
        {
            posBehind = result.transform.position;
            return true;
        }

        return false;
    }

    /// <summary>
    /// A shinnen spot has to be within 1 unit of the enemy and at least 4 units from the stored
    /// shinnen position and from every live shinnen.
    /// </summary>
    public bool ValidPosForShinnen(Vector3 pos)
    {
        if (!GARRINO.CloserThanDistance(pos, transform.position, 1f))
            return false;

        if (GARRINO.CloserThanDistance(eds.AI.WorkingMemory.GetItem<Vector3>("shinnenPos"), pos, 4f))
            return false;

        for(int i = 0; i < createdShinnens.Count; i++)
        {
            if (GARRINO.CloserThanDistance(createdShinnens[i].transform.position, pos, 4f))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Keeps createdShinnens limited to shinnens that still exist, so spacing checks ignore
    /// exploded ones.
    /// </summary>
    public void YamiShinnenExploded(YamiShinnenController ysc)
    {
        createdShinnens.Remove(ysc);
    }

    /// <summary>
    /// Tries three throw origins in order: from where the enemy stands if SphereCastBetweenPoints
    /// returns false, then a shooting spot within 2 units, then one 3 to 5 units away, each of the
    /// last two reached by a leap first. fleeAfterwise sets the closing leap. Returns false and
    /// leaves the flags as they were if all three fail.
    /// </summary>
    public bool TryToThrowKunai(EnemyDataScript.PlayerPerceptionData ppd, bool fleeAfterwise = false)
    {
        if (ppd == null)
            return false;

        if (!GARRINO.SphereCastBetweenPoints(transform.position + Vector3.up * 1.1f, ppd.pController.boneChest.position, 0.1f, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.AI_VISION)))
        {
            SetKunaiTarget(ppd.pController);
            eds.AI.WorkingMemory.SetItem<bool>("leapFirst", false);
            eds.AI.WorkingMemory.SetItem<bool>("throwKunai", true);
            if (fleeAfterwise)
            {
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", true);
            }
            else
            {
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
            }
            return true;
        }

        Vector3 originChosen = transform.position;

        if (eds.CheckNearWalkablePosForShooting(ref originChosen, ppd.pController.boneChest.position, 2f, 1.7f))
        {
            SetKunaiTarget(ppd.pController);
            eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
            eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", originChosen);
            eds.AI.WorkingMemory.SetItem<bool>("throwKunai", true);
            if (fleeAfterwise)
            {
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", true);
            }
            else
            {
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
            }
            return true;
        }

        if (eds.CheckNearWalkablePosForShooting(ref originChosen, ppd.pController.boneChest.position, UnityEngine.Random.Range(3f, 5f), 1.7f))
        {
            SetKunaiTarget(ppd.pController);
            eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
            eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", originChosen);
            eds.AI.WorkingMemory.SetItem<bool>("throwKunai", true);
            if (fleeAfterwise)
            {
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", true);
            }
            else
            {
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Turns 180° around the vertical axis over 1 s, replacing any rotation tween already running.
    /// </summary>
    private void LastHitTurn()
    {
        Vector3 offset = 180f * Vector3.up;
        DOTween.Kill("YamiRotation");
        transform.DORotate(transform.rotation.eulerAngles + offset, 1f).SetEase(Ease.InOutQuad).SetId("YamiRotation");
    }

    private bool IsSeeingYami(EnemyDataScript.PlayerPerceptionData ppd)
    {
        return yppdsD[ppd].seeingYami;
    }
    /// <summary>
    /// Looks for a living player who is seen and also sees the enemy. With no preferred player, the
    /// first match wins. With one, the preferred player wins if they match; otherwise only the last
    /// other seen player in the list is tried.
    /// </summary>
    private bool IsAnyoneSeenAndSeeingYami(ref EnemyDataScript.PlayerPerceptionData ppd, EnemyDataScript.PlayerPerceptionData prefPlayer)
    {
        int prefIndex = -1;
        for (int i = 0; i < eds.playerPerception.Count; i++)
        {
            if (eds.playerPerception[i].pController.isDead())
                continue;

            if (eds.playerPerception[i].isBeingSeen)
            {
                if (prefPlayer != null)
                {
                    if (eds.playerPerception[i] == prefPlayer)
                    {
                        if (IsSeeingYami(prefPlayer))
                        {
                            ppd = prefPlayer;
                            return true;
                        }
                    }
                    else
                    {
                        prefIndex = i;
                    }
                }
                else if (IsSeeingYami(eds.playerPerception[i]))
                {
                    ppd = eds.playerPerception[i];
                    return true;
                }
            }
        }

        if (prefIndex != -1)
        {
            if (IsSeeingYami(eds.playerPerception[prefIndex]))
            {
                ppd = eds.playerPerception[prefIndex];
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same preference rule for sensed players, without checking seeingYami; callers test that
    /// themselves.
    /// </summary>
    private bool IsAnyoneSensedByYami(ref YamiPlayerPerceptionData yppd, EnemyDataScript.PlayerPerceptionData prefPlayer)
    {
        int prefIndex = -1;
        for (int i = 0; i < yppds.Count; i++)
        {
            if (yppds[i].ppd.pController.isDead())
                continue;

            if (yppds[i].ppd.isBeingSensed)
            {
                if (prefPlayer != null)
                {
                    if (yppds[i].ppd == prefPlayer)
                    {
                        yppd = yppds[i];
                        return true;
                    }
                    else
                        prefIndex = i;
                }
                else
                {
                    yppd = yppds[i];
                    return true;
                }
            }
        }

        if (prefIndex != -1)
        {
            yppd = yppds[prefIndex];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first living player who is sensed but not seen and closer than maxDistance.
    /// </summary>
    private bool IsAnyoneNotSeenAndSensed(ref EnemyDataScript.PlayerPerceptionData ppd, float maxDistance)
    {
        for (int i = 0; i < yppds.Count; i++)
        {
            if (yppds[i].ppd.pController.isDead())
                continue;

            if (!yppds[i].ppd.isBeingSeen && yppds[i].ppd.isBeingSensed && yppds[i].ppd.distanceToPlayer < maxDistance)
            {
                ppd = yppds[i].ppd;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reacts to being caught, at most once per discoveredCooldownTime: alert event, become
    /// visible, trigger reflex mode, then throw a kunai and leap away. If no throw spot exists, a
    /// check 1 s later attacks any player within 3 units.
    /// </summary>
    private void Discovered(EnemyDataScript.PlayerPerceptionData ppd)
    {
        if (!discoveredCooldownTimer.Stopped()) return;

        eds.perceptionInterface.AlertEvent();
        discoveredCooldownTimer.SetTarget(discoveredCooldownTime);
        SetStateToVisible();
        ActivateReflexMode(ppd, 1.5f);

        if (TryToThrowKunai(ppd, true))
        {
            eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);
        }
        else //if becomes needed, remove the try to throw kunai
        {
            StartCoroutine(KillPlayerIfNear());
        }
    }

    /// <summary>
    /// Does nothing when the reflex setting is off or the player is mid-kill. Otherwise it starts
    /// the camera's reflex mode on this enemy and tells the tree, through "shocked" and
    /// "shockTime", to hold for the same time.
    /// </summary>
    public void ActivateReflexMode(EnemyDataScript.PlayerPerceptionData ppd, float reflexTime)
    {
        if (!MonoSingleton<GameManager>.instance.data.local.game_reflex)
        {
            return;
        }
        if (ppd.pController.killing)
        {
            return;
        }
        ppd.pController.cameraController.ActivateReflexMode(transform, reflexTime);
        DOTween.Kill("YamiRotation");
        eds.AI.WorkingMemory.SetItem<bool>("shocked", true);
        eds.AI.WorkingMemory.SetItem<float>("shockTime", reflexTime);
    }

    /// <summary>
    /// The yield after each call spreads later players over following frames, but
    /// SetKillAragamiState ignores them while the first kill is pending, so only one player is
    /// attacked.
    /// </summary>
    private IEnumerator KillPlayerIfNear()
    {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < yppds.Count; i++)
        {
            if (yppds[i].ppd.pController.isDead())
                continue;

            if (yppds[i].ppd.distanceToPlayer > 3f)
                continue;

            SetKillAragamiState(yppds[i].ppd);
            yield return null; //only attack to one player
        }
    }
    /// <summary>
    /// The first target wins. Later calls are ignored until the tree clears "killAragami".
    /// </summary>
    public void SetKillAragamiState(EnemyDataScript.PlayerPerceptionData ppd)
    {
        if (eds.AI.WorkingMemory.GetItem<EnemyDataScript.PlayerPerceptionData>("killAragami") != null)
            return;

        eds.ResetBT();
        eds.AI.WorkingMemory.SetItem<EnemyDataScript.PlayerPerceptionData>("killAragami", ppd);
    }

    /// <summary>
    /// Only the master (or a single-player game) decides to create a shinnen; the master sends the
    /// position so clients spawn a matching copy through CreateYamiShinnenRPC.
    /// </summary>
    public void CreateShinnen()
    {
        if (gm.MultiAndNonMaster())
        {
            return;
        }
        if (gm.MultiAndMaster())
        {
            pView.RPC("CreateYamiShinnenRPC", PhotonTargets.Others, shinnenPos);
        }

        GameObject go = Instantiate(yamiShinnenGO, shinnenPos, Quaternion.identity) as GameObject;
        go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        createdShinnens.Add(go.GetComponent<YamiShinnenController>());
    }

    [PunRPC]
    public void CreateYamiShinnenRPC(Vector3 shinnenPos)
    {
        GameObject go = Instantiate(yamiShinnenGO, shinnenPos, Quaternion.identity) as GameObject;
        go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        createdShinnens.Add(go.GetComponent<YamiShinnenController>());
    }

    /// <summary>
    /// Spawns a homing kunai from the left hand. Within 5 units it aims straight at the chest with
    /// full attraction; farther away it aims at the chest plus lastPlayerDir. For example, a player
    /// moving 3 units per second gets the kunai aimed 3 units ahead.
    /// </summary>
    public void ThrowKunai()
    {
        GameObject go = Instantiate(yamiKunaiGO, boneArmLeftHand.position, Quaternion.identity) as GameObject;
        go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        go.tag = "Temp";
        go.GetComponent<YamiKunaiController>().SetSummoner(eds);
        go.GetComponent<YamiKunaiController>().SetTarget(kunaiTarget);
        go.GetComponent<YamiKunaiController>().attractionEnabled = true;

        if (GARRINO.CloserThanDistance(kunaiTarget.boneChest.position, transform.position, 5f))
        {
            go.transform.LookAt(kunaiTarget.boneChest.position);
            go.GetComponent<YamiKunaiController>().attraction = 1f;
        }
        else
        {
            go.transform.LookAt(kunaiTarget.boneChest.position + eds.lastPlayerDir);
        }
    }

    /// <summary>
    /// Fires one kunai straight at the target plus four more around it: the direction is tilted 60°
    /// off the aim line, then rotated 90° around it for each kunai, giving a ring of four with a
    /// 90° deviation limit.
    /// </summary>
    public void YamiAttack(int n)
    {
        Vector3 dir = kunaiTarget.boneChest.position - boneArmLeftHand.position; dir.Normalize();
        int kunais = 4;
        float x = 60f;
        float deviation = 360f / kunais;

        Vector3 cross = Vector3.Cross(Vector3.up, dir); cross.Normalize();
        Vector3 fDir = dir;

        GameObject go = Instantiate(yamiKunaiGO, boneArmLeftHand.position, Quaternion.identity) as GameObject;
        go.tag = "Temp";
        go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        go.GetComponent<YamiKunaiController>().SetSummoner(eds);
        go.GetComponent<YamiKunaiController>().SetTarget(kunaiTarget);
        go.transform.LookAt(boneArmLeftHand.position + fDir);
        GARRINO.RotateVector(ref fDir, x, cross);

        for (int i = 0; i < kunais; i++)
        {
            go = Instantiate(yamiKunaiGO, boneArmLeftHand.position, Quaternion.identity) as GameObject;
            go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
            go.GetComponent<YamiKunaiController>().SetSummoner(eds);
            go.GetComponent<YamiKunaiController>().SetTarget(kunaiTarget);
            go.GetComponent<YamiKunaiController>().maxDeviation = 90f;
            go.transform.LookAt(boneArmLeftHand.position + fDir);
            GARRINO.RotateVector(ref fDir, deviation, dir);
        }
    }

    public void AreaAttack()
    {
        areaAttackC.StartAreaAttack();
    }

    /// <summary>
    /// Clients get the master's random rotation, appear and wait values, so the area attack pattern
    /// is the same everywhere.
    /// </summary>
    [PunRPC]
    public void StartAreaAttackRPC(float[] rotRands, float[] appearRands, float[] waitRands)
    {
        if (!areaAttackC.gameObject.activeInHierarchy)
        {
            areaAttackC.gameObject.SetActive(true);
        }
        areaAttackC.rotRands = rotRands;
        areaAttackC.appearTimeRands = appearRands;
        areaAttackC.waitBeforeShootRands = waitRands;
        areaAttackC.DoStartAreaAttack();
    }

    /// <summary>
    /// Spawns the hand charge effect on the left hand at half scale, parented to the bone so it
    /// follows the animation.
    /// </summary>
    public void YamiHandCharge()
    {
        GameObject go = Instantiate(HandCharge, boneArmLeftHand.position, boneArmLeftHand.rotation) as GameObject;
        go.tag = "Temp";
        go.transform.localScale *= 0.5f;
        go.transform.parent = boneArmLeftHand;
    }

    public void YamiHandCharge_2()
    {
        GameObject goLeft = Instantiate(HandCharge, boneArmLeftHand.position, boneArmLeftHand.rotation) as GameObject;
        goLeft.tag = "Temp";
        goLeft.transform.localScale *= 0.5f;
        goLeft.transform.parent = boneArmLeftHand;

        // The right-hand copy uses fixed rotations instead of the bone's own.
        GameObject goRight = Instantiate(HandCharge, boneArmRightHand.position, Quaternion.Euler(24.0f, 95.0f, 319.0f)) as GameObject;
        goRight.tag = "Temp";
        goRight.transform.localScale *= 0.5f;
        goRight.transform.parent = boneArmRightHand;
        goRight.transform.localRotation = Quaternion.Euler(332.3f, 125.0f, 96.0f);
    }

    public void YamiHandCharge_small()
    {
        GameObject go = Instantiate(HandChargeSmall, hand.position, hand.rotation) as GameObject;
        go.tag = "Temp";
        go.transform.localScale *= 0.5f;
        go.transform.parent = hand;

        MonoSingleton<AudioManager>.instance.PostEvent("Aragami/ShadowPowers/Kunai/Throw");
    }

    public void YamiKame()
    {
        GameObject go = Instantiate(shadowkame, boneArmLeftHand.position, Yami.transform.rotation) as GameObject;
        go.tag = "Temp";
    }
    public void ImpactYami()
    {
        ImpactBanana.SetActive(true);
    }
    public void AragamiTateryu()
    {
        tateryu.SetActive(true);
    }

    /// <summary>
    /// Spawns a small projectile at one fifth scale that homes on the local player's
    /// "aragami:spine2" bone at the given speed (20 if not positive), and registers it with the
    /// player's AragamiYamiAttack component.
    /// </summary>
    public void YamiKameMini(float speed = 20f)
    {
        if (shadowkameMini != null)
        {
            GameObject go = Instantiate(shadowkameMini, hand.position, Yami.transform.rotation) as GameObject;
            go.tag = "Temp";
            go.transform.localScale *= 0.2f;
            MonoSingleton<GameManager>.instance.GetPlayer().transform.FindChildRecursive("aragami:spine2", ref go.GetComponent<DestroySmallAttack>().target);
            if (speed > 0f)
                go.GetComponent<DestroySmallAttack>().speed = speed;
            else
                go.GetComponent<DestroySmallAttack>().speed = 20f;

            try
            {
                MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<AragamiYamiAttack>().YamiAttack = go;
            }
            catch
            {

            }
        }
    }

    public void YamiKameMiniForward(float speed = 20f)
    {
        if (shadowkameMini != null)
        {
            GameObject go = Instantiate(shadowkameMini, hand.position, Yami.transform.rotation) as GameObject;
            go.tag = "Temp";
            go.transform.localScale *= 0.2f;

            GameObject shotTarget = new GameObject();
            Transform tpos = null; //player position
            MonoSingleton<GameManager>.instance.GetPlayer().transform.FindChildRecursive("aragami:spine2", ref tpos);

            // The target point lies 10 times the hand-to-chest vector from the hand, so the shot
            // keeps going straight past the player. A chest 2 units away puts the point 20 units
            // out.
            shotTarget.transform.position = hand.position + 10f * (tpos.position - hand.position);
            go.GetComponent<DestroySmallAttack>().target = shotTarget.transform;

            if (speed > 0f)
                go.GetComponent<DestroySmallAttack>().speed = speed;
            else
                go.GetComponent<DestroySmallAttack>().speed = 20f;

            try
            {
                MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<AragamiYamiAttack>().YamiAttack = go;
            }
            catch
            {

            }
        }
    }

    public void YamiKameMiniFail()
    {
        GameObject go = Instantiate(shadowkameMiniFail, hand.position, Yami.transform.rotation) as GameObject;
        go.tag = "Temp";
    }
    public void YamiCharge()
    {
        GameObject go = Instantiate(FXEnv, Yami.transform.position, Yami.transform.rotation) as GameObject;
        go.tag = "Temp";
    }
    public void YamiExplo()
    {
        GameObject go = Instantiate(FinalExplo, boneNeck.position, Yami.transform.rotation) as GameObject;
        go.tag = "Temp";
    }
    public void Attack2()
    {
        Attack2Particles.SetActive(true);
    }
    public void OndaYami()
    {
        GameObject go = Instantiate(ondaSombria, boneHip.position, boneHip.rotation) as GameObject;
        go.tag = "Temp";
    }
    public void Powersyami()
    {
        GameObject goLeft = Instantiate(powersYami, boneArmLeftHand.position, boneArmLeftHand.rotation) as GameObject;
        goLeft.tag = "Temp";
        goLeft.transform.localScale *= 0.5f;
        goLeft.transform.parent = boneArmLeftHand;

        GameObject goRight = Instantiate(powersYami, boneArmRightHand.position, boneArmRightHand.rotation) as GameObject;
        goRight.tag = "Temp";
        goRight.transform.localScale *= 0.5f;
        goRight.transform.parent = boneArmRightHand;
    }
    public void ChargeKunaiYami()
    {
        GameObject go = Instantiate(kunaiCreation, hand.position, hand.rotation) as GameObject;
        go.tag = "Temp";
        go.transform.SetParent(hand.transform);
        Debug.Log("ChargeKunai");

    }
    public void RhandCharge()
    {
        GameObject go = Instantiate(kunaiCreation, hand2.position, hand2.rotation) as GameObject;
        go.tag = "Temp";
        go.transform.SetParent(hand2.transform);

    }
    public void AragamiSoul()
    {
        GameObject go = Instantiate(ffatuo, hand2.position, hand2.rotation) as GameObject;
        go.tag = "Temp";
        go.transform.SetParent(hand2.transform);
    }

    /// <summary>
    /// Turns on the hand charge, blends the global texture from 0 to 1 over 1 s, and spawns the
    /// second kunai charge effect on the hand.
    /// </summary>
    public void ChargeKunaiYami_2()
    {
        HandCharge.SetActive(true);

        Debug.Log("Angry");
        ChangeTexture(1f);

        GameObject go = Instantiate(kunaiCreation_2, hand.position, hand.rotation) as GameObject;
        go.tag = "Temp";
        go.transform.SetParent(hand.transform);
        Debug.Log("ChargeKunai2");
    }

    /// <summary>
    /// Cinematic kunai thrown at the fixed cinematic transform. Homing and the collider are off,
    /// and the hit comes from HitDelay after 1.5 s.
    /// </summary>
    public void YamiKunai()
    {
        Vector3 dir = MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<PlayerController>().boneNeck.position
            - boneArmLeftHand.position;
        dir.Normalize();
        Vector3 fDir = dir;

        // The spawn point is offset in the hand's local space so the kunai appears just off the
        // palm.
        GameObject go = Instantiate(yamiKunaiGO,
            boneArmLeftHand.TransformPoint(-0.1f, 0f, 0.1f), Quaternion.identity) as GameObject;
        go.tag = "Temp";
        go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
        go.GetComponent<YamiKunaiController>().SetSummoner(eds);
        go.GetComponent<YamiKunaiController>().attractionEnabled = false;

        if (!kunaiCinematicTransform)
        {
            Debug.LogError("Asignar el kunaiTarget de la cinematica 1");
        }
        else go.GetComponent<YamiKunaiController>().customTarget = kunaiCinematicTransform;

        go.transform.LookAt(boneArmLeftHand.position + fDir);
        go.GetComponent<SphereCollider>().enabled = false;
        Debug.Log("YamiKunai");
        StartCoroutine(go.GetComponent<YamiKunaiController>().HitDelay(1.5f));
    }
    public void ChargeFail()
    {
        ChangeTexture(1f);

        GameObject go = Instantiate(kunaiCreation, hand.position, hand.rotation) as GameObject;
        go.tag = "Temp";
        go.transform.SetParent(hand.transform);

        Debug.Log("Kunai fail maybe stop sound here?");

    }
    public void DissolveChargefail()
    {

        GameObject go = Instantiate(shadowkameMiniFail, hand.position, Yami.transform.rotation) as GameObject;
        go.tag = "Temp";
        // Blends the global texture back from 1 to 0 over 3 s.
        ChangeTexture(3f, 1f, 0f);
    }

    public void LeapInsta()
    {
        GameObject go = Instantiate(LeapTrail, Yami.transform.position, Yami.transform.rotation) as GameObject;
        go.tag = "Temp";
    }

    public void DustLanding()
    {
        DustOnLanding.SetActive(true);
    }

    /// <summary>
    /// The getter always returns the start value, so the tween goes from inicial to value whatever
    /// the shader holds at the moment. By default it blends 0 to 1.
    /// </summary>
    public void ChangeTexture(float durationblend, float inicial = 0f, float value = 1f)
    {
        DOTween.To(() => { return inicial; }, x =>
        {
            Shader.SetGlobalFloat("_BlendYami", x);
        }, value, durationblend);
    }

    /// <summary>
    /// Sets the blend only on this body's property block, unlike ChangeTexture's global value.
    /// </summary>
    public void setBlendYami(float x)
    {
        bodyPropertyBlock.SetFloat("_BlendTexG", x);
    }

    #region keep

    [PunRPC]
    public void KillAragamiRPC(PlayerController player, float delay, float interpolationTime, float timeTillFade)
    {
        KillAragami(player.gameObject, delay, interpolationTime, timeTillFade);
    }

    /// <summary>
    /// Picks the kill position closest to the enemy among the eight spots around the player that
    /// pass CheckCapsuleStealthKill. If none passes, bestPos stays at Vector3.zero. The master
    /// forwards the kill to the other clients.
    /// </summary>
    public void KillAragami(GameObject player, float delay, float interpolationTime, float timeTillFade)
    {
        if (gm.MultiAndMaster())
        {
            pView.RPC("KillAragamiRPC", PhotonTargets.Others, player.GetComponent<PlayerController>(), delay, interpolationTime, timeTillFade);
        }
        SetStateToVisible();
        Vector3 killPosition, bestPos;
        bestPos = new Vector3();

        float minDist = Mathf.Infinity, distance = Mathf.Infinity;

        for (int i = 0; i < teleportCastDirections.Length; i++)
        {
            killPosition = player.transform.TransformPoint(teleportCastDirections[i] * 1.1f);

            if (CheckCapsuleStealthKill(killPosition, player.transform.position))
            {
                distance = Vector3.Distance(killPosition, transform.position);
                if (distance < minDist)
                {
                    minDist = distance;
                    bestPos = killPosition;
                }
            }
        }

        StartCoroutine(KillAragamiCoroutine(bestPos, player, delay, interpolationTime, timeTillFade));
        MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Yami/killAragami/Hand", player.gameObject);
    }

    /// <summary>
    /// Kill timeline: freeze both characters, wait delay, leap in and turn to face each other over
    /// half of interpolationTime, kill the player after interpolationTime + timeTillFade, flee and
    /// re-enable the tree 2.5 s later, and reset the animator 2 s after that. With 1 s for each
    /// parameter, the death lands at 3 s and the reset at 7.5 s.
    /// </summary>
    private IEnumerator KillAragamiCoroutine(Vector3 killPosition, GameObject player, float delay, float interpolationTime, float timeTillFade)
    {
        killing = true;
        SetStateToVisible();

        GameObject Auragami = Instantiate(AragamiAura, player.transform.position, player.transform.rotation) as GameObject;
        Auragami.transform.SetParent(player.transform);

        //stop Yami and the Player
        eds.DisableBT();
        PlayerController pc = player.GetComponent<PlayerController>();
        pc.animator.SetTrigger("YamiDeath");
        eds.characterController.enabled = false;
        pc.characterController.enabled = false;
        pc.InterruptActions();
        pc.shadowSystemsController.KageEnd();
        pc.stunned = true;
        player.GetComponent<IKControllerEdu>().StopLookAt(2f);

        //face each other
        Vector3 direction = player.transform.position - killPosition; // this gives you the desired direction of the rotation
        Quaternion rotationYamiko = Quaternion.LookRotation(direction); // converting the dirction into rotation
        // Adding 180° to the enemy's facing makes the player turn toward the enemy.
        Quaternion rotationAragami = rotationYamiko * Quaternion.Euler(0, 180f, 0); // converting the dirction into rotation out the aragami


        //wait
        yield return new WaitForSeconds(delay);

        //Yami teleports
        Leap(killPosition);
        characterController.enabled = false;
        // Only the master or a single-player game tweens both rotations; other clients use the
        // synced transforms.
        if (!gm.MultiAndNonMaster())
        {
            transform.DORotate(rotationYamiko.eulerAngles, interpolationTime * 0.5f, RotateMode.Fast);
            player.transform.DORotate(rotationAragami.eulerAngles, interpolationTime * 0.5f, RotateMode.Fast);
        }

        yield return new WaitForSeconds(interpolationTime + timeTillFade);
        player.GetComponent<PlayerController>().PlayerDie(this);

        yield return new WaitForSeconds(2.5f);

        //if the player dies flee, come back to wander later
        Flee();
        eds.BTEnabled = true;

        //return normal
        yield return new WaitForSeconds(2f);
        animator.SetTrigger("Reset");
        eds.characterController.enabled = true;
    }
    #endregion
    /// <summary>
    /// A kill spot is valid when a sphere cast of the enemy's radius from 1 unit above it toward
    /// the player hits a Player-tagged object first, and the enemy's capsule fits at the spot.
    /// </summary>
    public bool CheckCapsuleStealthKill(Vector3 killPosition, Vector3 enemyPosition)
    {
        RaycastHit hitInfo;
        float RaycastHeight = 1f;
        Vector3 rayDirection = enemyPosition - killPosition;

        Physics.SphereCast(killPosition + Vector3.up * RaycastHeight, characterController.radius, rayDirection, out hitInfo, rayDirection.magnitude, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.LIGHT_ATTACKS));

        return hitInfo.transform != null && hitInfo.transform.CompareTag("Player") && CheckCapsulesLocation(killPosition);
    }

    //check if the capsules that define the player and the shadows are inside an area
    private bool CheckCapsulesLocation(Vector3 killPosition)
    {
        // Builds a capsule shaped like the enemy's character controller standing at the kill spot;
        // any overlap with the movement layers rejects the spot.
        Vector3 capsuleBottom = killPosition + characterController.radius * Vector3.up;
        Vector3 capsuleTop = killPosition + (characterController.height - characterController.radius) * Vector3.up;

        if (!Physics.CheckCapsule(capsuleBottom, capsuleTop, characterController.radius, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.ARAGAMI_MOVEMENT))) //returns false if it's ok
        {
            if (GARRINO.IsDebug())
            {
                Debug.DrawLine(capsuleBottom, capsuleTop, Color.green);
            }
            return true;
        }
        else
        {
            if (GARRINO.IsDebug())
            {
                Debug.DrawLine(capsuleBottom, capsuleTop, Color.yellow);
            }
            return false;
        }
    }

    /// <summary>
    /// Spawns the shadow hand at the enemy's position only when withhand is set; it is not
    /// parented, so it stays where it was spawned.
    /// </summary>
    public void CastHandShadow()
    {
        if (withhand)
        {
            Instantiate(ShadowHand, this.gameObject.transform.position, this.gameObject.transform.rotation);
        }
    }

    /// <summary>
    /// Blends the global texture to its second look over 1 s and spawns the kill particles at the
    /// right hand.
    /// </summary>
    public void Yamikillyou()
    {
        ChangeTexture(1f);
        GameObject go = Instantiate(YamikillUparticles, hand2.position, hand2.rotation) as GameObject;
        go.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
    }

    /// <summary>
    /// Deactivates the shield object rather than destroying it, so StartAreaAttackRPC and the
    /// last-hit routine can turn it on again.
    /// </summary>
    public void DestroyShield()
    {
        areaAttackC.gameObject.SetActive(false);
    }

    public void ExpansiveWaveEffect()
    {
        GameObject waveinstance = Instantiate(expansiveWave, boneChest.position , Quaternion.identity) as GameObject;
        waveinstance.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
    }
}
