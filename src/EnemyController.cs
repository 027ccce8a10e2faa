/*
 * Controls one enemy's body: it caches components and shader property IDs, picks a random body
 * texture and random head meshes, and on each OnRenderObject pushes two MaterialPropertyBlocks to
 * the listed renderers. Each frame it also turns the AI's desired speed and rotation requests into
 * Navigator and Animator values. None of the setup or per-frame methods use Unity message names,
 * so a caller must run them in order: AwakeManually first (the caches, property blocks and ragdoll
 * list), then StartManually (extras, textures, shadows), Init on each (re)spawn, and then
 * UpdateManually, UpdateSpeed and UpdateRotation each frame. It shares state with the RAIN
 * behaviour tree through string keys in working memory, seeded by InitAIVariables. In multiplayer
 * the master makes the random choices and sends them, along with marking, vanishing and turns, to
 * the other clients through Photon RPCs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Memory;
using RAIN.Navigation;
using RAIN.Navigation.NavMesh;


/// <summary>
/// Unity refuses a second EnemyController on the same GameObject. Many methods are virtual hooks,
/// and several are empty here (ResetTriggers, InitWeapon, EnableWeaponEffects, LateUpdateManually,
/// OnBTEnabled), so subclasses supply their behaviour.
/// </summary>
[DisallowMultipleComponent]
public class EnemyController : MonoBehaviour
{
    #region REFERENCES

    /// <summary>
    /// Both particle systems may be left unassigned. AwakeManually only logs a warning, and
    /// EnableMarked and EnableVisionCone skip the particle call when they are missing.
    /// </summary>
    [Header("Visuals")]
    public ParticleSystem particlesMarked;
    public ParticleSystem visionCone;
    /// <summary>
    /// Created anew in AwakeManually, so values set in the inspector or before that call are
    /// discarded. Texture, dissolve and rim values written here appear only when OnRenderObject
    /// pushes the block to bodyRenderers.
    /// </summary>
    public MaterialPropertyBlock bodyPropertyBlock;
    /// <summary>
    /// Pushed to extraRenderers only. It shares the dissolve factor and the SelectShaderMode rim
    /// color with the body block, but not the random body texture or the red kill highlight from
    /// SetCanBeKilled.
    /// </summary>
    public MaterialPropertyBlock extraPropertyBlock;
    public GameObject particlesNoisePrefab;
    private Texture bodyTexture;
    /// <summary>
    /// The shader property IDs stay 0 until AwakeManually resolves them, so a property block write
    /// made earlier would use 0 instead of the resolved ID.
    /// </summary>
    private int colorID;
    private int maintexID;
    private int dissolveID;
    private int emissiveID;
    private int rimID;
    private int rim2ID;

    [Header("Body Visuals")]
    public Shader shaderKage;
    public Texture2D texKageDistorsion;
    /// <summary>
    /// Starts as DEFAULT, and SelectShaderMode returns early when asked for the current mode.
    /// Init's DEFAULT request therefore swaps no shaders unless the enemy was switched to INVISIBLE
    /// before.
    /// </summary>
    Constants.SHADER_MODE shaderMode = Constants.SHADER_MODE.DEFAULT;
    /// <summary>
    /// PopulateMaterials picks an index at random and remote clients look up the same index, so the
    /// array must hold the same textures in the same order on every client.
    /// </summary>
    public Texture[] texturesBody;
    public Transform model;
    /// <summary>
    /// SwitchHornToBelt and SwitchHornToHand toggle these two objects so that only one is active.
    /// DropHorn acts only while hornHand is active.
    /// </summary>
    public GameObject hornBelt;
    public GameObject hornHand;
    /// <summary>
    /// Assigned in the inspector. AwakeManually logs one warning if any of most of these bones is
    /// missing, but boneHip is required because AwakeManually collects the ragdoll colliders
    /// beneath it directly.
    /// </summary>
    [Header("Bones")]
    public Transform boneHip;
    public Transform boneHead;
    public Transform boneNeck;
    public Transform boneLegLeftUpper;
    public Transform boneLegLeftLower;
    public Transform boneLegLeftFoot;
    public Transform boneLegRightUpper;
    public Transform boneLegRightLower;
    public Transform boneLegRightFoot;
    public Transform boneSpine01;
    public Transform boneSpine02;
    public Transform boneChest;
    public Transform boneShoulderLeft;
    public Transform boneShoulderRight;
    public Transform boneArmLeftUpper;
    public Transform boneArmLeftLower;
    public Transform boneArmLeftHand;
    public Transform boneArmRightUpper;
    public Transform boneArmRightLower;
    public Transform boneArmRightHand;
    /// <summary>
    /// Only BloodBoneToTransform returns it, for the Weapon blood bone.
    /// </summary>
    public Transform boneWeapon;
    public Transform boneEyes;
    /// <summary>
    /// InitHorn reparents the droppable horn here with zero local offset.
    /// </summary>
    public Transform boneHorn;
    public Transform attackPivot;
    [Header("Extras")]
    public GameObject[] meshPrefabsExtras;
    public GameObject[] meshPrefabsHair;
    public GameObject[] meshPrefabsSets;

    /// <summary>
    /// A physical horn object with a Collider and a Rigidbody. InitHorn makes it kinematic and
    /// attaches it to boneHorn. DropHorn detaches it and lets physics move it.
    /// </summary>
    public GameObject horn;

    /// <summary>
    /// Filled in the inspector. OnDestroy sets both lists to null, and AwakeManually recreates only
    /// a null list, so an assigned list keeps its entries.
    /// </summary>
    public List<Renderer> bodyRenderers = new List<Renderer>();
    public List<Renderer> extraRenderers = new List<Renderer>();
    /// <summary>
    /// Remembers the last applied state so EnableShadows can skip redundant loops. It starts true,
    /// and StartManually forces shadows off.
    /// </summary>
    bool shadowsEnabled = true;

    /// <summary>
    /// Blood objects registered through AddBlood. CleanBlood destroys them. Because this is a set,
    /// registering the same object twice keeps a single entry.
    /// </summary>
    protected HashSet<GameObject> bloodEffectsTemp = new HashSet<GameObject>();


    #endregion 

    #region MOVEMENT VARIABLES

    //NAVIGATION
    [Header("Movement")]
    public float walkSpeed = 1f;
    /// <summary>
    /// InitAIVariables copies walkSpeed, fastWalkSpeed and runSpeed into working memory, and the
    /// speed-to-animator methods divide by them, so each must be nonzero. For example, currentSpeed
    /// 2.5 in ALERT with runSpeed 5 gives an Animator Speed of 0.5.
    /// </summary>
    public float fastWalkSpeed = 2f;
    public float runSpeed = 5f;
    /// <summary>
    /// UpdateSpeed uses normalAccel outside ALERT. In ALERT it uses alertAccel, doubled while
    /// closestPlayerSeen is set, which gives 8 with the defaults.
    /// </summary>
    public float normalAccel = 1.5f;
    public float alertAccel = 4f;
    /// <summary>
    /// Alert and caution rotation speeds are used as they are. The normal speed is scaled by the
    /// navigator's velocity magnitude: 720 at 1 unit per second, 360 at 0.5, and 0 when standing.
    /// </summary>
    public float rotationSpeedNormal = 720f;
    public float rotationSpeedCaution = 900f;
    public float rotationSpeedAlert = 1000f;

    /// <summary>
    /// The smoothed speed actually applied. UpdateSpeed writes it back to the working memory key
    /// currentSpeed on each call.
    /// </summary>
    public float currentSpeed = 0f;
    /// <summary>
    /// Read from the working memory key desiredSpeed on each UpdateSpeed call, and forced to 0
    /// while eds.movementEnabled is false.
    /// </summary>
    public float desiredSpeed = 0f;
    /// <summary>
    /// While true, UpdateSpeed brakes to zero. Once currentSpeed reaches exactly 0, UpdateRotation
    /// fires the Animator Turn trigger and clears this flag.
    /// </summary>
    public bool rotationRequested = false;
    /// <summary>
    /// Set when UpdateRotation fires a turn. While it is true, UpdateRotation does no further
    /// steering. Init clears it.
    /// </summary>
    public bool rotating = false;
    /// <summary>
    /// UpdateRotation steers only while this is true. Init clears it.
    /// </summary>
    public bool isMoving = false;

    #endregion

    #region GAMEPLAY VARIABLES

    [Header("Gameplay")]
    public bool canBeKilled;
    /// <summary>
    /// When false, SetPowerMarked changes nothing and MarkEnemy(true) is refused. MarkEnemy(false)
    /// still works.
    /// </summary>
    public bool canBeMarked = true;
    public bool isMarkedForTechnique;
    /// <summary>
    /// Set through MarkEnemy or MarkRemote. markedTime counts while it is true, and for Yami
    /// enemies UpdateManually clears it after 10 seconds.
    /// </summary>
    public bool isMarked;
    /// <summary>
    /// Set by DoVanish and cleared by DoUnvanish and Init. While set, StartBanmoku and
    /// EnableMarked(true) do nothing.
    /// </summary>
    public bool vanished;

    public float banmokuTime;  //banmoku visuals time
    /// <summary>
    /// The cached state that lets EnableVisionCone skip repeated requests unless forced.
    /// </summary>
    protected bool visionConeEnabled;
    /// <summary>
    /// Seconds since the last MarkEnemy(true). It only advances in UpdateManually while isMarked is
    /// true.
    /// </summary>
    protected float markedTime;

    #endregion

    #region CONVERSATION VARIABLES

    [Header("Conversation")]
    // Conversation "system"
    // Assuming enemies are identically facing their partner
    public Transform convT;
    /// <summary>
    /// Must be assigned whenever convT is, since StartManually reads its AssignedEnemy without a
    /// null check on the instantiator.
    /// </summary>
    public EnemyInstantiator convPartnerInstantiator;
    public EnemyController convPartner;
    /// <summary>
    /// Sent to the Animator float ConversationSide in Init, for warriors only.
    /// </summary>
    public float convSide = 0;
    public int convActorNum;
    /// <summary>
    /// CanConversate refuses state 1, IsConversating means state 0, and StopConversation sets state
    /// 1.
    /// </summary>
    public int convState = -1; // -1: none/preparation -> if(convRequest) | 0: start conversation -> animation[0] == true | 1: end conversation -> end animation

    #endregion

    #region DEBUG VARIABLES

    [Header("Debug")]
    public bool debugEnabled;
    public float customTimerDbg;
    public bool showLastPosSensed;
    public bool showHeadIKTarget;
    public bool showMoveTarget;
    public bool showCheckedNavTargets;
    public bool showCandidateSearchPoints;
    public bool optimizeAssureNav = true;

    #endregion

    /// <summary>
    /// Holds the colliders on layer 26 found beneath boneHip, collected once without duplicates.
    /// EnableRagdoll and DisableRagdoll call GetComponent&lt;Rigidbody&gt;() on each entry, so
    /// every collected collider needs a Rigidbody.
    /// </summary>
    protected List<Collider> ragdolls;

    #region INTERNAL COMPONENTS
    /// <summary>
    /// Fetched from the same GameObject in AwakeManually. Nearly every method dereferences it
    /// without a check.
    /// </summary>
    [HideInInspector] public EnemyDataScript eds;
    /// <summary>
    /// Fetched only in multiplayer, so it stays null in single player. UpdateRotation calls it only
    /// behind a MultiAndMaster check.
    /// </summary>
    [HideInInspector] public PhotonView pView;
    protected Animator animator;
    protected AudioEnemyManager m_enemyMananger;
    protected CharacterController characterController;
    protected GameManager gm;

    /// <summary>
    /// Tracks whether eds.lightEnergy has reached 1. SetFullEnergy only stores the value.
    /// </summary>
    private bool fullEnergy = true;
    /// <summary>
    /// The controller captured in AwakeManually. Both speed-to-animator methods do nothing while
    /// another controller is swapped in, so its parameters are left alone.
    /// </summary>
    RuntimeAnimatorController defaultRunTimeAnimator;
    #endregion

    /// <summary>
    /// OnRenderObject checks both lists for null, so once they are cleared no property block is
    /// pushed during teardown.
    /// </summary>
    public virtual void OnDestroy()
    {
        bodyRenderers = null;
        extraRenderers = null;
    }

    /// <summary>
    /// Must run before StartManually, Init or any update, because those use the components,
    /// property blocks, shader IDs and ragdoll list filled here. Missing references only log
    /// warnings, except boneHip, which is read directly.
    /// </summary>
    public virtual void AwakeManually()
    {
        // Systems cache
        gm = MonoSingleton<GameManager>.instance;
        eds = GetComponent<EnemyDataScript>();
        animator = GetComponent<Animator>();
        defaultRunTimeAnimator = animator.runtimeAnimatorController;
        characterController = GetComponent<CharacterController>();
        m_enemyMananger = GetComponent<AudioEnemyManager>();

        bodyPropertyBlock = new MaterialPropertyBlock();
        extraPropertyBlock = new MaterialPropertyBlock();
        colorID = Shader.PropertyToID("_Color");
        maintexID = Shader.PropertyToID("_MainTex");
        emissiveID = Shader.PropertyToID("_EmissiveColor");
        dissolveID = Shader.PropertyToID("_SliceAmount");
        rimID = Shader.PropertyToID("_RimColor");
        rim2ID = Shader.PropertyToID("_RimColor2");

        // In single player no PhotonView is fetched into pView. RPC calls elsewhere in this class
        // go through eds.pView instead.
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            pView = GetComponent<PhotonView>();
        }

        //BODY RENDERERS
        if (bodyRenderers == null)
        {
            // These lists are replaced only when null, as OnDestroy leaves them. A non-null list
            // keeps what the inspector put in it.
            bodyRenderers = new List<Renderer>();
        }
        if (extraRenderers == null)
        {
            extraRenderers = new List<Renderer>();
        }
        if (bloodEffectsTemp == null)
        {
            bloodEffectsTemp = new HashSet<GameObject>();
        }

        if (!particlesMarked)
            Debug.LogWarning(name + " No 'ParticlesMarked' GameObject attached!");

        if (!visionCone)
            Debug.LogWarning(name+" No 'visioncone' added");

        //BONE CLECKING
        if (!boneArmLeftHand || !boneArmLeftLower || !boneArmLeftUpper || !boneArmRightHand || !boneArmRightLower || !boneArmRightUpper || !boneChest || !boneHip || !boneLegLeftLower || !boneLegLeftUpper || !boneLegRightLower || !boneLegRightUpper || !boneNeck || !boneShoulderLeft || !boneShoulderRight || !boneSpine01 || !boneSpine02 || !boneLegRightFoot || !boneLegLeftFoot || !boneEyes)
        {
            Debug.LogWarning(name + " Missing bones");
        }

        // Bosses and archers are not warned about missing horn objects.
        if (eds != null && !eds.IsBoss() && !eds.IsArcher())
        {
            if (!hornHand)
                Debug.LogWarning(name + " EnemyController: hornHand missing!");
            if (!hornBelt)
                Debug.LogWarning(name + " EnemyController: hornBelt missing!");
        }
        
        //RAGDOLL
        if (ragdolls == null)
        {
            ragdolls = new List<Collider>();
        }

        // Colliders on any layer other than 26 are skipped. The Contains check keeps a repeated
        // AwakeManually call from adding the same collider twice.
        Collider[] c = boneHip.GetComponentsInChildren<Collider>();
                
        foreach (Collider coll in c)
        {
            if (coll.gameObject.layer != 26)
            {
                continue;
            }
            if (!ragdolls.Contains(coll))
            {
                ragdolls.Add(coll);
            }
        }

        // Outside GARRINO.IsDebug() the inspector value of optimizeAssureNav is ignored and always
        // true.
        if (!GARRINO.IsDebug())
        {
            optimizeAssureNav = true;
        }
    }

    /// <summary>
    /// Extras are spawned first so that their renderers are already in extraRenderers when textures
    /// are chosen and shadows are forced off.
    /// </summary>
    public virtual void StartManually()
    {
        //EXTRAS
        InstantiateVisualExtras();

        // The shadow call that follows passes force=true, so the loop runs even when
        // shadowsEnabled already reads false and every current renderer is set.
        PopulateMaterials();

        // Disable shadows by default
        EnableShadows(false, true);

        // If the partner's instantiator has already spawned its enemy, the link is made now.
        // Otherwise a single retry is scheduled 6 seconds later.
        if (convT != null)
        {
            // Get converse partner
            if (convPartnerInstantiator.AssignedEnemy)
            {
                SetConvpartner();
            } else
            {
                // Invoke finds the method by this exact name. Init's CancelInvoke() removes the
                // pending retry if Init runs within those 6 seconds.
                Invoke("SetConvpartner", 6.0f);
            }
        }
    }

    /// <summary>
    /// Requires convPartnerInstantiator.AssignedEnemy to be set by the time it runs, since it reads
    /// it directly.
    /// </summary>
    public void SetConvpartner()
    {
        convPartner = convPartnerInstantiator.AssignedEnemy.GetComponent<EnemyController>();
    }

    /// <summary>
    /// Resets all per-life state on the body, the Animator, the horn, the ragdoll and the
    /// conversation. It stops coroutines first so that a vanish, ragdoll or Kurosuna coroutine from
    /// the previous life cannot fire after the reset.
    /// </summary>
    public virtual void Init()
    {
        StopAllCoroutines();
        DOTween.Kill(this.gameObject);
        enabled = true;
        characterController.enabled = true;
        animator.enabled = true;

        convState = -1;
        banmokuTime = 0;
        vanished = false;
        SetPowerMarked(false);
        EnableMarked(false);
        // force=true stops the cone's emission even when the cached flag already says disabled.
        EnableVisionCone(false, true);
        isMarked = false;
        visionConeEnabled = false;
        markedTime = 0f;

        SelectShaderMode(global::Constants.SHADER_MODE.DEFAULT);

        if (particlesMarked)
            particlesMarked.EnableEmission(false);

        // With zero delay the coroutine's wait loop never yields, so DoUnvanish (and its RPC in
        // multiplayer) starts the 1-to-0 dissolve over 0.5 seconds during this call.
        Unvanish(0.5f, 0);

        desiredSpeed = 0f;
        currentSpeed = desiredSpeed;
        rotationRequested = false;
        rotating = false;
        isMoving = false;

        ResetTriggers();

        CleanBlood();
        SetDissolveFactor(0);

        // Cancels every pending Invoke on this component, including the SetConvpartner retry and
        // any scheduled EnableWeaponEffects.
        CancelInvoke();

        //Weapon reset
        InitWeapon();
        //Horn reset
        InitHorn();
        // Bosses keep the horn state that InitHorn left. InitHorn already calls SwitchHornToBelt
        // when horn and boneHorn exist.
        if (!eds.IsBoss())
        {
            SwitchHornToBelt();
        }

        // Turns the ragdoll colliders off, makes their bodies kinematic, and re-enables the
        // Animator and CharacterController.
        DisableRagdoll(true);

        //CONVERSE..........
        if (convT != null)
        {
            // The enemy snaps onto its conversation spot, and the behaviour tree is told through
            // the working memory key hasToConverse.
            transform.position = convT.position;
            transform.rotation = convT.rotation;
            if (convState < 1)
            {
                convState = -1;
                eds.AI.WorkingMemory.SetItem<bool>("hasToConverse", true);
            }
            else
            {
                eds.AI.WorkingMemory.SetItem<bool>("hasToConverse", false);
            }
        }

        // Only warriors get the ConversationSide float.
        if (eds.IsWarrior())
        {
            animator.SetFloat("ConversationSide", convSide);
        }
    }

    /// <summary>
    /// In multiplayer only the master picks a texture; non-masters return and wait for
    /// SetTextureRPC. texIndex stays -1 when there are no body renderers or no textures, and that
    /// -1 is still sent.
    /// </summary>
    public void PopulateMaterials()
    {
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
            return;

        int texIndex = -1;
        if (bodyRenderers.Count > 0 && texturesBody.Length > 0)
        {
            // The integer Random.Range excludes its upper bound, so with 4 textures the index is 0
            // to 3.
            texIndex = UnityEngine.Random.Range(0, texturesBody.Length);
            bodyTexture = texturesBody[texIndex];
            bodyPropertyBlock.SetTexture(maintexID, bodyTexture);
        }
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            eds.pView.RPC("SetTextureRPC", PhotonTargets.Others, new object[]
            { texIndex });
        }
    }

    /// <summary>
    /// The remote side of PopulateMaterials. It reads the master's index from its own texturesBody
    /// array, and -1 means the master chose nothing.
    /// </summary>
    [PunRPC]
    public void SetTextureRPC(int texIndex)
    {
        if (texIndex == -1)
            return;
        bodyTexture = texturesBody[texIndex];
        bodyPropertyBlock.SetTexture(maintexID, bodyTexture);
    }

    /// <summary>
    /// Unity calls this after a camera renders. It re-applies both property blocks so that any
    /// tween or flag written to them shows on screen. It is skipped while eds.slept is set.
    /// </summary>
    void OnRenderObject()
    {
        if (eds && eds.slept)
            return;

        // Return null check
        if (bodyRenderers == null || extraRenderers == null)
            return;

        for (int i = 0; i < bodyRenderers.Count; i++)
        {
            bodyRenderers[i].SetPropertyBlock(bodyPropertyBlock);
        }

        for (int i = 0; i < extraRenderers.Count; i++)
        {
            extraRenderers[i].SetPropertyBlock(extraPropertyBlock);
        }


    }

    /// <summary>
    /// Seeds the RAIN working memory with starting values. Key strings and types must match later
    /// reads, such as desiredSpeed, currentSpeed, suspectTimer, blinded and blindedTime used in
    /// this class.
    /// </summary>
    public virtual void InitAIVariables()
    {
        //INITIALIZE WORKING MEMORY
        eds.AI.WorkingMemory.SetItem<int>("alertPG", -1);
        eds.AI.WorkingMemory.SetItem<Vector3>("alertPos", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<bool>("alertInterrupt", false);
        eds.AI.WorkingMemory.SetItem<bool>("alertType", true);
        eds.AI.WorkingMemory.SetItem<bool>("blinded", false);
        eds.AI.WorkingMemory.SetItem<float>("blindedTime", 7f);
        eds.AI.WorkingMemory.SetItem<bool>("corpseInterrupt", false);
        eds.AI.WorkingMemory.SetItem<bool>("corpseSeen", false);
        // Snapshots of the fields at this moment. Afterwards UpdateSpeed reads desiredSpeed back
        // and writes currentSpeed each frame.
        eds.AI.WorkingMemory.SetItem<float>("currentSpeed", currentSpeed);
        eds.AI.WorkingMemory.SetItem<float>("customTimer", 0);
        eds.AI.WorkingMemory.SetItem<float>("customTimerCount", 0);
        eds.AI.WorkingMemory.SetItem<float>("desiredSpeed", desiredSpeed);
        eds.AI.WorkingMemory.SetItem<float>("distToPlayer", 666f);
        eds.AI.WorkingMemory.SetItem<bool>("done", false);
        eds.AI.WorkingMemory.SetItem<bool>("enableIKs", false);
        eds.AI.WorkingMemory.SetItem<float>("fastWalkSpeed", fastWalkSpeed);
        eds.AI.WorkingMemory.SetItem<bool>("first", false);
        eds.AI.WorkingMemory.SetItem<bool>("forceRotate", true);
        eds.AI.WorkingMemory.SetItem<bool>("gatekeeping", false);
        // The key GKpos starts at the enemy's initial position from eds.initPos.
        eds.AI.WorkingMemory.SetItem<Vector3>("GKpos", eds.initPos);
        eds.AI.WorkingMemory.SetItem<bool>("hasToChangeAD", false);
        eds.AI.WorkingMemory.SetItem<bool>("hasToDie", false);
        eds.AI.WorkingMemory.SetItem<bool>("hasToFacePlayer", false);
        eds.AI.WorkingMemory.SetItem<bool>("hasToLookArround", false);
        eds.AI.WorkingMemory.SetItem<bool>("hasToSearch", false);
        eds.AI.WorkingMemory.SetItem<bool>("interrupt", false);
        eds.AI.WorkingMemory.SetItem<bool>("intruderDead", false);
        eds.AI.WorkingMemory.SetItem<bool>("investigate", false);
        eds.AI.WorkingMemory.SetItem<bool>("investigateTurn", false);
        eds.AI.WorkingMemory.SetItem<bool>("investigateCorpse", false);
        eds.AI.WorkingMemory.SetItem<bool>("isDead", false);
        eds.AI.WorkingMemory.SetItem<bool>("isInAlertState", false);
        eds.AI.WorkingMemory.SetItem<bool>("isInCautionState", false);
        eds.AI.WorkingMemory.SetItem<bool>("isLastCorpseReachable", false);
        eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerDir", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerPos", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<float>("lookArroundFactor", 1);
        eds.AI.WorkingMemory.SetItem<int>("lookArroundN", 0);
        eds.AI.WorkingMemory.SetItem<float>("lookArroundTime", eds.lookAroundTime);
        eds.AI.WorkingMemory.SetItem<Vector3>("lookPoint", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<Vector3>("moveLookTarget", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<bool>("patroling", false);
        eds.AI.WorkingMemory.SetItem<bool>("playerReachable", false);
        eds.AI.WorkingMemory.SetItem<bool>("playerSeen", false);
        eds.AI.WorkingMemory.SetItem<GameObject>("playerSeenMain", null);
        eds.AI.WorkingMemory.SetItem<GameObject>("playerSeenPeriferial", null);
        eds.AI.WorkingMemory.SetItem<GameObject>("playerSensedNear", null);
        eds.AI.WorkingMemory.SetItem<float>("randomWait", 0f);
        eds.AI.WorkingMemory.SetItem<bool>("rotating", rotating);
        eds.AI.WorkingMemory.SetItem<Vector3>("rotateTarget", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<float>("rotateThreshold", -1f);
        eds.AI.WorkingMemory.SetItem<float>("runSpeed", runSpeed);
        eds.AI.WorkingMemory.SetItem<Vector3>("searchPoint", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<bool>("STInterrupt", false);
        eds.AI.WorkingMemory.SetItem<bool>("shocked", false);
        eds.AI.WorkingMemory.SetItem<float>("shockTime", eds.shockTime);
        eds.AI.WorkingMemory.SetItem<bool>("hasToStare", false);
        eds.AI.WorkingMemory.SetItem<Vector3>("starePoint", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<float>("suspectTimer", 0);
        eds.AI.WorkingMemory.SetItem<Vector3>("targetPos", Vector3.zero);
        eds.AI.WorkingMemory.SetItem<string>("trigger", String.Empty);
        eds.AI.WorkingMemory.SetItem<bool>("useChaseSensor", false);
        eds.AI.WorkingMemory.SetItem<float>("walkSpeed", walkSpeed);
        eds.AI.WorkingMemory.SetItem<bool>("warned", false);
        // Only patrollers get their route name. Every other enemy gets an empty string.
        if (eds.patroler)
        {
            eds.AI.WorkingMemory.SetItem<string>("waypointRoute", eds.waypointRoute);
        }
        else
        {
            eds.AI.WorkingMemory.SetItem<string>("waypointRoute", String.Empty);
        }
    }

    /// <summary>
    /// Makes three independent rolls on [0,1]: extras spawn at 0.2 or below, hair at 0.9 or below,
    /// sets below 0.1. A roll of 0.15, for example, spawns an extra. The chosen indices, or -1 for
    /// a failed roll or an empty array, are sent to the other clients.
    /// </summary>
    void InstantiateVisualExtras()
    {
        //LO HACE SOLO EL MASTER, LA TEXTURA YA SE LO PASA EN LA INICIALIZACION
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
            return;

        int mpInt = -1;
        int hairInt = -1;
        int setsInt = -1;
        if (meshPrefabsExtras.Length > 0)
        {
            float spawnChance = 0.2f;
            if (UnityEngine.Random.Range(0f, 1f) <= spawnChance)
            {
                mpInt = UnityEngine.Random.Range(0, meshPrefabsExtras.Length);
                // Parented to boneHead with zero local position and rotation, so the prefab's own
                // pivot decides where it sits on the head.
                GameObject material = Instantiate(meshPrefabsExtras[mpInt]);
                material.transform.parent = boneHead.transform;
                material.transform.localPosition = Vector3.zero;
                material.transform.localRotation = Quaternion.identity;

                extraRenderers.Add(material.transform.GetChild(0).GetComponent<MeshRenderer>());
            }
        }
        
        if (meshPrefabsHair.Length > 0)
        {
            float spawnChance = 0.9f;
            if (UnityEngine.Random.Range(0f, 1f) <= spawnChance)
            {
                hairInt = UnityEngine.Random.Range(0, meshPrefabsHair.Length);
                GameObject mh = Instantiate(meshPrefabsHair[hairInt]);
                mh.transform.parent = boneHead.transform;
                mh.transform.localPosition = Vector3.zero;
                mh.transform.localRotation = Quaternion.identity;

                extraRenderers.Add(mh.transform.GetChild(0).GetComponent<MeshRenderer>());
            }

        }

        if (meshPrefabsSets.Length > 0)
        {
            float spawnChance = 0.1f;
            if (UnityEngine.Random.Range(0f, 1f) < spawnChance)
            {
                setsInt = UnityEngine.Random.Range(0, meshPrefabsSets.Length);
                GameObject ms = Instantiate(meshPrefabsSets[setsInt]);
                ms.transform.parent = boneHead.transform;
                ms.transform.localPosition = Vector3.zero;
                ms.transform.localRotation = Quaternion.identity;

                extraRenderers.Add(ms.transform.GetChild(0).GetComponent<MeshRenderer>());
            }
        }

        // All three indices go out together, including -1 for slots that spawned nothing.
        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            eds.pView.RPC("SetExtrasRPC", PhotonTargets.Others, new object[]
            {
                        mpInt,
                        hairInt,
                        setsInt
            });
        }
    }

    /// <summary>
    /// Mirrors the master's extras. Each -1 slot is skipped, and the prefab arrays must match the
    /// master's. An out-of-range index or a prefab with no child throws inside the try and is
    /// logged; objects spawned before that point stay.
    /// </summary>
    [PunRPC]
    public void SetExtrasRPC(int extras, int hair, int sets)
    {
        try
        {
            if (extras != -1)
            {
                GameObject material = Instantiate(meshPrefabsExtras[extras]);
                material.transform.parent = boneHead.transform;
                material.transform.localPosition = Vector3.zero;
                material.transform.localRotation = Quaternion.identity;

                extraRenderers.Add(material.transform.GetChild(0).GetComponent<MeshRenderer>());
            }
            if (hair != -1)
            {
                GameObject mh = Instantiate(meshPrefabsHair[hair]);
                mh.transform.parent = boneHead.transform;
                mh.transform.localPosition = Vector3.zero;
                mh.transform.localRotation = Quaternion.identity;

                extraRenderers.Add(mh.transform.GetChild(0).GetComponent<MeshRenderer>());
            }
            if (sets != -1)
            {
                GameObject ms = Instantiate(meshPrefabsSets[sets]);
                ms.transform.parent = boneHead.transform;
                ms.transform.localPosition = Vector3.zero;
                ms.transform.localRotation = Quaternion.identity;
                extraRenderers.Add(ms.transform.GetChild(0).GetComponent<MeshRenderer>());
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception adding extras" + e.ToString());
        }
        
    }

    /// <summary>
    /// The request is forced to false during a cinematic or while the UI is disabled. An unchanged
    /// value returns early. Otherwise _RimColor2 becomes red or transparent black, and
    /// SelectShaderMode writes the same property, so the later call wins.
    /// </summary>
    public void SetCanBeKilled(bool state)
    {
        if (gm.gameCinematic)
            state = false;
        if (!gm.data.global.enableUI)
            state = false;
        if (canBeKilled == state)
            return;
        canBeKilled = state;

        if (canBeKilled)
        {
            bodyPropertyBlock.SetColor(rim2ID, Color.red);
        }
        else
        {
            bodyPropertyBlock.SetColor(rim2ID, new Color(0f, 0f, 0f, 0f));
        }
    }

    /// <summary>
    /// Returns false after clearing the kill highlight, the power mark and the energy flag when the
    /// enemy is dead, disabled or has its behaviour tree off; otherwise it returns true. Shadows
    /// turn on within half the quality shadow distance: with a shadowDistance of 40, an enemy under
    /// 20 units from the player casts shadows.
    /// </summary>
    public virtual bool UpdateManually()
    {
		if (eds.localPlayerPerception != null && eds.localPlayerPerception.distanceToPlayer < QualitySettings.shadowDistance*0.5f)
		{
			EnableShadows(true);
		}
		else
		{
            EnableShadows(false);
        }

        if (eds.isDead || !eds.enabled || !eds.BTEnabled)
        {
            SetCanBeKilled(false);
            SetPowerMarked(false);
            SetFullEnergy(false);
            return false;
        }

        GameObject p = gm.GetPlayer();
        if (p != null)
        {
            // The highlight is shown only when the player can interact and this enemy is the
            // victim in slot 0 or 1 of targetEnemies, so that array needs at least two entries.
            if (!p.GetComponent<PlayerController>().CanInteract())
            {
                SetCanBeKilled(false);
            }
            else if (p.GetComponent<AssassinationSystemsController>().targetEnemies[0].victim == this.gameObject || p.GetComponent<AssassinationSystemsController>().targetEnemies[1].victim == this.gameObject)
            {
                SetCanBeKilled(true);
            }
            else
            {
                SetCanBeKilled(false);
            }
        }


        // The power mark follows whether the player's ShadowSystemsController lists this enemy
        // among its technique victims.
        if (p != null && p.GetComponent<ShadowSystemsController>() != null)
        {
            if (p.GetComponent<ShadowSystemsController>().techniqueVictims.Contains(this))
            {
                SetPowerMarked(true);
            }
            else
            {
                SetPowerMarked(false);
            }
        }

        if (eds.lightEnergy < 1.0f)
        {
            SetFullEnergy(false);
        }
        else
        {
            SetFullEnergy(true);
        }

        // Only Yami enemies are unmarked automatically. At markedTime 10.02, for example,
        // MarkEnemy(false) runs and also sends the RPC in multiplayer. Other enemies stay marked.
        if (isMarked)
        {
            markedTime += Time.deltaTime;
            if (markedTime >= 10 && eds.IsYami())
            {
                MarkEnemy(false);
            }
        }

        return true;
    }

    public virtual void LateUpdateManually()
    {

    }

    /// <summary>
    /// Returns early when unchanged. Nothing else happens on a change.
    /// </summary>
    public void SetFullEnergy(bool b)
    {
        if (fullEnergy == b)
            return;

        fullEnergy = b;
    }

    /// <summary>
    /// Ignored for dead or vanished enemies. Otherwise banmokuTime is set to 10.
    /// </summary>
    public void StartBanmoku()
    {
        if (eds.isDead || vanished)
            return;

        banmokuTime = 10;
    }

    /// <summary>
    /// Turning the mark off always proceeds, but turning it on is refused for dead or vanished
    /// enemies. With syncVisionCone set, the vision cone follows the same value.
    /// </summary>
    public void EnableMarked(bool b, bool syncVisionCone = false)
    {
        if (b)
        {
            if (eds.isDead || vanished)
                return;
        }

        if (particlesMarked)
            particlesMarked.EnableEmission(b);

        if (syncVisionCone)
            EnableVisionCone(b);
    }

    /// <summary>
    /// The cached flag is updated even when visionCone is unassigned. Enabling restarts the system
    /// with Play. Disabling only stops emission, so particles already emitted finish their
    /// lifetime.
    /// </summary>
    public void EnableVisionCone(bool b, bool force = false)
    {
        if (visionConeEnabled == b && !force)
            return;

        visionConeEnabled = b;

        if (visionCone == null)
        {
            return;
        }
        if (b)
        {
            visionCone.Play();
            visionCone.EnableEmission(true);
        }
        else
        {
            visionCone.EnableEmission(false);
        }
    }

    /// <summary>
    /// When stopped or waiting for a requested turn, Navigator rotation is zeroed and currentSpeed
    /// decays. At 60 fps the lerp factor is about 0.083, so 2.0 becomes about 1.83, and any value
    /// below 0.1 snaps to 0. Otherwise the navigator runs at desiredSpeed and its measured speed
    /// becomes currentSpeed.
    /// </summary>
    public virtual void UpdateSpeed()
    {
        if (!eds.movementEnabled)
        {
            desiredSpeed = 0;
        }
        else
        {
            desiredSpeed = eds.AI.WorkingMemory.GetItem<float>("desiredSpeed");
        }

        if (desiredSpeed == 0f || rotationRequested)
        {
            eds.Navigator.rotationSpeed = 0f;
            if (currentSpeed > 0f)
            {
                currentSpeed = Mathf.Lerp(currentSpeed, 0f, Time.deltaTime * 5f);
                if (currentSpeed < 0.1f)
                    currentSpeed = 0f;
            }
            // Feeding the decaying value as maxSpeed lets the navigator slow down gradually
            // instead of stopping at once.
            eds.Navigator.maxSpeed = currentSpeed;
        }
        else
        {
            eds.Navigator.maxSpeed = desiredSpeed;
            if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
            {
                eds.Navigator.rotationSpeed = rotationSpeedAlert;
            }
            else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION || eds.permanentCaution)
            {
                eds.Navigator.rotationSpeed = rotationSpeedCaution;
            }
            else
            {
                eds.Navigator.rotationSpeed = rotationSpeedNormal * eds.Navigator.Velocity.magnitude;
            }
            // While moving, currentSpeed is taken from the navigator rather than smoothed here.
            currentSpeed = eds.Navigator.CurrentSpeed;
        }
        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
        {
            if (eds.closestPlayerSeen != null)
            {
                eds.Navigator.acceleration = alertAccel * 2f;
            }
            else
            {
                eds.Navigator.acceleration = alertAccel;
            }
        }
        else
        {
            eds.Navigator.acceleration = normalAccel;
        }
        // The Animator and working memory are updated last, so both see this frame's currentSpeed.
        SendSpeedToAnimatorInterp();
        eds.AI.WorkingMemory.SetItem<float>("currentSpeed", currentSpeed);
    }

    /// <summary>
    /// Writes the Animator Speed at once, without damping. NORMAL divides by walkSpeed, ALERT by
    /// runSpeed, and any other degree by fastWalkSpeed. For example, 2 units per second in CAUTION
    /// with a fastWalkSpeed of 2 gives 1.
    /// </summary>
    public virtual void SendSpeedToAnimator()
    {
        if (animator.runtimeAnimatorController != defaultRunTimeAnimator)
            return;
        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.NORMAL)
        {
            animator.SetFloat("Speed", currentSpeed / walkSpeed);
        }
        else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
        {
            animator.SetFloat("Speed", currentSpeed / runSpeed);
        }
        else
        {
            animator.SetFloat("Speed", currentSpeed / fastWalkSpeed);
        }
    }

    /// <summary>
    /// Works like SendSpeedToAnimator but halves the NORMAL value under permanentCaution and damps
    /// large changes. From 0.2 toward 1.0 the Animator's damped SetFloat is used, with deltaTime
    /// tripled so it settles faster. From 0.98 the difference is within 0.05, so it snaps to
    /// exactly 1.0.
    /// </summary>
    protected void SendSpeedToAnimatorInterp()
    {
        if (animator.runtimeAnimatorController != defaultRunTimeAnimator)
            return;
        float desiredAnimSpeed = 0f;
        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.NORMAL)
        {
            desiredAnimSpeed = currentSpeed / walkSpeed;
            if (eds.permanentCaution)
            {
                desiredAnimSpeed *= 0.5f;
            }
        }
        else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
        {
            desiredAnimSpeed = currentSpeed / runSpeed;
        }
        else
        {
            desiredAnimSpeed = currentSpeed / fastWalkSpeed;
        }

        float currentAnimSpeed = animator.GetFloat("Speed");
        if (Mathf.Abs(currentAnimSpeed - desiredAnimSpeed) > 0.05f)
        {
            animator.SetFloat("Speed", desiredAnimSpeed, 1f, Time.deltaTime * 3f);
        }
        else
        {
            animator.SetFloat("Speed", desiredAnimSpeed);
        }
    }

    /// <summary>
    /// Does nothing during the first 3 seconds of activity. The turn cooldown counts down, and any
    /// negative value is clamped to 0. A requested turn waits until UpdateSpeed has brought
    /// currentSpeed to exactly 0, then fires Turn with the Animator's current TurnAngleNorm and
    /// Selector, which the master also sends to the other clients.
    /// </summary>
    public virtual void UpdateRotation()
    {
        if (eds.timeActive < 3.0f)
            return;

        if (eds.turnCooldownTimer > 0f)
        {
            eds.turnCooldownTimer -= Time.deltaTime;
        }
        else if (eds.turnCooldownTimer < 0f)
        {
            eds.turnCooldownTimer = 0f;
        }
        if (rotationRequested)
        {
            if (currentSpeed == 0f)
            {
                rotationRequested = false;

                float angle = animator.GetFloat("TurnAngleNorm");
                int index = animator.GetInteger("Selector");
                if (gm.MultiAndMaster())
                {
                    pView.RPC("RotateEdsRPC", PhotonTargets.Others, new object[]
                    {
                        index,
                        angle
                    });
                }
                animator.SetTrigger("Turn");
                if (!eds.IsBoss())
                {
                    animator.SetInteger("IdleSelector", 0);
                }
                rotating = true;
            }
            // Returns here even when the turn is still waiting for the enemy to stop, so the
            // steering below never runs while a request is open.
            return;
        }
        if (eds.isMovementDisabled())
        {
            return;
        }
        if (eds.AI.WorkingMemory.GetItem<float>("suspectTimer") > 0f)
        {
            return;
        }
        if (eds.AI.WorkingMemory.GetItem<bool>("hasToStopAndStare"))
        {
            return;
        }
        if (rotating)
        {
            return;
        }
        if (!isMoving)
        {
            return;
        }
        // Turn speed is 15, or 90 while eds.targetChasePlayer is set.
        float turnSpeed = 15f;
        if (eds.targetChasePlayer != Vector3.zero)
        {
            turnSpeed = 90f;
        }
        if (eds.Navigator.Velocity.magnitude == 0f)
        {
            return;
        }
        // Requests an on-the-spot turn when the enemy moves at under 25% of desiredSpeed and its
        // facing is more than about 37 degrees off the path (a dot product below 0.8). For
        // example, 0.4 units per second against a desired 2 gives 0.2. With desiredSpeed 0 the
        // ratio becomes infinity and no turn is requested.
        if (eds.Navigator.Velocity.magnitude / desiredSpeed < 0.25f && Vector3.Dot(transform.forward, eds.Navigator.DirToPartialTargetNorm) < 0.8f)
        {
            eds.RotateToDirRequest(eds.Navigator.DirToPartialTargetNorm, turnSpeed, false);
        }
    }

    /// <summary>
    /// This is the actual kill check, separate from the canBeKilled highlight: it needs an enabled
    /// CharacterController and a vulnerable enemy.
    /// </summary>
    public virtual bool CanBeKilled()
    {
        if (!characterController.enabled)
            return false;
        if (!eds.isVulnerable)
            return false;
        return true;
    }

    /// <summary>
    /// Clears the power mark, the kill highlight and the marked flag, and stops any subtitle this
    /// enemy is speaking.
    /// </summary>
    public virtual void OnDie()
    {
        SetPowerMarked(false);
        SetCanBeKilled(false);

        isMarked = false;

        gm.GetSubtitleScript().StopTalking(this.gameObject);
    }

    /// <summary>
    /// An unchanged value, a false canBeMarked or a disabled UI leaves the flag as it is, in either
    /// direction. The flag is stored before the perception interface check, so it changes even when
    /// there is no interface to show it.
    /// </summary>
    public void SetPowerMarked(bool e)
    {
        if (isMarkedForTechnique == e)
            return;

        if (!canBeMarked)
            return;

        if (!gm.data.global.enableUI)
            return;

        isMarkedForTechnique = e;

        if (eds == null || eds.perceptionInterface == null)
            return;

        eds.perceptionInterface.EnableTargeted(isMarkedForTechnique);
    }

    /// <summary>
    /// Each technique triggers its own reaction, and any value outside these cases does nothing.
    /// SHINEN and KUNAI kill the enemy with different death indices. The two KUROSUNA cases blind
    /// it instead, shorter when it is already alert: 3.5 against 7 seconds, or 2 against 4 for
    /// SAKKAKU. Only an unupgraded KUNAI calls Noise at the enemy's position.
    /// </summary>
    public virtual void ShadowTechniqueReceived(Constants.ShadowTechniques st, bool upgraded = false)
    {
        switch (st)
        {
            case global::Constants.ShadowTechniques.SHINEN:
                {
                    eds.enemyHeadController.SetLookTarget(eds.lastBlackHolePos, false, 3f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.MAX);
                    animator.SetInteger("ShadowTechniqueSelector", 0);
                    animator.SetTrigger("ShadowTechniqueReceived");
                    eds.DoSimpleDie(9, false);
                    eds.FinishDying();
                    DropWeapon();
                    DropHorn();
                    break;
                }

            case global::Constants.ShadowTechniques.KUROSUNA:
                {
                    eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);
                    if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
                    {
                        eds.AI.WorkingMemory.SetItem<float>("blindedTime", 3.5f);
                    }
                    else
                    {
                        eds.AI.WorkingMemory.SetItem<float>("blindedTime", 7f);
                    }
                    eds.AI.WorkingMemory.SetItem<bool>("blinded", true);
                    animator.SetInteger("ShadowTechniqueSelector", 1);
                    animator.SetInteger("UnsheatheAttack", 0);
                    // The Kurosuna coroutine runs on this component, so Init's StopAllCoroutines
                    // also ends it.
                    StartCoroutine(eds.Kurosuna());
                    SwitchHornToBelt();
                    eds.AbortPathfindAndMovement();
                    break;
                }
            case global::Constants.ShadowTechniques.KUROSUNA_SAKKAKU:
                {
                    eds.InterruptBT(EnemyDataScript.InterruptionTypes.MAX);
                    if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
                    {
                        eds.AI.WorkingMemory.SetItem<float>("blindedTime", 2f);
                    }
                    else
                    {
                        eds.AI.WorkingMemory.SetItem<float>("blindedTime", 4f);
                    }
                    eds.AI.WorkingMemory.SetItem<bool>("blinded", true);
                    animator.SetInteger("ShadowTechniqueSelector", 1);
                    animator.SetInteger("UnsheatheAttack", 0);
                    StartCoroutine(eds.Kurosuna());
                    SwitchHornToBelt();
                    eds.AbortPathfindAndMovement();
                    break;
                }
            case global::Constants.ShadowTechniques.KUNAI:
                {
                    animator.SetInteger("ShadowTechniqueSelector", 2);
                    animator.SetTrigger("ShadowTechniqueReceived");
                    eds.DoSimpleDie(10, true);
                    eds.FinishDying();
                    if (!upgraded)
                        MonoSingleton<aiBlackboard>.instance.Noise(transform.position, 6);
                    break;
                }
        }
    }

    /// <summary>
    /// Called from Init. It is empty here.
    /// </summary>
    public virtual void ResetTriggers()
    {

    }

    public virtual void OnBTEnabled()
    {
    }

    /// <summary>
    /// Clears the kill highlight and the power mark whenever the behaviour tree is switched off.
    /// </summary>
    public virtual void OnBTDisabled()
    {
        SetCanBeKilled(false);
        SetPowerMarked(false);
    }

    public virtual bool CanBeHitRear()
    {
        return true;
    }

    public virtual bool CanBeHitAerial()
    {
        return true;
    }

    /// <summary>
    /// Does nothing when ragdolls are disabled globally. Otherwise the Animator and
    /// CharacterController turn off so they stop driving the bones, the weapon and horn are
    /// dropped, and each collected collider gets a dynamic, colliding Rigidbody.
    /// </summary>
    public void EnableRagdoll()
    {
        if (!MonoSingleton<GameData>.instance.global.enableRagdolls)
            return;

        animator.enabled = false;
        characterController.enabled = false;
        DropWeapon();
        DropHorn();
        foreach (Collider coll in ragdolls)
        {
            coll.enabled = true;
            coll.GetComponent<Rigidbody>().detectCollisions = true;
            coll.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    /// <summary>
    /// A delayed overload that must be started as a coroutine. Init's StopAllCoroutines cancels it
    /// if it is still waiting.
    /// </summary>
    public IEnumerator EnableRagdoll(float time)
    {
        yield return new WaitForSeconds(time);
        EnableRagdoll();
    }

    /// <summary>
    /// The flag drives both the Animator and the CharacterController. DoVanish passes false so the
    /// body stops animating while it dissolves. The colliders are always turned off and made
    /// kinematic.
    /// </summary>
    public void DisableRagdoll(bool enableCharacterController = true)
    {
        animator.enabled = enableCharacterController;
        characterController.enabled = enableCharacterController;
        foreach (Collider coll in ragdolls)
        {
            coll.enabled = false;
            coll.GetComponent<Rigidbody>().detectCollisions = false;
            coll.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    /// <summary>
    /// Marking is refused when canBeMarked is false, but unmarking always proceeds. In multiplayer
    /// the RPC goes first, and any exception from it is logged as a warning while the local flag
    /// still changes. markedTime is reset only when marking.
    /// </summary>
    public void MarkEnemy(bool mark = true)
    {
        if (mark && !canBeMarked)
            return;

        try
        {
            if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
            {
                eds.pView.RPC("MarkRemote", PhotonTargets.Others, new object[] { mark });
            }
        }
        catch (Exception e) 
        {
            Debug.LogWarning("Exception catched on MarkEnemy: eds has no photonview?");
        }

        isMarked = mark;

        if (mark)
            markedTime = 0f;
    }

    /// <summary>
    /// The receiving side of MarkEnemy's RPC. It sets only the flag.
    /// </summary>
    [PunRPC]
    public void MarkRemote(bool mark)
    {
        isMarked = mark;

    }

    /// <summary>
    /// By default the dissolve starts 1 second later and lasts 3 seconds.
    /// </summary>
    public void Vanish(float duration = 3.0f, float delay = 1.0f)
    {
        StartCoroutine(VanishCoroutine(duration, delay));
    }

    /// <summary>
    /// The check is needed because StartCoroutine cannot run on an inactive GameObject.
    /// </summary>
    public void Unvanish(float duration = 3.0f, float delay = 1.0f)
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine(UnvanishCoroutine(duration, delay));
    }

    /// <summary>
    /// Waits in scaled time, applies the vanish locally, then tells the other clients.
    /// </summary>
    IEnumerator VanishCoroutine(float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        DoVanish(duration);
        if (gm.GetIsMultiplayer())
        {
            eds.pView.RPC("DoVanish", PhotonTargets.Others, new object[]
            {
                duration
            });
        }
    }

    /// <summary>
    /// Counts the delay frame by frame with scaled deltaTime, sends the RPC, then applies the
    /// unvanish locally.
    /// </summary>
    IEnumerator UnvanishCoroutine(float duration, float delay)
    {
        float t = 0;
        while (t < delay)
        {
            t += Time.deltaTime;
            yield return null;
        }

        if (gm.GetIsMultiplayer())
        {
            eds.pView.RPC("DoUnvanish", PhotonTargets.Others, new object[]
            { duration });
        }
        DoUnvanish(duration);
    }

    /// <summary>
    /// Marks the enemy vanished, turns the ragdoll off with the Animator and CharacterController,
    /// dissolves from 0 to 1, removes blood, and clears any Shinen objects carried by this enemy.
    /// </summary>
    [PunRPC]
    public void DoVanish(float duration)
    {
        vanished = true;
        DisableRagdoll(false);

        Dissolve(0f, 1f, duration, Ease.Linear);
        CleanBlood();

        CleanShinen();
    }

    [PunRPC]
    public void DoUnvanish(float duration)
    {
        vanished = false;
        Dissolve(1f, 0f, duration, Ease.Linear);
    }

    /// <summary>
    /// Sinks the body 0.25 units with ease-in over the duration, then removes blood once the tween
    /// completes.
    /// </summary>
    public void HideInGround(float duration = 3.0f, float delay = 0.0f)
    {
        transform.DOMoveY(transform.position.y - 0.25f, duration).SetEase(Ease.InQuad).SetDelay(delay).OnComplete(CleanBlood);
    }

    public void TriggerParticlesNoiseSpeech()
    {
        // Spawned 0.2 units in front of the head and not parented, so it stays where it was
        // spawned.
        Instantiate(particlesNoisePrefab, boneHead.transform.position + boneHead.transform.forward * 0.2f, Quaternion.identity);
    }

    /// <summary>
    /// Skips the work when nothing would change, unless forced. It then sets shadow casting on
    /// every body and extra renderer.
    /// </summary>
    public void EnableShadows(bool enable, bool force = false)
    {
        if (enable == shadowsEnabled && !force)
            return;

        shadowsEnabled = enable;

        for (int i = 0; i < bodyRenderers.Count; i++)
        {
            if (shadowsEnabled)
            {
                bodyRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }
            else
            {
                bodyRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
        for (int i = 0; i < extraRenderers.Count; i++)
        {
            if (shadowsEnabled)
            {
                extraRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }
            else
            {
                extraRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }

    /// <summary>
    /// DoVanish tweens this from 0 to 1 and DoUnvanish back to 0, so in this class 0 is the visible
    /// resting value. It reaches the screen at the next OnRenderObject.
    /// </summary>
    public void SetDissolveFactor(float factor)
    {
        bodyPropertyBlock.SetFloat(dissolveID, factor);
        extraPropertyBlock.SetFloat(dissolveID, factor);
    }

    /// <summary>
    /// The tween id is unique to this component. Killing it first makes a new dissolve replace a
    /// running one instead of both writing the factor.
    /// </summary>
    public void Dissolve(float from, float to, float duration, Ease easeType, float delay = 0f)
    {
        DOTween.Kill("Dissolve" + GetInstanceID());
        DOTween.To(SetDissolveFactor, from, to, duration).SetEase(easeType).SetDelay(delay).SetId("Dissolve" + GetInstanceID());
    }

    /// <summary>
    /// Dissolves out, swaps to the INVISIBLE shader once fully dissolved, then dissolves back in,
    /// so the whole change takes twice the duration.
    /// </summary>
    public IEnumerator TurnInvisibleCoroutine(float duration)
    {
        Dissolve(0f, 1f, duration, Ease.InOutBack);
        yield return new WaitForSeconds(duration);
        SelectShaderMode(Constants.SHADER_MODE.INVISIBLE);
        Dissolve(1f, 0f, duration, Ease.OutBack);
    }

    /// <summary>
    /// The reverse of TurnInvisibleCoroutine: the swap back to the DEFAULT shader happens at the
    /// fully dissolved point.
    /// </summary>
    public IEnumerator TurnVisibleCoroutine(float duration)
    {
        Dissolve(0f, 1f, duration, Ease.InOutBack);
        yield return new WaitForSeconds(duration);
        SelectShaderMode(Constants.SHADER_MODE.DEFAULT);
        Dissolve(1f, 0f, duration, Ease.OutBack);
    }

    /// <summary>
    /// Length and any unlisted value fall back to the hip. The returned bone is null if it was not
    /// assigned in the inspector.
    /// </summary>
    public Transform BloodBoneToTransform(StealthKillData.BloodInfo.BloodBone bloodBone)
    {
        switch (bloodBone)
        {
            case StealthKillData.BloodInfo.BloodBone.Chest:
                return boneChest;
            case StealthKillData.BloodInfo.BloodBone.Head:
                return boneHead;
            case StealthKillData.BloodInfo.BloodBone.Length:
                return boneHip;
            case StealthKillData.BloodInfo.BloodBone.Neck:
                return boneNeck;
            case StealthKillData.BloodInfo.BloodBone.Spine1:
                return boneSpine01;
            case StealthKillData.BloodInfo.BloodBone.Spine2:
                return boneSpine02;
            case StealthKillData.BloodInfo.BloodBone.Eyes:
                return boneEyes;
            case StealthKillData.BloodInfo.BloodBone.Hip:
                return boneHip;
            case StealthKillData.BloodInfo.BloodBone.LeftArmHand:
                return boneArmLeftHand;
            case StealthKillData.BloodInfo.BloodBone.LeftArmLower:
                return boneArmLeftLower;
            case StealthKillData.BloodInfo.BloodBone.LeftArmUpper:
                return boneArmLeftUpper;
            case StealthKillData.BloodInfo.BloodBone.LeftShoulder:
                return boneShoulderLeft;
            case StealthKillData.BloodInfo.BloodBone.LegLeftFoot:
                return boneLegLeftFoot;
            case StealthKillData.BloodInfo.BloodBone.LegLeftLower:
                return boneLegLeftLower;
            case StealthKillData.BloodInfo.BloodBone.LegLeftUpper:
                return boneLegLeftUpper;
            case StealthKillData.BloodInfo.BloodBone.LegRightFoot:
                return boneLegRightFoot;
            case StealthKillData.BloodInfo.BloodBone.LegRightLower:
                return boneLegRightLower;
            case StealthKillData.BloodInfo.BloodBone.LegRightUpper:
                return boneLegRightUpper;
            case StealthKillData.BloodInfo.BloodBone.RightArmHand:
                return boneArmRightHand;
            case StealthKillData.BloodInfo.BloodBone.RightArmLower:
                return boneArmRightLower;
            case StealthKillData.BloodInfo.BloodBone.RightArmUpper:
                return boneArmRightUpper;
            case StealthKillData.BloodInfo.BloodBone.RightShoulder:
                return boneShoulderRight;
            case StealthKillData.BloodInfo.BloodBone.Weapon:
                return boneWeapon;
            default:
                return boneHip;
        }
    }

    /// <summary>
    /// Registered objects are destroyed by the next CleanBlood, which runs in Init, DoVanish and
    /// after HideInGround.
    /// </summary>
    public void AddBlood(GameObject g)
    {
        bloodEffectsTemp.Add(g);
    }

    /// <summary>
    /// The set is cleared after the loop, because a foreach over it cannot change it while
    /// iterating.
    /// </summary>
    public void CleanBlood()
    {
        foreach (GameObject g in bloodEffectsTemp)
        {
            Destroy(g);
        }
        bloodEffectsTemp.Clear();
    }

    /// <summary>
    /// Requires a player with a ShadowSystemsController. Only when the spawned Shinen trigger's
    /// carrier is this enemy and a Shinen corpse exists are both destroyed.
    /// </summary>
    public void CleanShinen()
    {
        ShadowSystemsController ssc = gm.GetPlayer().GetComponent<ShadowSystemsController>();

        ShinenTrigger shinenTrigger = ssc.shinenTriggerSpawned;

        if (shinenTrigger == null)
            return;

        if (shinenTrigger.carrier == null)
            return;
        

        EnemyPunishment shinenCorpseSpawned = ssc.shinenCorpseSpawned;
        //SI SOY YO EL QUE ME HE HECHO SHINEN
        if (shinenTrigger.carrier == this && shinenCorpseSpawned)
        {
            Destroy(shinenCorpseSpawned);

            Destroy(shinenTrigger);
        }
    }

    /// <summary>
    /// Activa/desactiva el shaderkage si el modo es Invisible. Se encarga de activar sólo los materiales de la cara, cuerpo, y extras.
    /// </summary>
    public void SelectShaderMode(Constants.SHADER_MODE mode)
    {
        // Returns early when the mode is unchanged. DEFAULT sets _RimColor2 to transparent white
        // and assigns the standard shaders by name. INVISIBLE sets it to black and applies
        // shaderKage, found by name if unassigned, along with the distortion texture. Reading
        // Renderer.materials gives each renderer its own material instances, so other enemies that
        // share the asset are unchanged.
        if (shaderMode == mode)
            return;

        shaderMode = mode;

        switch (mode)
        {
            case global::Constants.SHADER_MODE.DEFAULT:
                bodyPropertyBlock.SetColor("_RimColor2", new Color(1f, 1f, 1f, 0f));
                extraPropertyBlock.SetColor("_RimColor2", new Color(1f, 1f, 1f, 0f));
                for (int i = 0; i < bodyRenderers.Count; i++)
                {
                    for (int j = 0; j < bodyRenderers[i].materials.Length; j++)
                    {
                        bodyRenderers[i].materials[j].shader = Shader.Find("Leon/Standard/Enemy");
                    }
                }
                for (int i = 0; i < extraRenderers.Count; i++)
                {
                    for (int j = 0; j < extraRenderers[i].materials.Length; j++)
                    {
                        extraRenderers[i].materials[j].shader = Shader.Find("Leon/Standard/EnemyExtra");
                    }
                }
                break;
            case global::Constants.SHADER_MODE.INVISIBLE:
                bodyPropertyBlock.SetColor("_RimColor2", Color.black);
                extraPropertyBlock.SetColor("_RimColor2", Color.black);
                if (!shaderKage)
                {
                    shaderKage = Shader.Find("Leon/Special/Kage");
                }
                for (int i = 0; i < bodyRenderers.Count; i++)
                {
                    for (int j = 0; j < bodyRenderers[i].materials.Length; j++)
                    {
                        bodyRenderers[i].materials[j].shader = shaderKage;
                        bodyRenderers[i].materials[j].SetTexture("_DistMap", texKageDistorsion);
                    }
                }
                for (int i = 0; i < extraRenderers.Count; i++)
                {
                    for (int j = 0; j < extraRenderers[i].materials.Length; j++)
                    {
                        extraRenderers[i].materials[j].shader = shaderKage;
                        extraRenderers[i].materials[j].SetTexture("_DistMap", texKageDistorsion);
                    }
                }
                break;
        }
    }

    public virtual void InitWeapon()
    {
    }

    /// <summary>
    /// Only drops the horn while it is in the hand; a belt horn stays attached. Detaching it and
    /// enabling its Collider and Rigidbody hand it over to physics.
    /// </summary>
    public void DropHorn()
    {
        if (boneHorn != null && horn != null && hornHand.activeInHierarchy)
        {
            horn.transform.parent = null;
            horn.GetComponent<Collider>().enabled = true;
            horn.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    /// <summary>
    /// The reverse of DropHorn: the horn becomes kinematic and non-colliding, snaps back onto
    /// boneHorn, and the visible horn switches to the belt.
    /// </summary>
    public void InitHorn()
    {
        if (boneHorn != null && horn != null)
        {
            horn.GetComponent<Collider>().enabled = false;
            horn.GetComponent<Rigidbody>().isKinematic = true;
            
            horn.transform.parent = boneHorn.transform;
            horn.transform.localPosition = Vector3.zero;
            horn.transform.localRotation = Quaternion.identity;
            SwitchHornToBelt();
        }
    }

    /// <summary>
    /// The base version stops scheduled weapon effects and drops the horn.
    /// </summary>
    public virtual void DropWeapon()
    {
        DisableWeaponEffects();
        DropHorn();
    }

    public virtual void EnableWeaponEffects()
    {
    }

    public void DisableWeaponEffects()
    {
        DisableWeaponEffectsClient();
    }

    /// <summary>
    /// Cancels only Invokes scheduled by the exact name EnableWeaponEffects.
    /// </summary>
    public virtual void DisableWeaponEffectsClient()
    {
        CancelInvoke("EnableWeaponEffects");
    }

    /// <summary>
    /// Network entry point that runs the same local cancel on receiving clients.
    /// </summary>
    [PunRPC]
    public void DisableWeaponEffectsRemote()
    {
        DisableWeaponEffectsClient();
    }

    /// <summary>
    /// Nothing happens unless both horn objects are assigned.
    /// </summary>
    public void SwitchHornToHand()
    {
        if (hornBelt == null || hornHand == null)
        {
            return;
        }
        hornBelt.SetActive(false);
        hornHand.SetActive(true);
    }

    public void SwitchHornToBelt()
    {
        if (hornBelt == null || hornHand == null)
        {
            return;
        }
        hornBelt.SetActive(true);
        hornHand.SetActive(false);
    }

    /// <summary>
    /// Sends the alert position and spawns noise particles 0.25 units above the hand horn, so
    /// hornHand must be assigned whenever particlesNoisePrefab is.
    /// </summary>
    public void AlertSignal()
    {
        eds.SendAlertPos();
        eds.PrintDebugMsg("Light Signal triggered");
        if (particlesNoisePrefab)
        {
            Instantiate(particlesNoisePrefab, hornHand.transform.position + new Vector3(0f, 0.25f, 0f), Quaternion.identity);
        }
    }

    public bool CanConversate()
    {
        // Every condition must hold. For example, a warrior standing 0.8 units from convT in
        // NORMAL attention, with a partner linked, hasToConverse set and convState at -1, may
        // start.
        return convT != null && convPartner != null && convState != 1 && !eds.isDead && eds.attentionDegree == EnemyDataScript.AttentionDegrees.NORMAL && eds.AI.WorkingMemory.GetItem<bool>("hasToConverse") && GARRINO.CloserThanDistance(transform.position, convT.position, 1f);
    }

    public bool IsConversating()
    {
        return convState == 0;
    }

    /// <summary>
    /// Acts only while convState is 0. It clears hasToConverse, sets convState to 1 on
    /// eds.enemyController, and zeroes the Animator Converse value. The subtitle is closed only
    /// when it has enemy-conversation priority.
    /// </summary>
    public void StopConversation()
    {
        if (!IsConversating())
            return;

        eds.AI.WorkingMemory.SetItem<bool>("hasToConverse", false);
        eds.enemyController.convState = 1;
        eds.animator.SetInteger("Converse", 0);
        if (MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubtitle != null && MonoSingleton<GameManager>.instance.GetSubtitleScript().currentSubPriority == SubtitleScript.subPriority.ENEMY_CONVERSATION)
        {
            MonoSingleton<GameManager>.instance.GetSubtitleScript().DisableCurrentConversation();
        }
    }


}
