/*
 * Drives the local player's character: Update reads movement, crouch, sprint and the shadow
 * actions from GameManager's input, and the Animator's locomotion states call UpdateMotion to move
 * the CharacterController. A set of flags (dead, cinematic, killing, leaping, stunned,
 * castingTechnique) gates control through CanMove, so callers take control away and give it back
 * by setting and clearing them. Aiming casts along the camera's view to pick a leap or shadow
 * destination, which ShadowSystemsController and AssassinationSystemsController use, and the
 * aiBlackboard is told about movement, landings, kills, noise and death. It also tracks the
 * numbered trigger area the player is in, runs death and respawn, moves the sword between bones
 * and sets shader properties on every material. Networked copies skip everything gated on isMine,
 * and some actions are mirrored through Photon RPCs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player character. Reads the player's input through GameManager, moves the CharacterController
/// and keeps the state the rest of the game asks about: dead, crouching, sprinting, leaping, killing,
/// stunned, cinematic. The Animator's state machine behaviours call back into it.
/// </summary>
public class PlayerController : MonoBehaviour
{
    #region Types

    /// <summary>
    /// The kind of surface AimShadowPowers picked; the leap preview and CheckHiddenStatus both
    /// receive it.
    /// </summary>
    public enum TeleportType
    {
        Ground,
        Ceiling,
        Wall,
        Ledge
    }

    public enum Cover
    {
        NoCover,
        Left,
        Right
    }

    /// <summary>
    /// One texture set per skin. SetSkin matches each texture to a material by the name of that
    /// material's current main texture.
    /// </summary>
    [Serializable]
    public class PlayerSkin
    {
        public Texture texBody;
        public Texture texDetails;
        public Texture texHead;
        public Texture texScarf;
        public Texture texCloth;
    }

    #endregion

    #region Components

    /// <summary>
    /// Whether this instance is the local player. Awake derives it from the PhotonView and sets it
    /// true when there is none.
    /// </summary>
    public bool isMine = true;
    public PhotonView pView;
    public Animator animator;
    public CharacterController characterController;
    public ShadowSystemsController shadowSystemsController;
    public AssassinationSystemsController assassinationSystemsController;
    public CameraController cameraController;
    public GameObject targetCamera;
    public AudioAragami m_aragamiAudio;
    /// <summary>
    /// The numbered area the player is in; a shared placeholder with id -1 stands for being in no
    /// area.
    /// </summary>
    public LevelState.PlaygroundInfo currentPlayground;

    #endregion

    #region Bones and visuals

    public Transform boneEyes;
    public Transform boneChest;
    public Transform boneNeck;
    public Transform boneHip;
    public Transform boneArmRightLower;
    public Transform boneWeapon;
    public Transform boneKunai;
    public Transform boneSheathe;
    /// <summary>
    /// Their local poses at Awake are stored by index in extraBonesPositions and
    /// extraBonesRotations, and ResetExtraBones puts them back.
    /// </summary>
    public List<Transform> extraBones = new List<Transform>();

    public Transform sword;
    /// <summary>
    /// Awake overwrites these from the sword's own local transform whenever a sword is set;
    /// ChangeToSheathe restores them.
    /// </summary>
    public Quaternion swordLocalRotation;
    public Vector3 swordLocalPosition;
    public Vector3 swordLocalScale = Vector3.one;
    public GameObject bells;
    public GameObject nameLabel;

    public List<PlayerSkin> skins = new List<PlayerSkin>();
    public int skinIndex = 0;
    public List<Material> extraMaterials = new List<Material>();

    #endregion

    #region Movement

    /// <summary>
    /// Movement speeds in units per second, chosen by UpdateMotion.
    /// </summary>
    public float walkSpeed = 3.5f;
    public float sprintSpeed = 7f;
    public float crouchSpeed = 2f;
    /// <summary>
    /// Downward acceleration added to verticalSpeed on every motion frame.
    /// </summary>
    public float gravity = 20f;
    public float turnSpeed = 10f;

    /// <summary>
    /// The speed UpdateMotion chose most recently; ReadInput sends input magnitude times this value
    /// to the animator.
    /// </summary>
    public float speed;
    /// <summary>
    /// Input magnitude clamped to 0..1; set to zero whenever the player cannot move.
    /// </summary>
    public float controllerSpeed;
    public Vector3 direction;
    public Vector3 motion;
    /// <summary>
    /// Written in LateUpdate, so during Update it holds the final position of the previous frame.
    /// </summary>
    public Vector3 posBefore;

    /// <summary>
    /// Awake overwrites the stand height and centre from the CharacterController when there is one.
    /// </summary>
    public float standHeight = 1.8f;
    public Vector3 standCenter = new Vector3(0f, 0.9f, 0f);
    public float crouchHeight = 1.1f;
    /// <summary>
    /// Extra clearance below the capsule check in CheckCapsuleStealthKill.
    /// </summary>
    public float capsuleSkinTeleport = 0.05f;
    /// <summary>
    /// How far below the aimed point a wall arrival is placed.
    /// </summary>
    public float wallLeapOffset = 1f;
    public float inactiveTime = 10f;
    /// <summary>
    /// Seconds Die waits before setting fullDead and restarting; QuickDie sets this to 0.
    /// </summary>
    public float deathTime = 3f;

    #endregion

    #region State

    public bool leaping;
    public bool killing;
    public bool stunned;
    /// <summary>
    /// Set by CheckPanicMovement and cleared by DoEndSlide or Reset; while it is set, timeSliding
    /// counts seconds of scaled time.
    /// </summary>
    public bool sliding;
    public float timeSliding;
    public bool cinematic;
    public bool creatingShadow;
    public bool castingTechnique;
    /// <summary>
    /// IsCrouching treats this as crouching alongside the toggled state, without changing the
    /// capsule.
    /// </summary>
    public bool crouchTrigger;
    public bool usingBells;
    public bool waiting;
    public bool aimingValid;
    /// <summary>
    /// Result of the last AimShadowPowers: true when the destination is hidden and energy is left.
    /// </summary>
    public bool canLeapAndLand;
    public Cover coverSide = Cover.NoCover;

    public TeleportType teleportType = TeleportType.Ground;
    public Vector3 teleportLocation;
    public Vector3 teleportNormal = Vector3.up;

    /// <summary>
    /// Directions around a victim, in its local space, tried for a free spot to kill from.
    /// </summary>
    public static Vector3[] teleportCastDirections = new Vector3[]
    {
        Vector3.back,
        (Vector3.back + Vector3.left).normalized,
        (Vector3.back + Vector3.right).normalized,
        Vector3.left,
        Vector3.right,
        (Vector3.forward + Vector3.left).normalized,
        (Vector3.forward + Vector3.right).normalized,
        Vector3.forward
    };

    bool dead;
    bool fullDead;
    bool crouching;
    bool sprinting;
    bool airborne;
    /// <summary>
    /// Blocks Stun, ReceiveDamage and QuickDie, and blocks PlayerDie unless it is forced.
    /// </summary>
    bool godMode;
    float verticalSpeed;
    /// <summary>
    /// Copies of the values SetShaderEnergy last wrote, returned by the getters.
    /// </summary>
    float shaderEnergy = 1f;
    float shaderEnergyRed;
    Constants.SHADER_MODE shaderMode = Constants.SHADER_MODE.DEFAULT;
    Vector2 input;
    /// <summary>
    /// The dying victim seen in the previous Update, so the blackboard hears each kill once.
    /// </summary>
    GameObject heardVictim;
    /// <summary>
    /// Placeholder area with id -1, created in Awake; its alertState is copied from the area the
    /// player last left.
    /// </summary>
    LevelState.PlaygroundInfo noPlayground;
    LevelState.PlaygroundInfo playgroundLeft;

    GameManager gm;
    /// <summary>
    /// Every child renderer's materials at Awake. Renderer.materials returns copies per renderer,
    /// so shader changes made here affect only this character.
    /// </summary>
    readonly List<Material> materials = new List<Material>();
    readonly List<Vector3> extraBonesPositions = new List<Vector3>();
    readonly List<Quaternion> extraBonesRotations = new List<Quaternion>();

    #endregion

    #region Unity

    void Awake()
    {
        if (animator == null) animator = GetComponent<Animator>();
        if (characterController == null) characterController = GetComponent<CharacterController>();
        if (shadowSystemsController == null) shadowSystemsController = GetComponent<ShadowSystemsController>();
        if (assassinationSystemsController == null) assassinationSystemsController = GetComponent<AssassinationSystemsController>();
        if (m_aragamiAudio == null) m_aragamiAudio = GetComponent<AudioAragami>();
        if (pView == null) pView = GetComponent<PhotonView>();
        // No PhotonView means single player, so the instance counts as local.
        isMine = pView == null || pView.isMine;

        if (characterController != null)
        {
            // Stores the standing capsule so that standing up from a crouch can restore it.
            standHeight = characterController.height;
            standCenter = characterController.center;
        }
        if (sword != null)
        {
            swordLocalPosition = sword.localPosition;
            swordLocalRotation = sword.localRotation;
            swordLocalScale = sword.localScale;
        }
        foreach (Transform bone in extraBones)
        {
            // A null bone still gets a slot, so indices stay aligned with extraBones.
            extraBonesPositions.Add(bone != null ? bone.localPosition : Vector3.zero);
            extraBonesRotations.Add(bone != null ? bone.localRotation : Quaternion.identity);
        }
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            materials.AddRange(r.materials);
        }
        noPlayground = new LevelState.PlaygroundInfo(-1);
        currentPlayground = noPlayground;
    }

    void Start()
    {
        gm = MonoSingleton<GameManager>.instance;
        // Only the local player links a camera; remote copies keep whatever cameraController the
        // inspector set.
        if (isMine && targetCamera == null && gm != null)
        {
            targetCamera = gm.GetMainCamera();
        }
        if (isMine && targetCamera != null)
        {
            cameraController = targetCamera.GetComponent<CameraController>();
            if (cameraController != null)
            {
                // Gives the camera its player, which the camera's LateUpdate needs before it
                // moves.
                cameraController.playerController = this;
            }
        }
        posBefore = transform.position;
    }

    void Update()
    {
        // Outside every area the player's -1 playground keeps the alert state of the area it left.
        if (playgroundLeft != null) noPlayground.alertState = playgroundLeft.alertState;
        // Sliding time runs on every copy, before the early return for remote copies.
        if (sliding)
        {
            timeSliding += Time.deltaTime;
        }
        // Remote copies and a missing GameManager stop here, because everything below reads local
        // input.
        if (!isMine || gm == null)
        {
            return;
        }
        // A kill is heard from its victim's place when it starts; a chained kill starts another.
        GameObject victim = killing && assassinationSystemsController != null ? assassinationSystemsController.dyingVictim : null;
        if (victim != null && victim != heardVictim)
        {
            MonoSingleton<aiBlackboard>.instance.PlayerKilling(victim.transform.position);
        }
        // Reset to null on frames with no kill, so the next kill is reported again even for the
        // same victim.
        heardVictim = victim;
        if (shadowSystemsController != null && assassinationSystemsController != null)
        {
            // Shadow input is read before the CanMove check and applies its own CanInteract test;
            // it is skipped when either controller is missing.
            ReadShadowInput();
        }
        if (!CanMove())
        {
            // Zeroing input and speed means IsWalking and the animator see no movement while
            // control is off.
            input = Vector2.zero;
            controllerSpeed = 0f;
            return;
        }
        ReadInput();
        if (controllerSpeed > 0f)
        {
            MonoSingleton<aiBlackboard>.instance.PlayerMoving();
        }
    }

    void LateUpdate()
    {
        posBefore = transform.position;
    }

    /// <summary>
    /// The numbered areas are trigger volumes named by their playground id, as the enemies' routes
    /// take it from their area's name.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        int id;
        if (int.TryParse(other.name, out id))
        {
            // A trigger whose name is not an integer is ignored, and an id LevelState does not
            // return leaves the current area unchanged.
            currentPlayground = MonoSingleton<LevelState>.instance.GetPlayground(id) ?? currentPlayground;
        }
    }

    void OnTriggerExit(Collider other)
    {
        int id;
        // Only leaving the current area counts. Entering 3, then 5, then leaving 3 keeps area 5;
        // leaving 5 then switches to no area, carrying area 5's alert state.
        if (int.TryParse(other.name, out id) && id == currentPlayground.id)
        {
            playgroundLeft = currentPlayground;
            // Copied now so the placeholder is correct before the next Update refreshes it.
            noPlayground.alertState = playgroundLeft.alertState;
            currentPlayground = noPlayground;
        }
    }

    #endregion

    #region Movement

    bool CanMove()
    {
        // Any single flag blocks movement; CanInteract uses the same test.
        return !dead && !cinematic && !killing && !leaping && !stunned && !castingTechnique;
    }

    void ReadInput()
    {
        GameManager.TSInputActions actions = gm.playerInput;
        input = actions.Move.Vector;
        // Clamped so input with a magnitude above 1 does not make the player faster.
        controllerSpeed = Mathf.Clamp01(input.magnitude);

        // Each press toggles crouching.
        if (actions.Crouch.WasPressed)
        {
            SetCrouching(!crouching);
        }
        // Sprinting needs the run button held, input above 0.1 and no crouch; it is re-evaluated
        // every frame.
        SetSprinting(actions.Run.IsPressed && controllerSpeed > 0.1f && !IsCrouching());

        // Input is relative to the camera's view on the ground plane.
        Vector3 forward = Vector3.forward;
        Vector3 right = Vector3.right;
        if (targetCamera != null)
        {
            forward = targetCamera.transform.forward;
            forward.y = 0f;
            forward.Normalize();
            // Right is forward turned a quarter turn clockwise about up: forward (0,0,1) gives
            // (1,0,0). A camera looking straight down leaves forward at zero, so direction becomes
            // zero.
            right = new Vector3(forward.z, 0f, -forward.x);
        }
        direction = forward * input.y + right * input.x;

        animator.SetFloat("Movement", controllerSpeed);
        animator.SetFloat("Speed", controllerSpeed * speed);
        animator.SetBool("Sprint", sprinting);
        animator.SetFloat("Crouch", IsCrouching() ? 1f : 0f);
    }

    /// <summary>
    /// Called every frame by the locomotion states: moves by input * speed * Time.deltaTime.
    /// </summary>
    public void UpdateMotion()
    {
        if (!CanMove() || characterController == null || !characterController.enabled)
        {
            return;
        }
        // Crouching wins over sprinting, and sprinting over walking.
        speed = IsCrouching() ? crouchSpeed : (sprinting ? sprintSpeed : walkSpeed);
        // direction is normalized so only controllerSpeed scales the motion: half stick while
        // walking gives 0.5 × 3.5 = 1.75 units per second.
        motion = direction.normalized * controllerSpeed * speed;

        if (characterController.isGrounded)
        {
            // Being grounded clears vertical speed, and gravity is then added again, so a grounded
            // player is still pushed down each frame: 20 × 0.02 gives 0.4 units per second.
            verticalSpeed = 0f;
        }
        verticalSpeed -= gravity * Time.deltaTime;
        characterController.Move((motion + Vector3.up * verticalSpeed) * Time.deltaTime);
        // airborne still holds the previous frame's state here, so the blackboard hears a landing
        // only on the first grounded frame after being in the air.
        if (airborne && characterController.isGrounded)
        {
            MonoSingleton<aiBlackboard>.instance.PlayerLanding(transform.position);
        }
        airborne = !characterController.isGrounded;

        if (direction.sqrMagnitude > 0.001f)
        {
            Quaternion look = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
            transform.rotation = Quaternion.Slerp(transform.rotation, look, Time.deltaTime * turnSpeed);
        }
    }

    void SetCrouching(bool crouch)
    {
        if (crouch != crouching && gm != null)
        {
            // Crouching fades the player's footsteps and foley down; standing up fades them back.
            gm.GetAudioMixer().CrouchMix(crouch, 0.5f);
        }
        crouching = crouch;
        if (characterController != null)
        {
            characterController.height = crouch ? crouchHeight : standHeight;
            // The centre moves to half the crouch height so the capsule's bottom stays at the
            // feet: height 1.1 gives a centre y of 0.55.
            characterController.center = crouch ? new Vector3(standCenter.x, crouchHeight * 0.5f, standCenter.z) : standCenter;
        }
    }

    public void SetSprinting(bool sprint)
    {
        sprinting = sprint;
    }

    /// <summary>
    /// A sprint that enters the panic state turns into a slide, ended by DoEndSlide.
    /// </summary>
    public void CheckPanicMovement()
    {
        // Only a sprint turns into a slide; at walking pace nothing happens.
        if (IsSprinting())
        {
            sliding = true;
            timeSliding = 0f;
        }
    }

    /// <summary>
    /// Also a Photon RPC, so other clients can end the slide on this copy.
    /// </summary>
    [PunRPC]
    public void DoEndSlide()
    {
        sliding = false;
        timeSliding = 0f;
        SetSprinting(false);
    }

    public IEnumerator faceDirection(Vector3 dir, float time, float delay)
    {
        if (delay > 0f)
        {
            // The delay runs in scaled time, and the turn starts from whatever rotation the player
            // has once the delay ends.
            yield return new WaitForSeconds(delay);
        }
        dir.y = 0f;
        // A direction with no horizontal part does nothing. A time of 0 skips the loop and snaps
        // straight to the target rotation.
        if (dir.sqrMagnitude < 0.0001f)
        {
            yield break;
        }
        Quaternion from = transform.rotation;
        Quaternion to = Quaternion.LookRotation(dir);
        float t = 0f;
        while (t < time)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Slerp(from, to, t / time);
            yield return null;
        }
        transform.rotation = to;
    }

    public IEnumerator faceLocation(Vector3 target, Vector3 from, float time, float delay)
    {
        // Returns faceDirection's enumerator, so the caller must run it with StartCoroutine.
        return faceDirection(target - from, time, delay);
    }

    #endregion

    #region Queries

    public bool isDead()
    {
        return dead;
    }

    /// <summary>
    /// True once the death has played out, not only started.
    /// </summary>
    public bool isFullDead()
    {
        return fullDead;
    }

    public bool IsCrouching()
    {
        return crouching || crouchTrigger;
    }

    public bool IsCrouchedArrival()
    {
        return IsCrouching();
    }

    public bool IsSprinting()
    {
        return sprinting;
    }

    public bool IsWalking()
    {
        // True for any input while not sprinting, including movement while crouched.
        return controllerSpeed > 0f && !sprinting;
    }

    public bool IsGrounded()
    {
        return characterController != null && characterController.isGrounded;
    }

    public bool CanInteract()
    {
        return CanMove();
    }

    /// <summary>
    /// Whether the player's capsule fits at newPosition (put on the floor) next to the victim.
    /// </summary>
    public bool CheckCapsuleStealthKill(Vector3 victimPosition, ref Vector3 newPosition)
    {
        // Uses 0.3 as the radius when there is no CharacterController.
        float radius = characterController != null ? characterController.radius : 0.3f;
        int mask = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT_NO_ENEMIES);
        RaycastHit hit;
        // Casts down from standHeight above the candidate over twice that length, so a floor up to
        // 1.8 above or below (at the default height) moves the point onto it. With no floor, the
        // point stays where it was.
        if (Physics.Raycast(newPosition + Vector3.up * standHeight, Vector3.down, out hit, standHeight * 2f, mask))
        {
            newPosition = hit.point;
        }
        // The capsule starts radius plus capsuleSkinTeleport above the floor, so the floor itself
        // is not counted as a blocking hit.
        Vector3 bottom = newPosition + Vector3.up * (radius + capsuleSkinTeleport);
        Vector3 top = newPosition + Vector3.up * (standHeight - radius);
        if (Physics.CheckCapsule(bottom, top, radius, mask))
        {
            return false;
        }
        // Finally, the path from the victim to the spot, one unit above the ground at both ends,
        // must be clear. newPosition keeps its floor adjustment even when the check fails.
        return !Physics.Linecast(victimPosition + Vector3.up, newPosition + Vector3.up, mask);
    }

    #endregion

    #region Control

    /// <summary>
    /// StopControl halts the player's motion and InterruptActions drops what it was doing. Neither
    /// holds a lock: each caller sets the flag (killing, cinematic, castingTechnique, stunned, dead)
    /// that keeps control off for as long as it is set, and clears it when control comes back.
    /// </summary>
    public void StopControl()
    {
        SetSprinting(false);
        speed = 0f;
        controllerSpeed = 0f;
        motion = Vector3.zero;
        // Sets the animator to idle values now rather than waiting for the next ReadInput, which
        // does not run while control is off.
        animator.SetFloat("Speed", 0f);
        animator.SetFloat("Movement", 0f);
        animator.SetBool("Sprint", false);
    }

    public void InterruptActions()
    {
        // The next ReadShadowInput then releases the brush without leaving a shadow, and holding
        // the button does not resume it until it is pressed again.
        creatingShadow = false;
        SetSprinting(false);
        motion = Vector3.zero;
    }

    /// <summary>
    /// Nothing is held to undo (see StopControl): control comes back when the caller clears its flag.
    /// </summary>
    public void ResumeActions()
    {
    }

    public void SetTrigger(string triggerName)
    {
        animator.SetTrigger(triggerName);
        // The local animator is always set; only in multiplayer is the trigger sent on to the
        // other copies.
        if (gm != null && gm.GetIsMultiplayer() && pView != null)
        {
            pView.RPC("SetTriggerRemote", PhotonTargets.Others, triggerName);
        }
    }

    /// <summary>
    /// Pausing restores the layer collisions a kill turns off; resuming puts the kill's back.
    /// </summary>
    public void RestoreCollisionFlags(bool on)
    {
        // Collision between layers 10 and 25 is ignored only while a kill runs and on is false;
        // any other call turns it back on.
        Physics.IgnoreLayerCollision(10, 25, killing && !on);
    }

    public void SetConsoleGodMode(bool on)
    {
        godMode = on;
    }

    /// <summary>
    /// Back to a living, controllable player (at a checkpoint, after a cinematic or a resurrection).
    /// </summary>
    public void Reset(bool resurrect = false)
    {
        // Stops every coroutine on this object, including a running Die and any turning, before
        // clearing the flags.
        StopAllCoroutines();
        dead = false;
        fullDead = false;
        killing = false;
        leaping = false;
        stunned = false;
        sliding = false;
        timeSliding = 0f;
        creatingShadow = false;
        castingTechnique = false;
        verticalSpeed = 0f;
        SetSprinting(false);
        // Goes through SetCrouching so the capsule is restored, and the crouch audio mix too if
        // the player was crouching.
        SetCrouching(false);
        teleportType = TeleportType.Ground;
        // Re-enables the controller, which UpdateMotion needs in order to move.
        if (characterController != null) characterController.enabled = true;
        animator.SetFloat("Speed", 0f);
        animator.SetBool("Sprint", false);
        animator.SetFloat("Crouch", 0f);
        animator.SetBool("Dead", false);
        SelectShaderMode(Constants.SHADER_MODE.DEFAULT);
        // Only a resurrection puts the camera back behind the player.
        if (resurrect && cameraController != null)
        {
            cameraController.InitPosRotRelativeToPlayer();
        }
    }

    public void RespawnMulti()
    {
        Reset(true);
        if (shadowSystemsController != null) shadowSystemsController.ResetKi();
    }

    #endregion

    #region Shadow actions

    /// <summary>
    /// Radius within which the enemies hear the player's Make Noise.
    /// </summary>
    public float noiseAreaSize = 6.5f;

    /// <summary>
    /// The last camera-view hit from AimShadowPowers, passed on to the leap preview.
    /// </summary>
    RaycastHit aimHit;
    /// <summary>
    /// What ShadowSystemsController and the animator were last told about the brush, so they are
    /// told again only when it changes.
    /// </summary>
    bool summoningBrush;

    /// <summary>
    /// The shadow actions' input, read while the player can interact: the power wheel is open
    /// while held; the leap and the powers aim where the camera looks; Shadow Leap, let go, makes
    /// the leap kill on the interaction bar's victim or else leaps; Create Shadow summons the brush
    /// while held and leaves the shadow where it aims when let go; Use Power casts the selected
    /// technique; Make Noise is heard around; Mark marks the aimed enemy; Summon Raven shows the
    /// objective and, with its skill, the scrolls.
    /// </summary>
    void ReadShadowInput()
    {
        GameManager.TSInputActions actions = gm.playerInput;
        ShadowSystemsController ssc = shadowSystemsController;
        bool able = CanInteract() && targetCamera != null;
        bool wasCreating = creatingShadow;
        // While the wheel is held, it takes over: no brush is created and aiming stops.
        ssc.selectingTechnique = able && actions.PowerWheel.IsPressed;
        // Creating a shadow needs a fresh press to start and then only holding to continue, so a
        // button held down through a blocked state does not start it.
        creatingShadow = able && !ssc.selectingTechnique && ssc.canCreateShadow && actions.CreateShadow.IsPressed && (wasCreating || actions.CreateShadow.WasPressed);
        if (creatingShadow != summoningBrush)
        {
            summoningBrush = creatingShadow;
            ssc.SummoningShadowBrush(creatingShadow);
            animator.SetBool("CreateShadow", creatingShadow);
        }
        // Summoning the raven needs only CanInteract, not a camera or a closed wheel.
        if (CanInteract() && actions.SummonRaven.WasPressed)
        {
            MonoSingleton<ObjectiveManager>.instance.ShowObjective(0f, true);
        }
        // Cleared before the early return, so aimingValid reads false while the player is unable
        // to act or the wheel is open.
        aimingValid = false;
        if (!able || ssc.selectingTechnique)
        {
            return;
        }
        // Aiming runs every frame, so teleportLocation and teleportType are current for the brush
        // and the leap below.
        AimShadowPowers();

        // The shadow is placed on the frame the button is released, at the point aimed at in that
        // same frame, and only if the view hit something.
        if (wasCreating && !creatingShadow && ssc.shadowPowerValidDestiny)
        {
            ssc.CreateShadowBrushInPlace(teleportLocation);
            if (gm.GetIsMultiplayer()) pView.RPC("CreateShadowBrushInPlaceRemote", PhotonTargets.Others, teleportLocation);
        }
        aimingValid = actions.Leap.IsPressed && ssc.shadowPowerValidDestiny;
        if (ssc.leapPreview != null)
        {
            if (aimingValid) ssc.leapPreview.Enable(teleportType, aimHit, teleportLocation, assassinationSystemsController.KillAvailableLeap());
            else ssc.leapPreview.Disable();
        }
        // StartSilentKill is tried first; a plain leap happens only when it returns false, and
        // only to a hidden spot with energy left.
        if (actions.Leap.WasReleased && !assassinationSystemsController.StartSilentKill(0, teleportLocation, false) && canLeapAndLand)
        {
            ssc.Leap(teleportLocation);
            if (gm.GetIsMultiplayer()) pView.RPC("LeapRemote", PhotonTargets.Others, teleportLocation, false);
        }
        if (actions.Power.WasPressed)
        {
            ssc.CastTechnique();
        }
        if (actions.Noise.WasPressed)
        {
            // The noise is heard around the player, not at the aimed point.
            MonoSingleton<aiBlackboard>.instance.Noise(transform.position, noiseAreaSize);
        }
        if (actions.Mark.WasPressed && assassinationSystemsController.aimedEnemy != null)
        {
            assassinationSystemsController.aimedEnemy.MarkEnemy();
        }
    }

    /// <summary>
    /// The first surface the camera's view meets within the mark distance: a floor is landed on,
    /// a ceiling hung from (the arrival height below it), a wall's top within the stand height is a
    /// ledge, and the wall itself otherwise. A leap lands only where it is hidden, with energy left.
    /// </summary>
    void AimShadowPowers()
    {
        ShadowSystemsController ssc = shadowSystemsController;
        int mask = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT_NO_ENEMIES);
        Transform view = targetCamera.transform;
        // Triggers are ignored. With no hit, the old teleportType and teleportLocation stay as
        // they were and canLeapAndLand stays false.
        ssc.shadowPowerValidDestiny = Physics.Raycast(view.position, view.forward, out aimHit, ssc.markDistance, mask, QueryTriggerInteraction.Ignore);
        canLeapAndLand = false;
        if (!ssc.shadowPowerValidDestiny)
        {
            return;
        }
        RaycastHit land = aimHit;
        RaycastHit top;
        float radius = characterController != null ? characterController.radius : 0.3f;
        // A normal y above 0.5 (slopes under 60 degrees) counts as floor, below -0.5 as ceiling,
        // and anything in between as a wall.
        if (aimHit.normal.y > 0.5f)
        {
            teleportType = TeleportType.Ground;
            teleportLocation = aimHit.point;
        }
        else if (aimHit.normal.y < -0.5f)
        {
            teleportType = TeleportType.Ceiling;
            // For example, standing: 1.8 × 1.1 = 1.98 below the hit point.
            teleportLocation = aimHit.point - Vector3.up * (IsCrouchedArrival() ? crouchHeight : standHeight) * 1.1f;
        }
        else if (Physics.Raycast(aimHit.point - aimHit.normal * radius + Vector3.up * standHeight, Vector3.down, out top, standHeight, mask, QueryTriggerInteraction.Ignore))
        {
            // The ledge test steps radius into the wall and casts down from standHeight above the
            // hit. A top found within standHeight becomes the landing point, and its hit supplies
            // the normal and the hidden check.
            teleportType = TeleportType.Ledge;
            teleportLocation = top.point;
            land = top;
        }
        else
        {
            teleportType = TeleportType.Wall;
            // A wall arrival is pushed out from the wall by the radius and lowered by
            // wallLeapOffset.
            teleportLocation = aimHit.point + aimHit.normal * radius - Vector3.up * wallLeapOffset;
        }
        teleportNormal = land.normal;
        ssc.hiddenStatusDestiny = ShadowSystemsController.CheckHiddenStatus(land.point, land.normal, 0, false, teleportType);
        // Energy must be strictly above zero.
        canLeapAndLand = ShadowSystemsController.IsHidden(ssc.hiddenStatusDestiny) && ssc.energy > 0f;
    }

    #endregion

    #region Damage and death

    public void Stun(Vector3 source)
    {
        if (dead || godMode) return;
        // Turns to face the source over 0.1 s before the stun trigger plays.
        StartCoroutine(faceLocation(source, transform.position, 0.1f, 0f));
        SetTrigger("Stun");
    }

    public void ReceiveDamage(bool lethal, EnemyController attacker = null)
    {
        // Cinematics block damage here, but not a direct call to PlayerDie.
        if (dead || godMode || cinematic) return;
        if (lethal)
        {
            PlayerDie(attacker);
        }
        else
        {
            // With no attacker, the source is one unit ahead of the player, so the player does not
            // turn.
            Stun(attacker != null ? attacker.transform.position : transform.position + transform.forward);
        }
    }

    public void PlayerDie(EnemyController killer = null, bool force = false)
    {
        // force lets a death through god mode; a player who is already dead is never killed twice.
        if (dead || (godMode && !force)) return;
        StartCoroutine(Die(killer, false));
    }

    /// <summary>
    /// Dies at once, with no wait for the death animation (falls, death triggers).
    /// </summary>
    public void QuickDie()
    {
        if (dead || godMode) return;
        deathTime = 0f;
        StartCoroutine(Die(null, false));
    }

    /// <summary>
    /// remote marks a death received from another client: it is not sent on again and does not
    /// trigger a restart.
    /// </summary>
    public IEnumerator Die(EnemyController killer, bool remote)
    {
        // Set first so CanMove, damage and further deaths are blocked while the coroutine runs.
        dead = true;
        InterruptActions();
        StopControl();
        if (shadowSystemsController != null && shadowSystemsController.IsKage())
        {
            shadowSystemsController.KageEnd();
        }
        if (killer != null)
        {
            StartCoroutine(faceLocation(killer.transform.position, transform.position, 0.1f, 0f));
        }
        animator.SetBool("Dead", true);
        animator.SetTrigger("Die");
        MonoSingleton<aiBlackboard>.instance.PlayerWasKilled(transform.position, killer != null ? killer.transform : null);
        if (isMine && cameraController != null)
        {
            // Ends reflex mode so the time scale returns to 1.
            cameraController.DisableReflexMode();
        }
        if (!remote && gm != null && gm.GetIsMultiplayer() && pView != null)
        {
            pView.RPC("DoDieRemote", PhotonTargets.Others);
        }
        // With deathTime 0, fullDead is set in the same frame.
        if (deathTime > 0f)
        {
            yield return new WaitForSeconds(deathTime);
        }
        fullDead = true;
        // Only the local player's own death leads to a restart.
        if (remote || !isMine || gm == null)
        {
            yield break;
        }
        // Single player restarts straight away. In multiplayer, only the master client, once all
        // players are dead, tells every client to restart, passing 1.5 and the last checkpoint
        // index.
        if (!gm.GetIsMultiplayer())
        {
            MonoSingleton<LevelState>.instance.RestartFromLastCheckpoint();
        }
        else if (gm.AllPlayersDead() && gm.MultiAndMaster())
        {
            gm.GetNetworkManagerRaw().pView.RPC("RestartFromLastCheckpointMulti", PhotonTargets.All, 1.5f, MonoSingleton<LevelState>.instance.GetLastCheckpointIndex());
        }
    }

    #endregion

    #region Sword and bells

    public void ChangeToHand()
    {
        if (sword == null || boneWeapon == null) return;
        // Parented without keeping the world pose, then zeroed so the sword sits on the hand
        // bone's origin; its scale is left as it was.
        sword.SetParent(boneWeapon, false);
        sword.localPosition = Vector3.zero;
        sword.localRotation = Quaternion.identity;
    }

    public void ChangeToHandRotated()
    {
        ChangeToHand();
        // Flipped 180 degrees about the local X axis.
        if (sword != null) sword.localRotation = Quaternion.Euler(180f, 0f, 0f);
    }

    [PunRPC]
    public void ChangeToHandRotatedRemote()
    {
        ChangeToHandRotated();
    }

    public void ChangeToSheathe()
    {
        if (sword == null || boneSheathe == null) return;
        sword.SetParent(boneSheathe, false);
        // Restores the local pose recorded in Awake.
        sword.localPosition = swordLocalPosition;
        sword.localRotation = swordLocalRotation;
        sword.localScale = swordLocalScale;
    }

    public void SetSwordVisible(bool visible)
    {
        if (sword != null) sword.gameObject.SetActive(visible);
    }

    public void EnableBells(bool enable)
    {
        if (bells != null) bells.SetActive(enable);
    }

    public void EnableNameLabel(bool enable)
    {
        if (nameLabel != null) nameLabel.SetActive(enable);
    }

    public void KillSoundEvent()
    {
        MonoSingleton<AudioManager>.instance.PostEvent("Aragami/Actions/Kill", gameObject);
    }

    #endregion

    #region Visuals

    IEnumerable<Material> AllMaterials()
    {
        // Skips null or destroyed materials; extraMaterials come after the renderer copies.
        foreach (Material m in materials) if (m != null) yield return m;
        foreach (Material m in extraMaterials) if (m != null) yield return m;
    }

    public void SelectShaderMode(Constants.SHADER_MODE mode)
    {
        shaderMode = mode;
        // Only INVISIBLE gives the second rim colour an alpha of 1; every other mode sets it to 0.
        Color rim = mode == Constants.SHADER_MODE.INVISIBLE ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0f);
        foreach (Material m in AllMaterials())
        {
            m.SetColor("_RimColor2", rim);
        }
    }

    public void SetShaderDissolve(float amount)
    {
        foreach (Material m in AllMaterials())
        {
            m.SetFloat("_SliceAmount", amount);
        }
    }

    public void VisibleVisuals()
    {
        // true includes inactive children, so renderers under disabled objects are enabled as
        // well.
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = true;
        }
        SetShaderDissolve(0f);
        SelectShaderMode(Constants.SHADER_MODE.DEFAULT);
    }

    public void SetShaderEnergy(float energy, float energyRed)
    {
        shaderEnergy = energy;
        shaderEnergyRed = energyRed;
        foreach (Material m in AllMaterials())
        {
            m.SetFloat("_Energy", energy);
            m.SetFloat("_EnergyRed", energyRed);
        }
    }

    public float GetShaderEnergy()
    {
        return shaderEnergy;
    }

    public float GetShaderEnergyRed()
    {
        return shaderEnergyRed;
    }

    public void SetTechniqueTexture(Texture texture)
    {
        foreach (Material m in AllMaterials())
        {
            m.SetTexture("_TechTex", texture);
        }
    }

    public void SetTechniqueTextureEmpty()
    {
        SetTechniqueTexture(null);
    }

    /// <summary>
    /// Swaps the textures by the name of the current one, as the menu character does.
    /// </summary>
    public void SetSkin(int index)
    {
        // An out-of-range index is ignored and skinIndex keeps its old value.
        if (skins == null || index < 0 || index >= skins.Count) return;
        skinIndex = index;
        PlayerSkin skin = skins[index];
        // Only the renderer materials are swapped, not extraMaterials.
        foreach (Material mat in materials)
        {
            if (mat == null || mat.mainTexture == null) continue;
            string n = mat.mainTexture.name;
            // Matches are case-sensitive substrings tested in this order, so a name containing
            // both body and head gets the body texture. Later calls match against the new
            // texture's name.
            if (n.Contains("body")) mat.mainTexture = skin.texBody;
            else if (n.Contains("details")) mat.mainTexture = skin.texDetails;
            else if (n.Contains("head")) mat.mainTexture = skin.texHead;
            else if (n.Contains("scarf")) mat.mainTexture = skin.texScarf;
            else if (n.Contains("scraps")) mat.mainTexture = skin.texCloth;
        }
    }

    public void SendSetSkin(int index)
    {
        if (pView != null)
        {
            // OthersBuffered keeps the call for clients that join later.
            pView.RPC("SetSkinRemote", PhotonTargets.OthersBuffered, index);
        }
    }

    public void ResetExtraBones()
    {
        // Stops at the shorter of the two lists.
        for (int i = 0; i < extraBones.Count && i < extraBonesPositions.Count; i++)
        {
            if (extraBones[i] == null) continue;
            extraBones[i].localPosition = extraBonesPositions[i];
            extraBones[i].localRotation = extraBonesRotations[i];
        }
    }

    public void ClothClear()
    {
        foreach (Cloth c in GetComponentsInChildren<Cloth>())
        {
            c.ClearTransformMotion();
        }
    }

    public void ClothReset()
    {
        foreach (Cloth c in GetComponentsInChildren<Cloth>())
        {
            // Unlike ClothClear, disables each Cloth before clearing its motion and re-enables it
            // afterwards.
            c.enabled = false;
            c.ClearTransformMotion();
            c.enabled = true;
        }
    }

    #endregion
}
