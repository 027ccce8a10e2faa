/*
 * Each frame, this component chooses which enemies the player can stealth-kill or which corpse
 * they face, then runs the chosen kill: it places the player, sets the animation, plays effects
 * and sends network messages. Update refreshes the nearby sets, the camera-aimed enemy and the
 * three targetEnemies slots. Slot 0 holds the leap target, slot 1 the ground or aerial target and
 * slot 2 the aimed corpse. Slots 0 and 1 are each tested against the StealthKillDatabase for a
 * fitting animation. Input reaches CheckSilentKill, and StartSilentKill or StartMultiKill then
 * call DoStealthKillAnimation, which picks an animation through SelectStealthKillAnimation. A
 * coroutine started in Start turns the head through the IK controller, and several queries return
 * one shared list that the next query overwrites.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.IO;


using static Constants;
using DG.Tweening;
using Path = System.IO.Path;

/// <summary>
/// Expects PlayerController, ShadowSystemsController, CharacterController, Animator and
/// IKControllerEdu on the same object, since each is fetched with GetComponent on this object.
/// </summary>
public class AssassinationSystemsController : MonoBehaviour {


    [Header("Assassination Systems")]

    public StealthKillDatabase stealthKillDatabase;

    /// <summary>
    /// Victim chosen when the assassinate button is pressed; SilentKillCondition compares it with
    /// the current slot 1 victim to detect a change during the hold, and placePlayerToKill reads
    /// its rotation.
    /// </summary>
    public GameObject selectedVictim;
    /// <summary>
    /// Victim of the kill in progress; set by StartSilentKill, StartMultiKill and the remote RPCs,
    /// and read by the effect methods to attach blood and spawn prefabs on it.
    /// </summary>
    public GameObject dyingVictim;

    /// <summary>
    /// Kill category of the kill in progress; SelectStealthKillAnimation may rewrite it through
    /// ref, and the animator receives it as TypeKill.
    /// </summary>
    public KillTypes killType = KillTypes.Base;

    /// <summary>
    /// Lower bound of the horizontal eye-to-hip distance for a leaping aerial kill, read by
    /// getAerialKillVictim when leaping is true.
    /// </summary>
    public float aerialLeapKillXZMinDistance;

    /// <summary>
    /// Last dead enemy found within 2 units by UpdateNearbyEnemy; UpdateNearbyEnemies clears it
    /// once nearbyCorpses is empty.
    /// </summary>
    public EnemyDataScript nearbyCorpse;

    /// <summary>
    /// Three slots refreshed by UpdateTargetEnemy: 0 is the leap target seen from the teleport
    /// location, 1 is the ground or aerial target, 2 is the aimed corpse.
    /// </summary>
    public VictimInfo[] targetEnemies;

    public VictimInfo emptyVictimInfo;
    public PlayerController playerController;
    public ShadowSystemsController shadowSystemsController;

    /// <summary>
    /// Angle in degrees from transform.forward; GetClosestEnemyInDistance (with inFOV) and
    /// GetCloserCorpseInDistance skip targets at this angle or wider.
    /// </summary>
    public float fieldOfView = 75;
    public float visionRange = 6;
    /// <summary>
    /// Main camera, fetched once in Start and used by getAimedCorpse and the aerial dot test.
    /// </summary>
    private GameObject cam;
    private CameraSettings cameraSettings;


    /// <summary>
    /// Reach for a ground kill from myPosition to the victim chest, used both as the
    /// CloserThanDistance limit and as the ray length in getBaseKillVictim; multiKillDistanceXZ
    /// replaces it when multiKill is set.
    /// </summary>
    public float killDistanceXZ = 2f;
    public float multiKillDistanceXZ = 3.5f;
    /// <summary>
    /// Largest accepted height difference between the kill position and the victim chest for a
    /// ground kill.
    /// </summary>
    public float killDistanceY = 1f;

    public float killRampDistanceY = 0.2f;

    /// <summary>
    /// Upper distance from the eyes to the victim hip for an aerial candidate, and the length of
    /// the final sphere cast before 1.5 capsule radii are added.
    /// </summary>
    public float aerialKillRayDistance = 50f;
    public float aerialKillXZDistance = 4f;
    public float aerialLeapKillXZDistance = 2.5f;
    public float aerialKillXZMinDistance = 1.5f;
    /// <summary>
    /// Minimum height of the eyes above the victim hip for an aerial kill; aerialLeapKillYDistance
    /// replaces it when leaping.
    /// </summary>
    public float aerialKillYDistance = 3f;
    public float aerialLeapKillYDistance = 3f;

    public float killMaxAngle = 1f;

    /// <summary>
    /// When no target or point of interest exists, true lets computeLookAtDirection pick random
    /// head directions by locomotion state, and false holds the head straight ahead.
    /// </summary>
    public bool randomLookAt = true;
    /// <summary>
    /// Forces computeLookAtDirection to choose a new random direction on its next pass; it is reset
    /// to false once used.
    /// </summary>
    public bool recalculateLookAt = true;

    public float eyesHigh = 1.425f;

    /// <summary>
    /// Filled once in Start from objects tagged POI, so objects tagged later are not included.
    /// </summary>
    public GameObject[] pointsOfInterest = null;

    /// <summary>
    /// Living, active enemies whose hip is within 50 units; UpdateNearbyEnemy adds and removes
    /// entries each frame rather than rebuilding the set.
    /// </summary>
    public HashSet<EnemyDataScript> nearbyEnemies = new HashSet<EnemyDataScript>();

    /// <summary>
    /// Dead, active, not-vanished enemies whose hip is within 2 units.
    /// </summary>
    public HashSet<EnemyDataScript> nearbyCorpses = new HashSet<EnemyDataScript>();


    /// <summary>
    /// Enemy nearest the camera centre line within markAngle and markDistance with a clear line of
    /// sight, or null; recomputed every Update.
    /// </summary>
    public EnemyController aimedEnemy = null;

    /// <summary>
    /// One hit result shared by every cast in this class, so it must be read right after the cast
    /// that filled it.
    /// </summary>
    RaycastHit raycastHelper;

    LevelState levelState;

    /// <summary>
    /// Scratch direction shared by the victim searches; it holds whatever the last search computed.
    /// </summary>
    private Vector3 rayDirection = Vector3.zero;

    /// <summary>
    /// Shared result list returned by GetEnemiesInDistance and GetCorpsesInDistance; each of those
    /// calls clears it first.
    /// </summary>
    private List<Transform> enemiesInDistance = null;

    /// <summary>
    /// Seconds the assassinate button must be held for a shadow kill; passed to GARRINO.HoldingButton.
    /// </summary>
    private float timerTriggerShadowKill = 1f;

    /// <summary>
    /// Starting angle limit in degrees for UpdateAimedEnemy; each accepted enemy narrows it to that
    /// enemy's angle.
    /// </summary>
    float markAngle = 7f;

    /// <summary>
    /// Seconds taken by the DOTween move and rotate that place the player for a table-based ground
    /// kill.
    /// </summary>
    public float killInterpolationTime = 0.25f;

    /// <summary>
    /// Position picked by the last SelectStealthKillAnimation call made through
    /// TestStealthKillAnimation; OnDrawGizmosSelected draws the capsule there.
    /// </summary>
    private Vector3 bestKillPosition = Vector3.zero;

    /// <summary>
    /// While false, Update skips all searches; SetActive(false) also clears aimedEnemy and every
    /// slot's victim.
    /// </summary>
    bool active = true;

    /// <summary>
    /// Set by SelectStealthKillAnimation when any candidate position passed
    /// CheckCapsuleStealthKill; it picks the gizmo colour.
    /// </summary>
    private bool spaceToKill = false;

    /// <summary>
    /// Pairs a candidate victim with the kill category found for it; it is serializable so the
    /// slots show in the inspector.
    /// </summary>
    [System.Serializable]
    public class VictimInfo {
        public GameObject victim;
        public Constants.KillTypes killType;

        public VictimInfo() {
            this.victim = null;
            this.killType = KillTypes.Base;
        }
    }

    /// <summary>
    /// Creates the three slots before any Start or Update, because UpdateTargetEnemy passes them by
    /// ref and writes their victim field directly.
    /// </summary>
    void Awake() {

        targetEnemies = new VictimInfo[3];
        targetEnemies[0] = new VictimInfo();
        targetEnemies[1] = new VictimInfo();
        targetEnemies[2] = new VictimInfo();
        emptyVictimInfo = new VictimInfo();
        playerController = GetComponent<PlayerController>();
        shadowSystemsController = GetComponent<ShadowSystemsController>();

        if(this.nearbyEnemies == null) {
            this.nearbyEnemies = new HashSet<EnemyDataScript>();
        }
        if(this.nearbyCorpses == null) {
            this.nearbyCorpses = new HashSet<EnemyDataScript>();
        }

        this.enemiesInDistance = new List<Transform>();
    }

    GameManager gm;

    // Use this for initialization
    void Start() {
        // Singletons are read here rather than in Awake; Update needs levelState, and Unity runs
        // Start before the first Update.
        gm = GameManager.instance;
        cam = gm.GetMainCamera();
        levelState = LevelState.instance;
        this.pointsOfInterest = GameObject.FindGameObjectsWithTag("POI");

        // The look-at coroutine keeps running for as long as the IK controller's ikActive stays
        // true.
        StartCoroutine(computeLookAtDirection());

        // Camera settings used by the client-side effect methods for shake and focus.
        this.cameraSettings = cam.GetComponent<CameraSettings>();

    }

    // Update is called once per frame
    void Update() {
        // An inactive controller does no searching, so the slots keep whatever SetActive(false)
        // left in them.
        if(!this.active)
            return;

        UpdateNearbyEnemies();
        UpdateAimedEnemy();
        UpdateTargetEnemy();
    }

    /// <summary>
    /// Clears aimedEnemy and each slot's victim but leaves each slot's killType unchanged.
    /// </summary>
    void Reset() {

        this.aimedEnemy = null;
        for(int i = 0; i < this.targetEnemies.Length; i++) {
            this.targetEnemies[i].victim = null;
        }

    }

    public void SetActive(bool active) {
        this.active = active;

        if(!active) {
            this.Reset();
        }

    }

    /// <summary>
    /// Moves one enemy between nearbyEnemies and nearbyCorpses according to its state and its hip
    /// distance from the player. Any exception while reading the hip position, such as a missing
    /// controller or bone, leaves both sets untouched for that enemy. A dead enemy counts as a
    /// corpse only within 2 units, when not vanished and active, and is always dropped from
    /// nearbyEnemies. A living enemy is kept within 50 units when active and is always dropped from
    /// nearbyCorpses; for example, a living enemy at 60 units is removed.
    /// </summary>
    void UpdateNearbyEnemy(EnemyDataScript ed) {
        float distance = float.MaxValue;
        try {
            distance = Vector3.Distance(this.transform.position, ed.enemyController.boneHip.transform.position);
        } catch(Exception) {
            return;
        }
        if(ed.isDead) {
            if(distance < 2f && !ed.enemyController.vanished && ed.gameObject.activeInHierarchy) {
                nearbyCorpses.Add(ed);
                this.nearbyCorpse = ed;
            } else {
                nearbyCorpses.Remove(ed);
            }
            // Remove if exists.
            nearbyEnemies.Remove(ed);
        } else {
            // Remove corpse.
            nearbyCorpses.Remove(ed);
            if(distance < 50f && ed.gameObject.activeInHierarchy) {
                nearbyEnemies.Add(ed);
            } else {
                // Remove if exists.
                nearbyEnemies.Remove(ed);
            }
        }
    }

    /// <summary>
    /// Chooses the enemy whose chest makes the smallest camera angle below markAngle, among enemies
    /// whose head is within markDistance of the player. A ray from the camera toward the chest must
    /// first hit an object tagged Enemy. Because angle shrinks to each accepted value, later
    /// enemies must beat it. Example: visible enemies at 5 and 3 degrees give the 3-degree one, and
    /// one at 8 degrees is skipped.
    /// </summary>
    void UpdateAimedEnemy() {

        float angle = markAngle;
        EnemyController retValue = null;
        // This local camera shadows the field of the same name inside this method.
        GameObject cam = gm.GetMainCamera();

        List<Transform> enemiesAround = this.GetEnemiesInDistance(this.transform.position, this.shadowSystemsController.markDistance);

        for(int i = 0; i < enemiesAround.Count; i++) {

            float enemyAngle = GARRINO.AngleCameraToTarget(cam.transform, enemiesAround[i].GetComponent<EnemyController>().boneChest);

            if(enemyAngle >= angle) {
                continue;
            }

            Vector3 positionIter = enemiesAround[i].GetComponent<EnemyController>().boneChest.position;
            // The ray length is capped at 100 units.
            float distance = Mathf.Min(Vector3.Distance(cam.transform.position, positionIter), 100);
            Vector3 direction = (enemiesAround[i].GetComponent<EnemyController>().boneChest.position - cam.transform.position).normalized;

            if(Physics.Raycast(cam.transform.position, direction, out this.raycastHelper, distance, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.MARK_ENEMY)) && this.raycastHelper.transform.CompareTag("Enemy")) {
                angle = enemyAngle;
                retValue = enemiesAround[i].GetComponent<EnemyController>();
            }


        }

        this.aimedEnemy = retValue;

    }


    /// <summary>
    /// Returns a new list holding enemies within distance of the player and within angle degrees of
    /// the camera view line. Only enemies for which the camera ray first hits an object tagged
    /// Enemy are included. The ray starts at the camera, but its length equals the search radius,
    /// which is measured from the player.
    /// </summary>
    public List<Transform> GetEnemiesInDistanceAndAngle(float distance, float angle) {
        float closestSqrDistance = Mathf.Infinity;
        GameObject cam = gm.GetMainCamera();

        List<Transform> enemiesAround = this.GetEnemiesInDistance(this.transform.position, distance);
        List<Transform> retValue = new List<Transform>();

        for(int i = 0; i < enemiesAround.Count; i++) {

            float enemyAngle = GARRINO.AngleCameraToTarget(cam.transform, enemiesAround[i].GetComponent<EnemyController>().boneChest);

            // An equal angle is accepted here, unlike the strict test in UpdateAimedEnemy.
            if(enemyAngle > angle) {
                continue;
            }

            // Enemies whose controller is a HikaruController or a SoraController are never
            // returned.
            if(enemiesAround[i].gameObject.GetComponent<EnemyController>() is HikaruController || enemiesAround[i].gameObject.GetComponent<EnemyController>() is SoraController) {
                continue;
            }

            Vector3 positionIter = enemiesAround[i].GetComponent<EnemyController>().boneChest.position;
            closestSqrDistance = Vector3.Distance(this.transform.position, positionIter);

            Vector3 direction = (enemiesAround[i].GetComponent<EnemyController>().boneChest.position - cam.transform.position).normalized;

            if(Physics.Raycast(cam.transform.position, direction, out this.raycastHelper, distance, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.MARK_ENEMY)) && this.raycastHelper.transform.CompareTag("Enemy")) {
                retValue.Add(enemiesAround[i].transform);
            }


        }

        return retValue;

    }

    /// <summary>
    /// Walks every level enemy, living or dead, so corpses are found too; nearbyCorpse keeps the
    /// last corpse found and is cleared only when no corpse remains.
    /// </summary>
    void UpdateNearbyEnemies() {
        for(int i = 0; i < levelState.levelEnemies.Count; i++) {
            UpdateNearbyEnemy(levelState.levelEnemies[i]);
        }
        if(this.nearbyCorpses.Count == 0) {
            this.nearbyCorpse = null;
        }
    }

    /// <summary>
    /// True only when SHADOW_LEAP_2 is unlocked and slot 0 holds a victim that passed this frame's
    /// animation test.
    /// </summary>
    public bool KillAvailableLeap() {
        if(!gm.data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHADOW_LEAP_2)) {
            return false;
        }
        return this.targetEnemies[0] != null && this.targetEnemies[0].victim != null;
    }

    void UpdateTargetEnemy() {
        // Returns early when no enemies are alive or the player cannot interact; the slots keep
        // their previous contents.
        if(levelState.aliveEnemies.Count == 0 || !playerController.CanInteract()) {
            return;
        }
        this.getLeapKillVictim(ref targetEnemies[0]);
        this.getGroundKillVictim(ref targetEnemies[1]);
        // Slot 1 tries a ground kill first and falls back to an aerial kill only when no ground
        // victim was found; the check uses Unity's bool conversion, so a destroyed object counts
        // as empty.
        if(!targetEnemies[1].victim) {
            this.getAerialKillVictim(ref targetEnemies[1]);
        }
        this.getAimedCorpse(ref targetEnemies[2]);

        // Slots 0 and 1 are cleared when no kill animation fits. Slot 0 is tested from the
        // teleport location and slot 1 from the player's position. Slot 2 holds a corpse and is
        // not tested.
        if(!this.TestStealthKillAnimation(targetEnemies[0], this.playerController.teleportLocation)) {
            targetEnemies[0].victim = null;
        }
        if(!this.TestStealthKillAnimation(targetEnemies[1], this.transform.position)) {
            targetEnemies[1].victim = null;
        }

    }

    /// <summary>
    /// Searches living, enabled, awake enemies that can be hit from above for one below the eyes. A
    /// candidate must lie within aerialKillRayDistance and be at least the Y threshold lower, with
    /// a horizontal offset between the minimum and maximum XZ distances. Without leaping, a
    /// sideways sphere cast must be clear and a second cast toward the hip must first hit an Enemy.
    /// When leaping, the eyes move to the teleport location and only the direct cast runs. v.victim
    /// ends null when nothing qualifies.
    /// </summary>
    public void getAerialKillVictim(ref VictimInfo v, float offset = 1.5f, bool leaping = false) {
        float sqrMagnitudeOld = 0;

        for(int i = 0; i < levelState.aliveEnemies.Count; i++) {

            EnemyDataScript enemyData = levelState.aliveEnemies[i];

            if(!enemyData.characterController.enabled) {
                continue;
            }

            if(enemyData.slept) {
                continue;
            }

            if(!enemyData.enemyController.CanBeHitAerial()) {
                continue;
            }


            Transform tIter = levelState.aliveEnemies[i].transform;

            if(!tIter.gameObject.activeInHierarchy) {
                continue;
            }

            Transform enemyBoneHip = enemyData.enemyController.boneHip;

            Vector3 eyePos;
            if(leaping) {
                // When leaping, the eyes' offset from the player root is added to the teleport
                // location to place the eyes where they will be after the leap.
                eyePos = playerController.teleportLocation + (playerController.boneEyes.position - this.transform.position);
            } else {
                eyePos = playerController.boneEyes.position;
            }

            // Positive when the eyes are above the hip.
            float yDirection = eyePos.y - enemyBoneHip.position.y;

            // first checking if short distance, and if below player!
            if(!GARRINO.CloserThanDistance(eyePos, enemyBoneHip.position, this.aerialKillRayDistance) || yDirection < 0 || Mathf.Abs(yDirection) < (leaping ? aerialLeapKillYDistance : aerialKillYDistance)) {
                continue;
            }

            rayDirection = enemyBoneHip.position - eyePos;


            Vector2 maxDistXZToKill = new Vector2(rayDirection.x, rayDirection.z);

            float killXZDistance = leaping ? this.aerialLeapKillXZDistance : this.aerialKillXZDistance;
            float killXZMinDistance = leaping ? this.aerialLeapKillXZMinDistance : this.aerialKillXZMinDistance;

            // Squared comparisons avoid a square root; with the defaults 4 and 1.5, horizontal
            // offsets from 1.5 to 4 units pass.
            if(maxDistXZToKill.sqrMagnitude > killXZDistance * killXZDistance || maxDistXZToKill.sqrMagnitude < killXZMinDistance * killXZMinDistance) {
                continue;
            }


            Vector3 rayDir, startPos;

            if(!leaping) {

                // Horizontal step of length offset (1.5 by default) toward the victim; the
                // downward cast starts from the end of this step.
                rayDir = offset * new Vector3(maxDistXZToKill.x, 0, maxDistXZToKill.y).normalized;
                startPos = eyePos + rayDir;

                // Any movement-layer hit along that step rejects the candidate. The cast uses a
                // sphere 1.5 times the capsule radius, starting slightly behind the eyes.
                if(Physics.SphereCast(eyePos - rayDir.normalized * base.GetComponent<CharacterController>().radius * (1.5f + playerController.capsuleSkinTeleport),
                    base.GetComponent<CharacterController>().radius * 1.5f, rayDir.normalized, out raycastHelper, rayDir.magnitude + base.GetComponent<CharacterController>().radius * 1.5f, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.ARAGAMI_MOVEMENT))) {
                    continue;
                }

                if(GARRINO.IsDebug() && gm.data.global.ARAGAMI_DEBUG.ASSASSINATION_LINES)
                    Debug.DrawRay((eyePos - rayDir * base.GetComponent<CharacterController>().radius), rayDir, Color.magenta);



                // The downward cast is aimed from the stepped point to the hip and starts 1.5
                // radii back along that line.
                rayDirection = enemyBoneHip.position - (eyePos + rayDir);
                startPos -= rayDirection.normalized * base.GetComponent<CharacterController>().radius * 1.5f;

            } else {

                rayDirection = enemyBoneHip.position - eyePos;
                startPos = eyePos - rayDirection.normalized * GetComponent<CharacterController>().radius * 1.5f;
            }

            // The first movement-layer hit must carry the Enemy tag; hitting anything else first
            // rejects the candidate.
            bool hitInfo = Physics.SphereCast(startPos, base.GetComponent<CharacterController>().radius * 1.5f, rayDirection, out raycastHelper, this.aerialKillRayDistance + base.GetComponent<CharacterController>().radius * 1.5f, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.ARAGAMI_MOVEMENT));

            if(!hitInfo || raycastHelper.transform == null) {
                continue;
            }

            if(raycastHelper.transform.tag != "Enemy") {
                continue;
            }


            // Dot of the aim direction with the camera forward, or with straight down when
            // leaping. The running best starts at 0, so the first candidate with a positive dot is
            // taken and the search returns.
            float dot = Vector3.Dot(rayDirection.normalized, leaping ? -Vector3.up : cam.transform.forward.normalized);

            if(GARRINO.IsDebug() && gm.data.global.ARAGAMI_DEBUG.ASSASSINATION_LINES)
                Debug.DrawRay(startPos, rayDirection, Color.magenta);

            if(dot > sqrMagnitudeOld) {
                sqrMagnitudeOld = dot;
                v.victim = tIter.gameObject;
                // A leaping search reports Ledge here; getLeapKillVictim then overwrites it with
                // Ceiling.
                v.killType = leaping ? KillTypes.Ledge : KillTypes.Aerial;
                return;
            }
        }

        v.victim = null;
    }

    public void getGroundKillVictim(ref VictimInfo v) {
        // The ground kill is measured from the current eye position.
        this.getBaseKillVictim(ref v, this.playerController.boneEyes.position);
    }

    /// <summary>
    /// Fills slot 0 only when the player can leap and land and SHADOW_LEAP_2 is unlocked. A Ledge
    /// teleport runs the ground search from the eyes' future position with the ledge check. A
    /// Ceiling teleport runs the leaping aerial search with no sideways step. Other teleport types
    /// clear the slot.
    /// </summary>
    public void getLeapKillVictim(ref VictimInfo v) {

        if(!playerController.canLeapAndLand || !gm.data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHADOW_LEAP_2)) {
            v.victim = null;
            return;
        }


        if(this.playerController.teleportType == PlayerController.TeleportType.Ledge) {
            this.getBaseKillVictim(ref v, this.playerController.teleportLocation + (this.playerController.boneEyes.position - this.transform.position), true);
            // killType is written even when no victim was found; only victim tells whether the
            // slot can be used.
            v.killType = KillTypes.Ledge;
        } else if(this.playerController.teleportType == PlayerController.TeleportType.Ceiling) {
            this.getAerialKillVictim(ref v, 0, true);
            v.killType = KillTypes.Ceiling;
        } else {
            v.victim = null;
            return;
        }

    }

    /// <summary>
    /// Finds the nearest living, enabled, awake enemy that can be hit from behind, whose chest is
    /// within reach of myPosition and within killDistanceY in height. A ray toward the chest must
    /// hit nothing on the movement layer that ignores enemies, and the same ray on the enemy layer
    /// must hit an Enemy-tagged collider. The closest match by squared distance is kept.
    /// </summary>
    public void getBaseKillVictim(ref VictimInfo v, Vector3 myPosition, bool ledge = false, bool multiKill = false) {


        float minSqrDistance = Mathf.Infinity;
        // Cleared first, so a null or empty enemy list leaves no stale victim.
        v.victim = null;

        if(levelState.aliveEnemies == null)
            return;
        for(int i = 0; i < levelState.aliveEnemies.Count; i++) {

            EnemyDataScript enemyData = levelState.aliveEnemies[i];

            if(enemyData.slept) {
                continue;
            }

            if(!enemyData.characterController.enabled) {
                continue;
            }

            if(!enemyData.enemyController.CanBeHitRear()) {
                continue;
            }

            Transform tIter = levelState.aliveEnemies[i].transform;

            if(!tIter.gameObject.activeInHierarchy) {
                continue;
            }

            Transform victimBoneChest = enemyData.enemyController.boneChest;

            if(!GARRINO.CloserThanDistance(myPosition, victimBoneChest.position, multiKill ? this.multiKillDistanceXZ : this.killDistanceXZ) || Mathf.Abs(myPosition.y - victimBoneChest.position.y) > this.killDistanceY) {
                continue;
            }

            rayDirection = victimBoneChest.position - myPosition;

            // Ledge comprobation.
            if(ledge && Vector3.Dot(-playerController.teleportNormal, rayDirection) < 0) {
                continue;
            }


            // A hit on the movement layer that ignores enemies means something blocks the path, so
            // the candidate is dropped (drawn red in debug). Only when that ray is clear is the
            // enemy layer checked.
            if(Physics.Raycast(myPosition, rayDirection, out raycastHelper, multiKill ? this.multiKillDistanceXZ : this.killDistanceXZ, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.ARAGAMI_MOVEMENT_NO_ENEMIES))) {
                if(GARRINO.IsDebug() && gm.data.global.ARAGAMI_DEBUG.ASSASSINATION_LINES)
                    Debug.DrawRay(myPosition, rayDirection, Color.red);
            } else if(Physics.Raycast(myPosition, rayDirection, out raycastHelper, multiKill ? this.multiKillDistanceXZ : this.killDistanceXZ, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.ENEMIES))) {

                if(GARRINO.IsDebug() && gm.data.global.ARAGAMI_DEBUG.ASSASSINATION_LINES)
                    Debug.DrawRay(myPosition, rayDirection, Color.green);
                if(raycastHelper.transform.tag != "Enemy") {
                    continue;
                }

                // Example: chests at squared distances 2.25 and 1.0 leave the second as the
                // victim.
                float sqrMagnitude = (myPosition - victimBoneChest.position).sqrMagnitude;

                if(sqrMagnitude < minSqrDistance) {
                    minSqrDistance = sqrMagnitude;
                    v.victim = tIter.gameObject;
                    v.killType = KillTypes.Base;
                }
            }

        }


    }

    /// <summary>
    /// Rates each position by the worst sight state any enemy within distance reports for it
    /// through CheckPosInSight, treating higher PosInCone values as worse. It returns the
    /// lowest-rated position, and ties go to the one nearest the player. positions needs at least
    /// one entry. minState starts at ALERT, so when every position rates above ALERT, positions[0]
    /// is returned.
    /// </summary>
    public UnityEngine.Vector3 chooseLessDangerousPosition(Transform[] positions, float distance) {

        UnityEngine.Vector3 position = positions[0].position;

        Vector3 currentPos = position;

        EnemyDataScript.PosInCone s = EnemyDataScript.PosInCone.NONE, s2 = EnemyDataScript.PosInCone.NONE, minState = EnemyDataScript.PosInCone.ALERT;


        for(int i = 0; i < positions.Length; i++) {
            currentPos = positions[i].position;

            // Reuses the shared enemiesInDistance list, which is overwritten on every iteration.
            List<Transform> enemiesInDist = GetEnemiesInDistance(currentPos, distance);


            s = EnemyDataScript.PosInCone.NONE;

            for(int j = 0; j < enemiesInDist.Count; j++) {
                s2 = enemiesInDist[j].GetComponent<EnemyDataScript>().CheckPosInSight(currentPos, true, 1.0f);

                if(s2 > s) {
                    s = s2;
                }
            }

            if(s < minState) {
                minState = s;
                position = positions[i].position;
            } else if(s == minState) {
                // Tie example: two positions both rated NONE, at squared distances 9 and 4 from
                // the player, give the second.
                if((positions[i].position - this.transform.position).sqrMagnitude < (position - this.transform.position).sqrMagnitude) {
                    position = positions[i].position;
                }
            }
        }

        return position;


    }

    /// <summary>
    /// Collects active, enabled, awake living enemies whose head is within distance of myPosition.
    /// It returns the shared enemiesInDistance list rather than a copy, and the next call here or
    /// to GetCorpsesInDistance clears it. A null enemy list returns a fresh empty list instead. An
    /// enemy whose data throws while being read is logged and skipped.
    /// </summary>
    public List<Transform> GetEnemiesInDistance(Vector3 myPosition, float distance) {
        enemiesInDistance.Clear();

        if(levelState.aliveEnemies == null)
            return new List<Transform>();
        for(int i = 0; i < levelState.aliveEnemies.Count; i++) {

            try {
                EnemyDataScript enemyData = levelState.aliveEnemies[i];


                if(!enemyData.gameObject.activeInHierarchy) {
                    continue;
                }

                if(!enemyData.characterController.enabled) {
                    continue;
                }

                if(enemyData.slept) {
                    continue;
                }

                Transform finalHeadT = enemyData.enemyController.boneHead;

                if(GARRINO.CloserThanDistance(myPosition, finalHeadT.position, distance)) {
                    enemiesInDistance.Add(enemyData.transform);
                }
            } catch {
                Debug.LogWarning("Null EnemyDataScript on levelStatealiveEnemies");
            }
        }

        return enemiesInDistance;
    }

    /// <summary>
    /// Among enemies within radialDistance, returns the one whose head is nearest position, or null
    /// when none qualify. With inFOV set, only heads within fieldOfView of the player's forward
    /// count, measured from position. getHip returns the hip bone instead of the enemy root.
    /// </summary>
    public Transform GetClosestEnemyInDistance(Vector3 position, float radialDistance = 10, bool inFOV = true, bool getHip = true) {
        Transform retValue = null;
        float minSqrDistance = Mathf.Infinity;

        // The result is read back from the shared enemiesInDistance field rather than from the
        // return value.
        GetEnemiesInDistance(position, radialDistance);

        if(enemiesInDistance == null) {
            return null;
        }

        for(int i = 0; i < this.enemiesInDistance.Count; i++) {

            Transform enemyHeadIter = this.enemiesInDistance[i];
            Transform headTIter = enemyHeadIter.GetComponent<EnemyDataScript>().enemyController.boneHead;
            if(inFOV && Vector3.Angle(headTIter.position - position, this.transform.forward) >= fieldOfView) {
                continue;
            }

            float sqrMagnitude = (position - headTIter.position).sqrMagnitude;
            if(sqrMagnitude < minSqrDistance) {
                minSqrDistance = sqrMagnitude;
                if(getHip) {
                    retValue = enemyHeadIter.GetComponent<EnemyDataScript>().enemyController.boneHip;
                } else {
                    retValue = enemyHeadIter;
                }
            }
        }
        return retValue;
    }

    /// <summary>
    /// Collects active bodies from deadEnemiesTemp, then from deadEnemies, whose hip is within
    /// distance of the player's own position. It fills and returns the shared enemiesInDistance
    /// list, with the same caveat as GetEnemiesInDistance.
    /// </summary>
    public List<Transform> GetCorpsesInDistance(Vector3 myPosition, float distance) {
        enemiesInDistance.Clear();

        if(levelState.deadEnemiesTemp == null)
            return new List<Transform>();
        for(int i = 0; i < levelState.deadEnemiesTemp.Count; i++) {

            Transform deadBodyIter = levelState.deadEnemiesTemp[i].transform;

            if(!deadBodyIter.gameObject.activeInHierarchy) {
                continue;
            }

            Transform deadBodyBoneHip = deadBodyIter.GetComponent<EnemyDataScript>().enemyController.boneHip;

            if(GARRINO.CloserThanDistance(deadBodyBoneHip.position, this.transform.position, distance)) {
                enemiesInDistance.Add(deadBodyIter);
            }
        }

        if(levelState.deadEnemies == null)
            return new List<Transform>();
        for(int i = 0; i < levelState.deadEnemies.Count; i++) {

            Transform deadBodyIter = levelState.deadEnemies[i].transform;

            if(!deadBodyIter.gameObject.activeInHierarchy) {
                continue;
            }

            Transform deadBodyBoneHip = deadBodyIter.GetComponent<EnemyDataScript>().enemyController.boneHip;

            if(GARRINO.CloserThanDistance(deadBodyBoneHip.position, this.transform.position, distance)) {
                enemiesInDistance.Add(deadBodyIter);
            }
        }

        return enemiesInDistance;
    }

    /// <summary>
    /// Picks a corpse within hideCorpseDistance whose hip direction from the camera has a dot with
    /// the camera forward above corpseAngle, so corpseAngle acts as a cosine. Example: 0.9 accepts
    /// hips within about 25 degrees of centre. The first corpse over the threshold is taken and the
    /// search returns; otherwise v.victim is null.
    /// </summary>
    public void getAimedCorpse(ref VictimInfo v) {
        float sqrMagnitudeOld = 0;

        if(GetCorpsesInDistance(this.transform.position, this.shadowSystemsController.hideCorpseDistance) != null) {
            // Iterates the shared list that GetCorpsesInDistance just filled.
            for(int i = 0; i < this.enemiesInDistance.Count; i++) {
                Transform deadBodyIter = enemiesInDistance[i];

                Transform deadBodyBoneHip = deadBodyIter.GetComponent<EnemyDataScript>().enemyController.boneHip;

                rayDirection = deadBodyBoneHip.position - cam.transform.position;


                float dot = Vector3.Dot(rayDirection.normalized, cam.transform.forward.normalized);

                if(GARRINO.IsDebug() && gm.data.global.ARAGAMI_DEBUG.ASSASSINATION_LINES)
                    Debug.DrawRay(cam.transform.position, rayDirection);

                if(dot > this.shadowSystemsController.corpseAngle && dot > sqrMagnitudeOld) {
                    sqrMagnitudeOld = dot;
                    v.victim = deadBodyIter.gameObject;
                    v.killType = KillTypes.Corpse;
                    return;
                }

            }
        }
        v.victim = null;
    }


    /// <summary>
    /// Returns the hip of the corpse nearest to position among those within fieldOfView of the
    /// player's forward, or null.
    /// </summary>
    public Transform GetCloserCorpseInDistance(Vector3 position, float radialDistance) {
        Transform retValue = null;
        float minSqrDistance = Mathf.Infinity;

        List<Transform> enemies = GetCorpsesInDistance(this.transform.position, radialDistance);

        for(int i = 0; i < enemies.Count; i++) {
            Transform enemyBoneHip = enemies[i].GetComponent<EnemyDataScript>().enemyController.boneHip;

            if(Vector3.Angle(enemyBoneHip.position - position, this.transform.forward) >= fieldOfView) {
                continue;
            }

            float sqrMagnitude = (position - enemyBoneHip.position).sqrMagnitude;
            if(sqrMagnitude < minSqrDistance) {
                minSqrDistance = sqrMagnitude;
                retValue = enemyBoneHip;
            }
        }
        return retValue;
    }


    /// <summary>
    /// Returns the POI nearest to position whose squared distance is below 10, about 3.16 units;
    /// otherwise it returns null.
    /// </summary>
    public Transform GetCloserPointOfInterest(Vector3 position, float radialDistance) {
        Transform retValue = null;
        float minSqrDistance = 10f;

        for(int i = 0; i < this.pointsOfInterest.Length; i++) {
            GameObject POIIter = this.pointsOfInterest[i];
            Transform POITTransform = POIIter.transform;
            {
                float sqrMagnitude = (position - POITTransform.position).sqrMagnitude;
                if(sqrMagnitude < minSqrDistance) {
                    minSqrDistance = sqrMagnitude;
                    retValue = POITTransform;
                }
            }
        }
        return retValue;
    }

    public Transform GetYamikoInDistance(Vector3 position, float radialDistance) {

        // An INVISIBLE state gives nothing to look at.
        if(GameManager.instance.GetYamiko().GetComponent<Yamiko>().GetState() == Yamiko.YAMIKO_STATE.INVISIBLE) {
            return null;
        }

        Transform retValue = null;
        Transform YamikoTransform = GameManager.instance.GetYamiko().GetComponent<Yamiko>().hipT;
        float sqrMagnitude = (position - YamikoTransform.position).sqrMagnitude;


        // The squared distance is compared with radialDistance as given; with 10 this accepts
        // Yamiko within about 3.16 units.
        if(sqrMagnitude < radialDistance) {
            retValue = YamikoTransform;
        }
        return retValue;
    }

    /// <summary>
    /// Looks for something to look at, in priority order: a visible nearby enemy, Yamiko, a tagged
    /// POI, then a visible corpse. The first one found wins; null means nothing qualifies.
    /// </summary>
    public Transform GetPointOfInterest(float radialDistance) {

        // Check if an enemy is visible.
        Transform retValue;
        retValue = GetClosestEnemyInDistance(this.playerController.boneEyes.position, radialDistance);

        // The raycast has no length limit; the enemy counts only if the first movement-layer hit
        // is tagged Enemy.
        if(retValue && Physics.Raycast(this.playerController.boneEyes.position, retValue.transform.position - this.playerController.boneEyes.position, out raycastHelper, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.ARAGAMI_MOVEMENT))
                && raycastHelper.transform.CompareTag("Enemy")) {
            return retValue;
        }

        retValue = GetYamikoInDistance(this.playerController.boneEyes.position, radialDistance);
        if(retValue) {
            return retValue;
        }
        retValue = GetCloserPointOfInterest(this.playerController.boneEyes.position, radialDistance);
        if(retValue) {
            return retValue;
        }

        retValue = GetCloserCorpseInDistance(this.playerController.boneEyes.position, radialDistance);

        // A corpse also needs its first movement-layer hit to be tagged Enemy.
        if(retValue && Physics.Raycast(this.playerController.boneEyes.position, retValue.transform.position - this.playerController.boneEyes.position, out raycastHelper, GARRINO.GetCollisionLayerMask(COL_LAYER_MASKS.ARAGAMI_MOVEMENT))
                && raycastHelper.transform.CompareTag("Enemy")) {
            return retValue;
        }

        return null;
    }

    /// <summary>
    /// Restarts the head look-at and makes the coroutine pick a fresh random direction on its next
    /// pass.
    /// </summary>
    public void RecalculateLookAt() {
        this.GetComponent<IKControllerEdu>().StartLookAt(1);
        recalculateLookAt = true;
    }

    /// <summary>
    /// Per-frame head-turn loop. It looks at the slot 1 victim, else the slot 0 victim, else the
    /// slot 2 corpse, each by hip, else at a point of interest within 10 units. With no target it
    /// picks a random, forward-biased direction whose spread, speed and hold time depend on the
    /// current locomotion state. A new direction is chosen when time runs out, right after tracking
    /// a target, or on request.
    /// </summary>
    IEnumerator computeLookAtDirection() {
        IKControllerEdu ikController = GetComponent<IKControllerEdu>();
        float time = 0.0f;
        Vector3 direction = Vector3.zero;

        Vector3 poiDirection = Vector3.zero;

        ikController.StartLookAt(1);

        bool fromPOI = false;

        float headSpeed = 2f;

        while(ikController.ikActive) {

            GameObject victim = null;



            if(this.targetEnemies[1].victim) {
                victim = this.targetEnemies[1].victim;
            } else if(this.targetEnemies[0].victim) {
                victim = this.targetEnemies[0].victim;
            } else {
                victim = this.targetEnemies[2].victim;
            }


            // GetPointOfInterest is consulted only when all three slots are empty.
            Transform poi = victim ? victim.GetComponent<EnemyDataScript>().enemyController.boneHip : this.GetPointOfInterest(10.0f);

            if(poi) {
                poiDirection = poi.position + new Vector3(0, 0, 0) - this.playerController.boneEyes.position;
                // The direction is converted into head-local space before SetIKHeadDirection
                // receives it.
                poiDirection = ikController.headT.transform.InverseTransformDirection(poiDirection);
                ikController.SetIKHeadDirection(poiDirection, 1.5f);
                fromPOI = true;
            } else if(randomLookAt) {
                // time counts down by deltaTime on each pass; at zero or below, a new random
                // direction is chosen.
                if(time <= 0.0f || fromPOI || recalculateLookAt) {
                    int automatonState = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash;

                    // Idle
                    if(automatonState == AutomatonController.idleState) {
                        // Idle example: x in -4..4 and z in 2..5 allow glances of up to about 63
                        // degrees sideways, held for 3 to 6 seconds.
                        direction = new Vector3(UnityEngine.Random.Range(-4.0f, 4.0f), 0.0f, UnityEngine.Random.Range(2.0f, 5.0f));
                        headSpeed = UnityEngine.Random.Range(0.5f, 2.0f);
                        time = UnityEngine.Random.Range(3.0f, 6.0f);

                    }
                    // Walk
                    else if(automatonState == AutomatonController.walkState) {
                        direction = new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), 0.0f, UnityEngine.Random.Range(2.0f, 5.0f));
                        headSpeed = UnityEngine.Random.Range(0.5f, 2.0f);
                        time = UnityEngine.Random.Range(3.0f, 6.0f);
                    }
                    // Accelerate
                    else if(automatonState == AutomatonController.accelerateState) {
                        // Fast states keep the head nearly straight (x within 0.5 against z of 15
                        // to 20) and refresh every 0.25 to 1 second.
                        direction = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.0f, UnityEngine.Random.Range(15.0f, 20.0f));
                        headSpeed = UnityEngine.Random.Range(4.0f, 5.0f);
                        time = UnityEngine.Random.Range(0.25f, 1.0f);
                    }
                    // Run
                    else if(automatonState == AutomatonController.runState) {
                        direction = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.0f, UnityEngine.Random.Range(15.0f, 20.0f));
                        headSpeed = UnityEngine.Random.Range(4.0f, 5.0f);
                        time = UnityEngine.Random.Range(0.25f, 1.0f);
                    }

                    // Right after a target is lost, the head turns back at speed 4 regardless of
                    // the random speed.
                    ikController.SetIKHeadDirection(direction, fromPOI ? 4 : headSpeed);

                    if(fromPOI) {
                        fromPOI = false;
                    }
                    if(recalculateLookAt) {
                        recalculateLookAt = false;
                    }


                }

            } else {
                // With randomLookAt off, the head looks straight ahead and this is reissued every
                // frame.
                direction = new Vector3(0.0f, 0.0f, 1.0f);
                headSpeed = UnityEngine.Random.Range(0.5f, 2.0f);
                time = UnityEngine.Random.Range(3.0f, 6.0f);
                ikController.SetIKHeadDirection(direction, headSpeed);
            }

            time -= Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Empties the collections and drops references to enemy objects and the slots.
    /// </summary>
    void OnDestroy() {
        if(this.nearbyEnemies != null) {
            this.nearbyEnemies.Clear();
        }

        if(this.nearbyCorpses != null) {
            this.nearbyCorpses.Clear();
        }

        if(this.enemiesInDistance != null) {
            this.enemiesInDistance.Clear();
        }

        nearbyCorpse = null;

        this.nearbyEnemies = null;
        this.pointsOfInterest = null;
        this.targetEnemies = null;
        this.emptyVictimInfo = null;

    }

    void OnDrawGizmos() {
    }
    /// <summary>
    /// Dry run of SelectStealthKillAnimation without a shadow kill, used to drop targets that have
    /// no fitting animation. killType is passed by ref into the VictimInfo, so the slot's category
    /// can be rewritten here, for example Ledge to Base, or Base to Orbit for a Yami.
    /// </summary>
    bool TestStealthKillAnimation(VictimInfo victimInfo, Vector3 killPosition) {

        StealthKillData bestKillInfo = null;
        bestKillPosition = new Vector3();
        int killSelector = 0;

        bool retValue = this.SelectStealthKillAnimation(victimInfo.victim, killPosition, false, ref victimInfo.killType, ref bestKillInfo, ref bestKillPosition, ref killSelector);

        return retValue;
    }


    /// <summary>
    /// Picks the animation entry and player position for a kill and returns them through the ref
    /// parameters. It returns false when the victim is null, the player is not the local one, the
    /// category has no entries, or no table entry leaves room. Shadow kills and Yami targets take a
    /// random entry and probe positions around the victim. Other kills score each enabled entry for
    /// the victim's enemy type by its stored offset.
    /// </summary>
    bool SelectStealthKillAnimation(GameObject dyingVictim, Vector3 killPosition, bool shadowKill, ref KillTypes killType, ref StealthKillData bestKillInfo, ref Vector3 bestKillPosition, ref int killSelector) {

        if(dyingVictim == null || !playerController.isMine) {
            return false;
        }

        if(shadowKill) {
            killType = KillTypes.Shadow;
        } else {
            // Ledge kills reuse the Base animation set.
            if(killType == KillTypes.Ledge) {
                killType = KillTypes.Base;
            }
        }


        bool isGreenSanileeshium = false;
        // Yami victims take Orbit animations for Base or Orbit kills and then follow the
        // random-entry path.
        if(dyingVictim.GetComponent<EnemyDataScript>().enemyType == EnemyTypes.Yami) {
            if(killType == KillTypes.Orbit || killType == KillTypes.Base) {
                isGreenSanileeshium = true;
                killType = KillTypes.Orbit;
            }
        }


        List<StealthKillData> killVector = new List<StealthKillData>();

        killVector = this.stealthKillDatabase.GetItemsFromCategory(killType);
        if(killVector.Count == 0) {
            Debug.LogError("No Kill Infos available for killType " + killType);
            return false;
        }


        bestKillInfo = killVector[0];
        float positionDistance = Mathf.Infinity, bestPositionDistance = positionDistance;
        killSelector = 0;
        bestKillPosition = new Vector3();

        Vector3 newKillPosition = new Vector3();

        spaceToKill = false;

        // Random path: tries every teleportCastDirections offset at toKillRange divided by 1, then
        // 2, then 3 (1.75, 0.875 and about 0.58 for shadow kills). It stops after the first radius
        // that yields any clear spot and keeps the clear spot nearest killPosition.
        if(shadowKill || isGreenSanileeshium) {

            killSelector = UnityEngine.Random.Range(0, killVector.Count);

            bestKillInfo = killVector[killSelector];

            int maxChecks = 3;


            float toKillRange = (shadowKill) ? 1.75f : 2.0f;

            for(int j = maxChecks; j > 0 && !spaceToKill; j--) {
                for(int i = 0; i < PlayerController.teleportCastDirections.Length; i++) {

                    newKillPosition = dyingVictim.transform.TransformPoint(PlayerController.teleportCastDirections[i] * (toKillRange / (maxChecks - j + 1)));


                    // CheckCapsuleStealthKill takes newKillPosition by ref, so the value kept is
                    // whatever it leaves there.
                    if(playerController.CheckCapsuleStealthKill(dyingVictim.transform.position, ref newKillPosition)) {
                        positionDistance = (Vector3.Distance(newKillPosition, killPosition));
                        if(positionDistance < bestPositionDistance) {
                            bestPositionDistance = positionDistance;
                            spaceToKill = true;
                            bestKillPosition = newKillPosition;
                        }
                    }
                }
            }


            // With no clear spot the player stays at killPosition, and this path still returns
            // true.
            if(!spaceToKill) {
                bestKillPosition = killPosition;
            }


        } else {

            foreach(StealthKillData kill in killVector) {
                if(!kill.enabled) {
                    continue;
                }

                if(kill.enemyType != dyingVictim.GetComponent<EnemyDataScript>().enemyType) {
                    continue;
                }


                if(GARRINO.IsDebug())
                    Debug.DrawLine(dyingVictim.transform.position, kill.killTranform.position, Color.red);

                // Each table entry stores its kill offset in the victim's local space.
                newKillPosition = dyingVictim.transform.TransformPoint(kill.killTranform.position);



                // Aerial and ceiling kills compare only horizontal squared distance; other kills
                // compare full 3D squared distance.
                if(killType == KillTypes.Aerial || killType == KillTypes.Ceiling) {

                    Vector2 kPos2 = new Vector2(killPosition.x, killPosition.z);
                    Vector2 nKPos2 = new Vector2(newKillPosition.x, newKillPosition.z);

                    if(playerController.CheckCapsuleStealthKill(dyingVictim.transform.position, ref newKillPosition)) {
                        spaceToKill = true;
                        positionDistance = (kPos2 - nKPos2).sqrMagnitude;
                    }

                } else {
                    if(playerController.CheckCapsuleStealthKill(dyingVictim.transform.position, ref newKillPosition)) {
                        spaceToKill = true;
                        positionDistance = (killPosition - newKillPosition).sqrMagnitude;
                    }
                }
                // The lowest distance wins, and killSelector becomes that entry's animationId.
                if(positionDistance < bestPositionDistance) {
                    bestPositionDistance = positionDistance;
                    bestKillInfo = kill;
                    bestKillPosition = newKillPosition;
                    killSelector = bestKillInfo.animationId;
                }
            }
            // The table path fails only when no entry passed the capsule check.
            if(!spaceToKill) {
                return false;
            }
        }

        //list to empty
        killVector.Clear();

        killVector = null;

        return true;
    }

    /// <summary>
    /// Carries out the kill on dyingVictim. It selects the animation, handles bosses, and then
    /// follows one of three paths: leap (ceiling or ledge), aerial from the current spot, or
    /// ground. It then sets the animator parameters, locally or also over RPC in multiplayer, and
    /// sends a heatmap event.
    /// </summary>
    void DoStealthKillAnimation(Vector3 killPosition, bool leap, bool shadowKill) {

        StealthKillData bestKillInfo = null;
        Vector3 bestKillPosition = new Vector3();
        int killSelector = 0;

        // Select best kill, killType may change.
        SelectStealthKillAnimation(dyingVictim, killPosition, shadowKill, ref killType, ref bestKillInfo, ref bestKillPosition, ref killSelector);


        if(GARRINO.IsDebug())
            Debug.DrawLine(dyingVictim.transform.position, bestKillPosition, Color.green);

        // A HikaruController with hitLast set dies through ChetoHikaru and nothing else here runs;
        // otherwise the attacker index is recorded. Every boss has its behaviour tree turned off.
        if(dyingVictim.GetComponent<EnemyDataScript>().IsBoss()) {
            if(dyingVictim.GetComponent<HikaruController>() != null) {
                if(dyingVictim.GetComponent<HikaruController>().hitLast) {
                    ChetoHikaru(dyingVictim);
                    return;
                } else {
                    dyingVictim.GetComponent<HikaruController>().SetAttackerIndex(gm.GetMyPlayerIndex());
                    dyingVictim.GetComponent<HikaruController>().itwasme = true;
                }
            }
            dyingVictim.GetComponent<EnemyDataScript>().DisableBT();
        }

        if(leap) {

            // Ceiling leap: the victim and animation go to AerialIdleBehaviour on the animator,
            // and no Die call is made here. The delay grows by 0.05 s per unit, so 10 units gives
            // 0.5 s.
            if(killType == KillTypes.Ceiling) {
                float distTelt = (dyingVictim.transform.position - playerController.teleportLocation).magnitude;

                float delay = distTelt * 0.05f;

                if(gm.GetIsMultiplayer()) {
                    int WarViewId = dyingVictim.GetComponent<PhotonView>().viewID;

                    // Other clients receive the delay, selector, type, victim view id and kill id,
                    // so PreAerialKillSettingsRemote can rebuild the same setup.
                    playerController.pView.RPC("PreAerialKillSettingsRemote", PhotonTargets.Others, delay, killSelector, (int)killType, WarViewId, bestKillInfo.id);

                    dyingVictim.GetComponent<PhotonView>().RPC("StopMovingRPC", PhotonTargets.MasterClient);
                    playerController.pView.RPC("LeapRemote", PhotonTargets.Others, playerController.teleportLocation, true);
                    playerController.pView.RPC("ChangeToHandRotatedRemote", PhotonTargets.Others);

                }

                playerController.ChangeToHandRotated();
                playerController.animator.GetBehaviour<AerialIdleBehaviour>().delay = delay;
                playerController.animator.GetBehaviour<AerialIdleBehaviour>().killSelector = killSelector;
                playerController.animator.GetBehaviour<AerialIdleBehaviour>().killType = killType;
                playerController.animator.GetBehaviour<AerialIdleBehaviour>().currentVictim = dyingVictim;
                playerController.animator.GetBehaviour<AerialIdleBehaviour>().bestKillInfo = bestKillInfo;
                // Disabling the victim's CharacterController stops it moving while the player
                // drops.
                dyingVictim.GetComponent<EnemyDataScript>().characterController.enabled = false;

                shadowSystemsController.Leap(playerController.teleportLocation, false);
            } else {

                // Ledge leap: teleports to the chosen kill position and kills at once.
                shadowSystemsController.Leap(bestKillPosition, true);

                // Orbit and Shadow kills turn the player toward the victim; other kinds copy the
                // entry's rotation relative to the victim.
                if(killType == KillTypes.Orbit || killType == KillTypes.Shadow) {
                    StartCoroutine(playerController.faceDirection(dyingVictim.transform.position - bestKillPosition, 0, 0));
                } else {
                    this.transform.rotation = dyingVictim.transform.rotation * bestKillInfo.killTranform.rotation;
                }

                // In multiplayer the master client runs the death through EnemyDieRPC, and other
                // clients see the leap through LeapRemote.
                if(!gm.GetIsMultiplayer()) {
                    dyingVictim.GetComponent<EnemyDataScript>().Die(killSelector, killType, 0.5f);
                } else {
                    dyingVictim.GetComponent<EnemyDataScript>().pView.RPC("EnemyDieRPC", PhotonTargets.MasterClient, killSelector, (int)killType);
                    playerController.pView.RPC("LeapRemote", PhotonTargets.Others, bestKillPosition, true);
                }

                PlayStealthKillEffects(bestKillInfo);

                if(gm.GetIsMultiplayer()) {
                    int warviewID = dyingVictim.GetComponent<PhotonView>().viewID;
                    int killID = bestKillInfo.id;
                    playerController.pView.RPC("PlayKillEffectsRemote", PhotonTargets.Others, killID, warviewID);
                }


            }

        }

        else if(killType == KillTypes.Aerial) {

            // Aerial kill from the current spot: both animator behaviours receive the victim and
            // kill data, and no Die call is made here.
            playerController.animator.GetBehaviour<AerialJumpBehaviour>().currentVictim = dyingVictim;
            playerController.animator.GetBehaviour<AerialJumpBehaviour>().bestKillInfo = bestKillInfo;


            Vector3 deltePosition = (dyingVictim.transform.position - this.transform.position);



            // Delay scales with the distance to the victim at 0.05 s per unit, as on the ceiling
            // path.
            float delay = deltePosition.magnitude * 0.05f;

            playerController.animator.GetBehaviour<AerialIdleBehaviour>().delay = delay;
            playerController.animator.GetBehaviour<AerialIdleBehaviour>().killSelector = killSelector;
            playerController.animator.GetBehaviour<AerialIdleBehaviour>().killType = killType;
            playerController.animator.GetBehaviour<AerialIdleBehaviour>().currentVictim = dyingVictim;
            playerController.animator.GetBehaviour<AerialIdleBehaviour>().bestKillInfo = bestKillInfo;
            if(gm.GetIsMultiplayer()) {
                int WarViewId = dyingVictim.GetComponent<PhotonView>().viewID;
                playerController.pView.RPC("PreAerialKillSettingsRemote", PhotonTargets.Others, delay, killSelector, (int)killType, WarViewId, bestKillInfo.id);
                dyingVictim.GetComponent<PhotonView>().RPC("StopMovingRPC", PhotonTargets.MasterClient);
            }
            dyingVictim.GetComponent<EnemyDataScript>().characterController.enabled = false;

        } else {

            // Ground kill: the victim's Die runs immediately with the chosen selector and type.
            dyingVictim.GetComponent<EnemyDataScript>().Die(killSelector, killType, 0.5f);

            if(killType == KillTypes.Shadow || killType == KillTypes.Orbit) {
                // Shadow and Orbit kills slide the player to the probed spot over 0.1 s while
                // turning to face the victim.
                StartCoroutine(playerController.faceLocation(dyingVictim.transform.position, bestKillPosition, 0.1f, 0));


                this.transform.DOMove(bestKillPosition, 0.1f);

                if(gm.GetIsMultiplayer()) {
                    dyingVictim.GetComponent<PhotonView>().RPC("EPlaceRPC", PhotonTargets.MasterClient, dyingVictim.transform.position);
                }

                playerController.KillSoundEvent();
            } else {
                // Table kills tween position and rotation over killInterpolationTime.
                placePlayerToKill(killInterpolationTime, this.transform, bestKillInfo.killTranform, bestKillPosition);
                if(gm.GetIsMultiplayer()) {
                    // Only a non-master client sends the victim's position to the master here.
                    if(!PhotonNetwork.isMasterClient) {
                        dyingVictim.GetComponent<PhotonView>().RPC("EPlaceRPC", PhotonTargets.MasterClient, dyingVictim.transform.position);
                    }
                }
            }


            PlayStealthKillEffects(bestKillInfo);

            if(gm.GetIsMultiplayer()) {
                int warviewID = dyingVictim.GetComponent<PhotonView>().viewID;
                int killID = bestKillInfo.id;
                playerController.pView.RPC("PlayKillEffectsRemote", PhotonTargets.Others, killID, warviewID);
            }

        }

        // In multiplayer the selector and type are also sent to other clients.
        if(MonoSingleton<GameManager>.instance.GetIsMultiplayer()) {
            this.AnimateKillMulti(killSelector);
        } else {
            this.AnimateKill(killSelector);
        }

        if(GARRINO.IsDebug())
            Debug.Log("animation " + bestKillInfo.name);

        if(this.dyingVictim != null) {
            UnityAnalyticsHeatmap.HeatmapEvent.Send("Kill", this.transform.position, this.dyingVictim.transform.position, Time.time, new Dictionary<string, object> { { "level", LevelState.instance.currentSceneData.sceneName }, { "enemyName", this.dyingVictim.name }, { "killType", (int)killType } });
        }

    }

    /// <summary>
    /// Sends the selector and type to other clients, sets them locally, then fires SilentKill
    /// through PlayerController.SetTrigger.
    /// </summary>
    void AnimateKillMulti(int killSel) {
        playerController.pView.RPC("SetKillVarsRemote", PhotonTargets.Others, killSel, (int)killType);
        playerController.animator.SetInteger("KillSelector", killSel);
        playerController.animator.SetInteger("TypeKill", (int)killType);
        playerController.SetTrigger("SilentKill");
        return;
    }


    /// <summary>
    /// Single-player counterpart: writes KillSelector and TypeKill and fires SilentKill directly on
    /// the animator, using the current killType field.
    /// </summary>
    void AnimateKill(int killSelector) {
        playerController.animator.SetInteger("KillSelector", killSelector);
        playerController.animator.SetInteger("TypeKill", (int)killType);
        playerController.animator.SetTrigger("SilentKill");
    }

    /// <summary>
    /// Remote side of an aerial or ceiling kill. It resolves the victim by view id, looks up the
    /// kill data by id, and fills the same animator behaviour fields the local player filled, then
    /// stops the victim's CharacterController.
    /// </summary>
    [PunRPC]
    public void PreAerialKillSettingsRemote(float delay, int killSelector, int killType, int WarViewId, int killID) {
        PhotonView view = PhotonView.Find(WarViewId);
        this.dyingVictim = view.gameObject;

        playerController.animator.GetBehaviour<AerialJumpBehaviour>().currentVictim = view.gameObject;

        playerController.animator.GetBehaviour<AerialIdleBehaviour>().delay = delay;
        playerController.animator.GetBehaviour<AerialIdleBehaviour>().killSelector = killSelector;
        playerController.animator.GetBehaviour<AerialIdleBehaviour>().killType = (KillTypes)killType;
        playerController.animator.GetBehaviour<AerialIdleBehaviour>().currentVictim = view.gameObject;
        playerController.animator.GetBehaviour<AerialIdleBehaviour>().bestKillInfo = this.stealthKillDatabase.GetItemByID(killID);
        view.gameObject.GetComponent<EnemyDataScript>().characterController.enabled = false;
    }

    /// <summary>
    /// Kills the given victim with selector 0 and the Base type, skipping positioning and effects.
    /// </summary>
    public void ChetoHikaru(GameObject dyingVictim) {

        dyingVictim.GetComponent<EnemyDataScript>().Die(0, KillTypes.Base, 0.5f);
    }

    /// <summary>
    /// Stops coroutines started under the name StendKillEvent; in Unity, a coroutine started from
    /// an IEnumerator is not stopped by name.
    /// </summary>
    public void StopKillEventCoroutine() {
        StopCoroutine("StendKillEvent");
    }

    /// <summary>
    /// Sets dyingVictim from the view id first, because the effect methods attach blood and spawn
    /// prefabs on it.
    /// </summary>
    [PunRPC]
    public void PlayKillEffectsRemote(int killID, int warviewID) {
        PhotonView view = PhotonView.Find(warviewID);

        this.dyingVictim = view.gameObject;

        StealthKillData bestKillInfo = this.stealthKillDatabase.GetItemByID(killID);
        this.PlayStealthKillEffects(bestKillInfo);
    }


    /// <summary>
    /// Camera shake, vibration and focus play only for the local player; blood, prefabs, slow
    /// motion and audio play on every copy.
    /// </summary>
    public void PlayStealthKillEffects(StealthKillData bestKillInfo) {

        if(playerController.isMine) {
            PlayStealthKillEffectsClient(bestKillInfo);
        }
        PlayStealthKillEffectsAll(bestKillInfo);
    }

    /// <summary>
    /// Ground counterpart of the aerial effects: entries flagged aerial are skipped here and played
    /// by PlayAerialKillEffectsClient.
    /// </summary>
    public void PlayStealthKillEffectsClient(StealthKillData bestKillInfo) {

        if(bestKillInfo.shakeInfos.Count > 0) {
            foreach(StealthKillData.ShakeInfo si in bestKillInfo.shakeInfos) {
                if(si.aerial) {
                    continue;
                }

                cameraSettings.ShakeCamera2(si.shakeForce, si.startTime, si.shakeDuration);
                gm.InputVibration(50, 50, si.shakeDuration, si.startTime);
            }
        }

        if(bestKillInfo.focusEffects.Count > 0) {
            foreach(StealthKillData.FocusEffect fe in bestKillInfo.focusEffects) {
                if(fe.aerial) {
                    continue;
                }
                // Focus tweens the field of view from the in-game FOV to that value plus
                // fovOffset.
                cameraSettings.FocusEffect(gm.data.local.display_fov_ingame, gm.data.local.display_fov_ingame + fe.fovOffset, fe.blur, fe.duration, fe.startTime, fe.speed, Ease.InQuad, Ease.OutQuad, false);

            }
        }
    }
    /// <summary>
    /// Blood runs only when the blood option is on. Each entry is spawned with its timing, attached
    /// to a victim bone with its offset, and played together with child systems whose names start
    /// with an underscore.
    /// </summary>
    public void PlayStealthKillEffectsAll(StealthKillData bestKillInfo) {

        if(bestKillInfo.bloodInfos.Count > 0 && MonoSingleton<GameData>.instance.local.game_blood) {
            foreach(StealthKillData.BloodInfo bi in bestKillInfo.bloodInfos) {
                GameObject bloodIter = (GameObject)Instantiate(bi.particleSystem);

                bloodIter.GetComponent<ParticleSystem>().startDelay = bi.bloodParticlesSeconds;
                bloodIter.GetComponent<ParticleSystem>().startLifetime = bi.bloodParticlesDuration;
                BloodProjector bloodProjector = bloodIter.GetComponentInChildren<BloodProjector>();
                if(bloodProjector) {
                    bloodProjector.delay = bi.bloodParticlesSeconds;
                }

                Transform bloodBone = dyingVictim.GetComponent<EnemyController>().BloodBoneToTransform(bi.bone);
                // The blood is registered with the victim before the bone check, so an entry whose
                // bone is missing stays registered but unattached.
                dyingVictim.GetComponent<EnemyController>().AddBlood(bloodIter);

                if(bloodBone == null) {
                    Debug.LogError("bloodBone not found! Skipping...");
                    continue;
                }
                bloodIter.name = bi.particleSystem.name;

                // SetParent with true keeps the world pose first; localScale and localPosition are
                // then set explicitly.
                bloodIter.transform.SetParent(bloodBone, true);

                bloodIter.transform.localScale = Vector3.one;

                bloodIter.transform.rotation = bloodBone.transform.rotation * bi.bloodTranformOffset.rotation;

                bloodIter.transform.localPosition = bi.bloodTranformOffset.position;

                bloodIter.GetComponent<ParticleSystem>().Play();
                foreach(Transform childIter in bloodIter.transform) {
                    if(childIter.name.StartsWith("_")) {
                        childIter.GetComponent<ParticleSystem>().startDelay = bi.bloodParticlesSeconds;
                        childIter.GetComponent<ParticleSystem>().Play();
                    }
                }

                // A negative decalDelay means no decal is projected.
                if(bi.decalDelay >= 0) {
                    BloodProjector decalProjector = bloodIter.GetComponentInChildren<BloodProjector>();
                    if(decalProjector != null) {
                        decalProjector.StartProjection(bi.decalDelay, bi.decalSize);
                    }
                }

                playerController.m_aragamiAudio.KillAudio(bestKillInfo.animationName);
            }
        }

        if(bestKillInfo.miscEffects.Count > 0) {
            foreach(StealthKillData.MiscEffect me in bestKillInfo.miscEffects) {

                Vector3 position = me.transformOffset.position;

                // Spawned at the victim, rotated by the victim rotation times the offset rotation,
                // then moved by the offset in local or world space.
                GameObject enemyEffectClone = Instantiate(me.gameObjectPrefab, dyingVictim.transform.position, dyingVictim.transform.rotation * me.transformOffset.rotation) as GameObject;

                Space space = Space.Self;
                if(me.worldSpace) {
                    space = Space.World;
                }

                enemyEffectClone.transform.Translate(position, space);

                // Shadow orbs get direction -1, the configured light range and a link back to
                // shadowSystemsController; shadow-kill clones play their own SilentKill with
                // selector 0.
                switch(me.type) {
                    case StealthKillData.MiscEffect.MISC_EFFECT_TYPE.SHADOW_ORB:
                        enemyEffectClone.GetComponent<ShadowOrbScript>().direction = -1;
                        enemyEffectClone.GetComponent<Light>().range = me.shadowOrbRange;
                        enemyEffectClone.GetComponent<ShadowOrbScript>().shadowSystem = shadowSystemsController;
                        break;

                    case StealthKillData.MiscEffect.MISC_EFFECT_TYPE.SHADOW_KILL:
                        enemyEffectClone.GetComponent<Animator>().SetInteger("KillSelector", 0);
                        enemyEffectClone.GetComponent<Animator>().SetTrigger("SilentKill");
                        break;
                }

                // A timeToDestroy of 0 or less leaves the clone alive.
                if(me.timeToDestroy > 0) {
                    Destroy(enemyEffectClone, me.timeToDestroy);
                }

            }
        }




        // The slow-motion sequence updates on unscaled time because of SetUpdate(true), so it
        // keeps running while time is slowed, and it carries the id TimeScale. It plays only when
        // a random roll is at or below slowMoChance. Each non-aerial entry waits startTime, then
        // eases the time scale from slowFactor back to 1 over its duration.
        if(bestKillInfo.slowMoInfos.Count > 0 && gm.data.local.game_slowmo_kills) {
            Sequence effect = DOTween.Sequence();
            effect.SetUpdate<Sequence>(true);
            effect.SetId("TimeScale");

            if(UnityEngine.Random.Range(0f, 1f) <= bestKillInfo.slowMoChance) {
                Debug.Log("Slow Motion!");

                foreach(StealthKillData.SlowMoInfo si in bestKillInfo.slowMoInfos) {
                    if(si.aerial) {
                        continue;
                    }
                    effect.AppendInterval(si.startTime);
                    effect.Append(DOTween.To(gm.SetTimeScale, si.slowFactor, 1.0f, si.duration).SetEase(Ease.InExpo));
                    playerController.m_aragamiAudio.AudioKillSlowMotion(bestKillInfo.animationName, si.startTime, si.duration);
                }
            }
        }

        playerController.m_aragamiAudio.KillAudio(bestKillInfo.animationName);

    }

    [PunRPC]
    public void PlayAerialKillEffectsRemote(int killID, int warviewID) {
        // Remote counterpart for aerial effects; dyingVictim must be set before the effects run.
        PhotonView view = PhotonView.Find(warviewID);

        this.dyingVictim = view.gameObject;

        StealthKillData bestKillInfo = this.stealthKillDatabase.GetItemByID(killID);
        PlayAerialKillEffects(bestKillInfo);
    }

    public void PlayAerialKillEffects(StealthKillData bestKillInfo) {

        // The same local-versus-everyone split as the ground effects.
        if(playerController.isMine) {
            PlayAerialKillEffectsClient(bestKillInfo);
        }
        PlayAerialKillEffectsAll(bestKillInfo);
    }

    /// <summary>
    /// Plays only entries flagged aerial, plus camera distance effects, which the ground path does
    /// not have.
    /// </summary>
    public void PlayAerialKillEffectsClient(StealthKillData bestKillInfo) {

        if(bestKillInfo.shakeInfos.Count > 0) {
            foreach(StealthKillData.ShakeInfo si in bestKillInfo.shakeInfos) {

                if(!si.aerial) {
                    continue;
                }

                cameraSettings.ShakeCamera2(si.shakeForce, si.startTime, si.shakeDuration);
                gm.InputVibration(50, 50, si.shakeDuration, si.startTime);
            }
        }

        if(bestKillInfo.focusEffects.Count > 0) {
            foreach(StealthKillData.FocusEffect fe in bestKillInfo.focusEffects) {
                if(!fe.aerial) {
                    continue;
                }
                cameraSettings.FocusEffect(gm.data.local.display_fov_ingame, gm.data.local.display_fov_ingame + fe.fovOffset, fe.blur, fe.duration, fe.startTime, fe.speed, Ease.InQuad, Ease.OutQuad, false);
            }
        }
        if(bestKillInfo.cameraTraslationEffects.Count > 0) {
            foreach(StealthKillData.CameraTraslationEffect cte in bestKillInfo.cameraTraslationEffects) {
                if(!cte.aerial) {
                    continue;
                }
                playerController.cameraController.DistanceEffect(cte.distanceOffset, cte.duration, cte.startTime);
            }
        }

    }
    /// <summary>
    /// Unlike the ground path, slow motion goes through SlowMotionEffect, it is rolled once for all
    /// entries, and only aerial misc prefabs spawn.
    /// </summary>
    public void PlayAerialKillEffectsAll(StealthKillData bestKillInfo) {

        if(bestKillInfo.slowMoInfos.Count > 0 && gm.data.local.game_slowmo_kills && UnityEngine.Random.Range(0f, 1f) <= bestKillInfo.slowMoChance) {
            Debug.Log("Slow Motion!");
            foreach(StealthKillData.SlowMoInfo si in bestKillInfo.slowMoInfos) {
                if(!si.aerial) {
                    continue;
                }
                gm.SlowMotionEffect(si.slowFactor, si.duration, si.startTime);
                playerController.m_aragamiAudio.AudioKillSlowMotion(bestKillInfo.animationName, si.startTime, si.duration);
            }
        }

        if(bestKillInfo.miscEffects.Count > 0) {
            foreach(StealthKillData.MiscEffect me in bestKillInfo.miscEffects) {
                if(!me.aerial) {
                    continue;
                }

                Vector3 position = me.transformOffset.position;
                // In world space only the offset's z is kept, applied along the victim's forward;
                // example: z 2 puts the prefab 2 units in front of the victim.
                if(me.worldSpace)
                    position = position.z * dyingVictim.transform.forward;

                GameObject enemyEffectClone = Instantiate(me.gameObjectPrefab, dyingVictim.transform.position + position, dyingVictim.transform.rotation * me.transformOffset.rotation) as GameObject;


                switch(me.type) {
                    case StealthKillData.MiscEffect.MISC_EFFECT_TYPE.SHADOW_ORB:
                        enemyEffectClone.GetComponent<ShadowOrbScript>().direction = -1;
                        enemyEffectClone.GetComponent<Light>().range = me.shadowOrbRange;
                        enemyEffectClone.GetComponent<ShadowOrbScript>().shadowSystem = shadowSystemsController;
                        break;

                    case StealthKillData.MiscEffect.MISC_EFFECT_TYPE.SHADOW_KILL:
                        enemyEffectClone.GetComponent<Animator>().SetInteger("KillSelector", 0);
                        enemyEffectClone.GetComponent<Animator>().SetTrigger("SilentKill");
                        break;
                }


                if(me.timeToDestroy > 0) {
                    Destroy(enemyEffectClone, me.timeToDestroy);
                }
            }
        }
    }


    /// <summary>
    /// Handles the assassinate press using slot 1 as the victim. With SHADOW_KILL unlocked and a
    /// non-boss victim, it starts a hold of timerTriggerShadowKill seconds: success gives a shadow
    /// kill and failure an ordinary kill. Otherwise an ordinary kill starts at once. It returns
    /// false when there is no press, the player cannot interact, or no victim exists.
    /// </summary>
    public bool CheckSilentKill() {
        // Input of shadow kill
        if(this.gm.playerInput.Assassinate.WasPressed && playerController.CanInteract()) {

            this.selectedVictim = targetEnemies[1].victim;
            if(this.selectedVictim == null) {
                return false;
            }

            if(this.gm.data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHADOW_KILL) && !this.selectedVictim.gameObject.GetComponent<EnemyDataScript>().IsBoss()) {
                StartCoroutine(GARRINO.HoldingButton(this.gm.playerInput.Assassinate, SilentKillCondition, SilentKillSuccedCallback, SilentKillFailCallback, SilentKillHoldingUpdateCallback, this.timerTriggerShadowKill));
            } else {
                this.StartSilentKill(1, this.transform.position, false);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Called during the hold with progress x; it keeps the shadow arm effect on and updates the
    /// interaction bar.
    /// </summary>
    void SilentKillHoldingUpdateCallback(float x) {
        this.shadowSystemsController.EmitShadowsArm(true);
        this.gm.GetInteractionBar().UpdateAction(this.gm.playerInput.Assassinate.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.KILL_SHADOW, x, true, true);
    }

    /// <summary>
    /// isLeapKill is a slot index: 0 for the leap target, 1 for the ground or aerial target, and 0
    /// also sends DoStealthKillAnimation down the leap path. Only the local player can start a
    /// kill, and the victim must report CanBeKilled. The slot is emptied before the kill runs.
    /// </summary>
    public bool StartSilentKill(int isLeapKill, Vector3 location, bool shadowKill) {

        if(!playerController.isMine) {
            return false;
        }

        GameObject newVictim = targetEnemies[isLeapKill].victim;

        if(newVictim != null && newVictim.GetComponent<EnemyDataScript>().CanBeKilled()) {
            selectedVictim = newVictim;
            dyingVictim = newVictim;
            playerController.StopControl();
            playerController.killing = true;
            newVictim.GetComponent<EnemyDataScript>().DisableMovement();
            // killType is copied from the slot before DoStealthKillAnimation, which may change it.
            killType = targetEnemies[isLeapKill].killType;
            targetEnemies[isLeapKill].victim = null;
            DoStealthKillAnimation(location, isLeapKill == 0, shadowKill);
            playerController.cameraController.DisableReflexMode();

            // A Base kill from slot 0 is relabelled Ledge after the kill, because
            // SelectStealthKillAnimation maps Ledge to Base; this makes the ledge achievement
            // fire.
            if(this.killType == KillTypes.Base && isLeapKill == 0) {
                killType = KillTypes.Ledge;
            }

            if(killType == KillTypes.Ceiling) {
                GameManager.instance.TriggerAchievement(GameManager.ACHIEVEMENTS.CEILING_KILL);
            } else if(killType == KillTypes.Ledge) {
                GameManager.instance.TriggerAchievement(GameManager.ACHIEVEMENTS.LEDGE_KILL);
            } else if(killType == KillTypes.Shadow) {
                // A shadow kill adds 1 Ki before its achievement.
                this.shadowSystemsController.AddKi(1);
                GameManager.instance.TriggerAchievement(GameManager.ACHIEVEMENTS.THE_DARKNESS);

            } else if(killType == KillTypes.Aerial) {
                float distance = Vector3.Distance(this.dyingVictim.transform.position, this.transform.position);
                // Aerial kills from more than 10 units away trigger GRAVITY_RUSH.
                if(distance > 10) {
                    GameManager.instance.TriggerAchievement(GameManager.ACHIEVEMENTS.GRAVITY_RUSH);
                }

            }
            return true;
        }
        return false;

    }



    /// <summary>
    /// Hold completed: a shadow kill on slot 1 from the current position.
    /// </summary>
    void SilentKillSuccedCallback() {
        this.shadowSystemsController.EmitShadowsArm(false);
        this.StartSilentKill(1, this.transform.position, true);
    }

    /// <summary>
    /// Hold not completed: an ordinary kill on the same slot.
    /// </summary>
    void SilentKillFailCallback() {

        this.shadowSystemsController.EmitShadowsArm(false);
        this.StartSilentKill(1, this.transform.position, false);
    }

    /// <summary>
    /// Polled during the hold. It stays true only while slot 1 still holds the same killable victim
    /// and KILL_GROUND is still active on the interaction bar. selectedVictim is updated on every
    /// poll, so after a change one poll fails and the next compares against the new victim.
    /// </summary>
    bool SilentKillCondition() {

        GameObject newVictim = this.targetEnemies[1].victim;

        bool retValue = false;

        if(newVictim != null && newVictim == this.selectedVictim && newVictim.GetComponent<EnemyDataScript>().CanBeKilled()) {
            retValue = true;
        } else {
            retValue = false;
        }

        selectedVictim = newVictim;

        if(!this.gm.GetInteractionBar().ActionActive(gm.playerInput.Assassinate.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.KILL_GROUND)) {
            return false;
        }

        return retValue;

    }

    /// <summary>
    /// Kills the given victim with a Base ground kill from location, without the local-player check
    /// and without touching the slots; every success triggers WOMBO_COMBO.
    /// </summary>
    public bool StartMultiKill(Vector3 location, GameObject newVictim) {

        if(newVictim != null && newVictim.GetComponent<EnemyDataScript>().CanBeKilled()) {
            selectedVictim = newVictim;
            dyingVictim = newVictim;
            playerController.StopControl();
            playerController.killing = true;
            newVictim.GetComponent<EnemyDataScript>().DisableMovement();
            killType = KillTypes.Base;
            DoStealthKillAnimation(location, false, false);
            playerController.cameraController.DisableReflexMode();
            GameManager.instance.TriggerAchievement(GameManager.ACHIEVEMENTS.WOMBO_COMBO);
            return true;
        }
        return false;
    }

    void OnDrawGizmosSelected() {

        // Draws only in play mode, in debug, and after a kill position was chosen.
        if(UnityEngine.Application.isPlaying && GARRINO.IsDebug() && playerController != null && bestKillPosition != Vector3.zero) {

            // Foot and head spheres sit one radius above the base and one radius below
            // standHeight, outlining the player capsule at that spot.
            var leg = bestKillPosition + playerController.characterController.radius * Vector3.up;
            var head = bestKillPosition + (playerController.standHeight - playerController.characterController.radius) * Vector3.up;

            Gizmos.color = (spaceToKill) ? Color.cyan : Color.gray;
            Gizmos.DrawWireSphere(leg, playerController.characterController.radius);
            Gizmos.DrawWireSphere(head, playerController.characterController.radius);
        }
    }


    /// <summary>
    /// Tweens the player to bestKillPosition and to the victim's rotation combined with the entry's
    /// rotation, both over delay seconds. The rotation uses selectedVictim, which the kill starters
    /// set to the same object as dyingVictim.
    /// </summary>
    public void placePlayerToKill(float delay, Transform fromTransform, GARRINO.CustomTransform toTransform, Vector3 bestKillPosition) {

        Quaternion targetRotation = selectedVictim.transform.rotation * toTransform.rotation;

        Vector3 targetPosition = bestKillPosition;

        this.transform.DOMove(targetPosition, delay);
        this.transform.DORotate(targetRotation.eulerAngles, delay);
    }
}
