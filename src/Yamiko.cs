/*
 * Controls a companion character that switches between four states: invisible, a solid body, a
 * floating spirit orb, and a follower that circles the player. SetState is the central method. It
 * toggles cloth, the collider, particles, the light, audio and the CharacterController, and it
 * starts dissolve tweens over the material instances gathered at startup. Update runs a timed
 * auto-hide, hides the character when the player dies, and moves the spirit or follower around a
 * circling, bobbing point. AppearAt teleports the character and then changes its state. StartPath
 * and StartPathCine fly it along a SpiritPath with DOTween, and PathComplete applies the path's
 * end state; a coroutine turns the head toward the player's eyes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Yamiko : MonoBehaviour
{
	/// <summary>
	/// Enabled and disabled together with the Cloth components in ClothEnable and ClothDisable.
	/// </summary>
	public Camera clothCamera;
    public Animator yamikoAnimator;
    public bool forceSpirit = false;

    // MODEL PARTS
    public GameObject body;
    public GameObject spirit;

	/// <summary>
	/// SetPose passes these names to the body Animator as trigger names through ToString, so each
	/// value must match a trigger there.
	/// </summary>
	public enum YAMIKO_POSE
	{
		Idle,
		Idle2,
		Idle3
	};
    public YAMIKO_POSE pose = YAMIKO_POSE.Idle;

    // PARTICLES
    public GameObject yamikoLight;
	public ParticleSystem particlesBody;
	public GameObject particlesSmoke;

	// MATERIALS
	private List<Material> currentMaterials = new List<Material>();
    /// <summary>
    /// One copy of each entry in currentMaterials, taken in PopulateMaterials in the same order.
    /// </summary>
    private List<Material> originalMaterials = new List<Material>();
    /// <summary>
    /// Length of the dissolve-out. It is also how long AppearAtCoroutine waits before teleporting,
    /// and the delay before a path tween starts when StartPath first has to switch to SPIRIT.
    /// </summary>
    public float disapearTime = 0.5f;
    public float appearTime = 1.0f;
	/// <summary>
	/// Start overwrites this with the light's real intensity. BODY, SPIRIT and FOLLOWER tween the
	/// light back to it, and INVISIBLE tweens the light to zero.
	/// </summary>
	private float lightIntensityOriginal = 0.5f;


	/// <summary>
	/// Only BODY enables the collider and the CharacterController. SPIRIT hovers around targetPos,
	/// and FOLLOWER circles around Origin.
	/// </summary>
	public enum YAMIKO_STATE
	{
		INVISIBLE,
		BODY,
		SPIRIT,
        FOLLOWER
	};
    public YAMIKO_STATE state = YAMIKO_STATE.BODY;

    public Collider yamikoCollider;
    public SkinnedMeshRenderer headRenderer;

    public Transform eyeL;
    public Transform eyeR;

    public Transform hipT;

    public Transform model;
    public Transform skeleton;

    private CharacterController characterController;
    private Cloth[] clothComponents;

    private AudioYamiko m_audioYamiko;

	/// <summary>
	/// Fetches the player on first use, and falls back to targetPos if GameManager still returns no
	/// player.
	/// </summary>
	public Vector3 Origin
	{
        get {
            if( player == null )
            {
                GetPlayer();
            }
            if (player != null)
            {
                return player.transform.position;
            }
            return targetPos;
        }
	}

    /// <summary>
    /// Set while a path tween is flying. Update pauses spirit hovering while it is set, and
    /// AppearAt force-completes it before moving the character.
    /// </summary>
    private SpiritPath currentPath;
    /// <summary>
    /// Reset by StartPathCine and increased by UpdateFlight on each tween update.
    /// </summary>
    public float timeFlying;

    void Awake()
    {
        if (hipT == null)
        {
            // Looks up a child named "hip" only when none was assigned in the inspector.
            transform.FindChildRecursive("hip", ref hipT);
        }
        characterController = GetComponent<CharacterController>();
        // These are cached here because Start's first SetState calls ClothDisable or ClothEnable,
        // which loop over them.
        clothComponents = GetComponentsInChildren<Cloth>();
    }

	void OnDestroy()
	{
		// Reading .materials in PopulateMaterials gives this object its own material instances.
		// Those instances and their copies are destroyed here.
		for (int i = 0; i < originalMaterials.Count; i++)
		{
			DestroyImmediate(originalMaterials[i]);
		}
		for ( int i = 0; i < currentMaterials.Count; i++ )
		{
			DestroyImmediate(currentMaterials[i]);
		}

		originalMaterials = null;
		currentMaterials = null;
	}
    // Use this for initialization
    void Start()
    {
		// Materials must be gathered before SetState runs, because SetState may start a dissolve
		// tween that writes to them.
		PopulateMaterials();
        GetPlayer();
        // These randomize the phases of the horizontal circle and the vertical bob. For example,
        // timeAlive 2 and timeAliveRandom 9 make each instance start at a different point of its
        // orbit.
        timeAlive = Random.Range(0.0f, 5.0f);
        timeAliveRandom = timeAlive + Random.Range(0.0f, 10.0f);

        m_audioYamiko = (AudioYamiko)FindObjectOfType(typeof(AudioYamiko));

        // The light intensity is read before SetState so that later tweens return to the value set
        // in the scene.
        lightIntensityOriginal = yamikoLight.GetComponent<Light>().intensity;

        if (m_audioYamiko == null)
        {
            m_audioYamiko = (AudioYamiko)FindObjectOfType(typeof(AudioYamiko));
        }

        // force is true so the inspector's starting state runs its full entry effects. Without it,
        // the default BODY would break out at once, because previous state and new state are
        // equal.
        SetState(state, pose, true);

        GetComponent<BlendShapesScript>().ClearAllBlendShapes();

		StartCoroutine( computeLookAtDirection() );
    }

    void GetPlayer()
    {
        if (player != null)
        {
            return;
        }
        player = MonoSingleton<GameManager>.instance.GetPlayer();
    }

	/// <summary>
	/// Includes both skinned and plain mesh renderers under body, in that order.
	/// </summary>
	private void PopulateMaterials()
	{
		SkinnedMeshRenderer[] skinnedMeshRendererComponents = body.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer smr in skinnedMeshRendererComponents)
		{
			foreach (Material material in smr.materials)
			{
				currentMaterials.Add(material);
			}
		}

		MeshRenderer[] meshRendererComponents = body.transform.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in meshRendererComponents)
		{
			foreach (Material material in mr.materials)
			{
				currentMaterials.Add(material);
			}
		}

		foreach (Material mat in currentMaterials)
		{
			Material original = new Material(mat);
			originalMaterials.Add(original);
		}

	}

	// -----------------------------------------------------------------------------------

	private Coroutine appearAtCoroutine;

	/// <summary>
	/// Any earlier AppearAt sequence is stopped first, so its pending wait or hide cannot act on
	/// the new appearance.
	/// </summary>
	public void AppearAt(Vector3 position, Quaternion rotation, YAMIKO_STATE newState, YAMIKO_POSE newPose, float duration, BlendShapesScript.EMOTION newEmotion = BlendShapesScript.EMOTION.Normal, bool disappearWhenConversationEnds = false) 
	{
		if (appearAtCoroutine != null)
		{
			StopCoroutine(appearAtCoroutine);
		}
		appearAtCoroutine = StartCoroutine(AppearAtCoroutine(position, rotation, newState, newPose, duration, newEmotion, disappearWhenConversationEnds));
	}
    IEnumerator AppearAtCoroutine(Vector3 position, Quaternion rotation, YAMIKO_STATE newState, YAMIKO_POSE newPose, float duration, BlendShapesScript.EMOTION newEmotion = BlendShapesScript.EMOTION.Normal, bool disappearWhenConversationEnds = false)
    {
        // A path still in flight is snapped to its last node and its end state applied before the
        // teleport.
        if (currentPath != null)
        {
            ForceComplete(currentPath, YAMIKO_STATE.BODY);
        }

        // Only disappear if we're in the body state
        // Otherwise we disable the state transition and go directly to whatever the desired state is
        if (state == YAMIKO_STATE.BODY)
        {
            // Only the body dissolves first. The wait lets the dissolve finish before the
            // character jumps. From any other state the teleport happens at once.
            SetState(YAMIKO_STATE.INVISIBLE, newPose, false, -1, disappearWhenConversationEnds);
            yield return new WaitForSeconds(disapearTime);
        }

        transform.position = position;
        // Resetting targetPos makes spirit hovering circle the new spot.
        targetPos = transform.position;
        transform.rotation = rotation;

		SetState(newState, newPose, false, duration, disappearWhenConversationEnds);

		GetComponent<BlendShapesScript>().SetEmotion(newEmotion);

        // Update's timer can also hide the character, since SetState received the same duration
        // through timeAppear. Whichever fires second finds the state already INVISIBLE and breaks
        // out early. A follower with conversationSticky set is excluded.
        if (duration > 0.0f)
        {
            yield return new WaitForSeconds(duration);
			if (state != YAMIKO_STATE.FOLLOWER || !conversationSticky)
			{
				SetState(YAMIKO_STATE.INVISIBLE, newPose);
			}
		}
    }

    /// <summary>
    /// Has to be started with StartCoroutine. After delay seconds it applies the state with the
    /// given pose.
    /// </summary>
    public IEnumerator SetStateWithDelay(YAMIKO_STATE s, float delay, YAMIKO_POSE pose)
    {
        yield return new WaitForSeconds(delay);
        SetState(s, pose);
    }

    /// <summary>
    /// Keeps the current pose and does not force.
    /// </summary>
    public void SetState(YAMIKO_STATE s) 
    {
        SetState(s, pose, false); 
    }
    public YAMIKO_STATE GetState()
    {
        return state;
    }
    /// <summary>
    /// A timeToAppear above zero arms Update's auto-hide timer; -1 or 0 leaves no timer. _sticky
    /// lets a follower outlast that timer until the conversation ends. force replays entry effects
    /// even when the state does not change.
    /// </summary>
    public void SetState(YAMIKO_STATE s, YAMIKO_POSE newPose, bool force = false, float timeToAppear = -1, bool _sticky = false) 
    {
        // Cloth is switched off for every state except BODY. BODY reactivates the model right away
        // so the dissolve-in is visible.
        if( s != YAMIKO_STATE.BODY )
        {
            ClothDisable();
        }
        else
        {
            EnableModel();
        }

        // Each call re-centres hovering on the current position and restarts both timers.
        targetPos = transform.position;

        timeAppear = timeToAppear;
        timerAppear = 0;
        timerAppeared = 0;

        // Every case checks previousState. Entering the same state again without force skips most
        // effects.
        YAMIKO_STATE previousState = state;
        state = s;
		conversationSticky = _sticky;

        switch (state)
        {
            case YAMIKO_STATE.INVISIBLE:
                {
                    if (previousState == YAMIKO_STATE.INVISIBLE && !force) break;
                    
                    // Zeroing timeAppear cancels any auto-hide that was pending.
                    timeAppear = 0;

                    particlesBody.EnableEmission(false);

                    yamikoCollider.enabled = false;

                    if (m_audioYamiko != null)
                    m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.INVISIBLE, spirit);

                    // The dissolve and smoke only play when leaving the body or when forced.
                    // Coming from SPIRIT or FOLLOWER, only the orb particles and the light fade.
                    if (previousState == YAMIKO_STATE.BODY || force)
                    {
                        Disappear(disapearTime);
                        Instantiate(particlesSmoke, transform.position, transform.rotation);

                        if (m_audioYamiko != null)
                            m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.Transform, spirit);
                    }
                    
                    spirit.GetComponent<ParticleSystem>().EnableEmission(false);
                    spirit.transform.GetChild(0).GetComponent<ParticleSystem>().EnableEmission(false);
                    yamikoLight.GetComponent<Light>().DOIntensity(0.0f, 1.0f);

                    characterController.enabled = false;
                } break;
            case YAMIKO_STATE.BODY:
                {
                    if (previousState == YAMIKO_STATE.BODY && !force) break;

					yamikoCollider.enabled = true;

					particlesBody.EnableEmission(true);
                    particlesBody.Play();

                    if (m_audioYamiko != null)
                    m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.BODY, spirit);

                    if (previousState != YAMIKO_STATE.BODY || force)
                    {
                        ClothEnable();
                        SetPose(newPose);
                        Appear(appearTime);
                        Instantiate(particlesSmoke, transform.position, transform.rotation);

                        if (m_audioYamiko != null)
                            m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.Transform, spirit);

                        yamikoLight.GetComponent<Light>().DOIntensity(lightIntensityOriginal, 1.0f);
                    }

					spirit.GetComponent<ParticleSystem>().EnableEmission(false);
                    spirit.transform.GetChild(0).GetComponent<ParticleSystem>().EnableEmission(false);

					// BODY is the only state in which the CharacterController is enabled.
					characterController.enabled = true;
                } break;
            case YAMIKO_STATE.SPIRIT:
                {
                    // Leaving the body dissolves it and spawns smoke. Coming from INVISIBLE or
                    // FOLLOWER, the orb just turns on.
                    if (previousState == YAMIKO_STATE.BODY || force)
                    {
                        Disappear(disapearTime);

                        Instantiate(particlesSmoke, transform.position, transform.rotation);

                        if (m_audioYamiko != null)
                            m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.Transform, spirit);
                    }

                    if (previousState == YAMIKO_STATE.SPIRIT && !force) break;

					yamikoCollider.enabled = false;

					particlesBody.EnableEmission(false);

                    if (m_audioYamiko != null)
                        m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.SPIRIT, spirit.gameObject);

                    spirit.GetComponent<ParticleSystem>().EnableEmission(true);
                    spirit.transform.GetChild(0).GetComponent<ParticleSystem>().EnableEmission(true);

					yamikoLight.GetComponent<Light>().DOIntensity(lightIntensityOriginal, 1.0f);
					characterController.enabled = false;
				} break;
            case YAMIKO_STATE.FOLLOWER:
                {
                    if (previousState == YAMIKO_STATE.BODY || force)
                    {
                        Disappear(disapearTime);

                        Instantiate(particlesSmoke, transform.position, transform.rotation);

                        if (m_audioYamiko != null)
                            m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.Transform, spirit);
                    }

                    if (previousState == YAMIKO_STATE.FOLLOWER && !force) break;

					// Snaps to the player's position, so the orbit in Update starts next to the
					// player.
					transform.position = Origin;
                    targetPos = transform.position;
                    yamikoCollider.enabled = false;

					particlesBody.EnableEmission(false);

                    if (m_audioYamiko != null)
                        m_audioYamiko.YamikoOrbAudio(AudioYamiko.YAMIKO_AUDIO_STATE.SPIRIT, spirit.gameObject);

                    spirit.GetComponent<ParticleSystem>().EnableEmission(true);
                    spirit.transform.GetChild(0).GetComponent<ParticleSystem>().EnableEmission(true);

                    yamikoLight.GetComponent<Light>().DOIntensity(lightIntensityOriginal, 1.0f);
                    characterController.enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// Calling this with the current pose does nothing. Otherwise the old trigger is reset first,
    /// so a trigger that has not been used yet cannot fire after the new one.
    /// </summary>
    public void SetPose(YAMIKO_POSE newPose)
    {
        if (pose == newPose)
        {
            return;
        }

        body.GetComponent<Animator>().ResetTrigger(pose.ToString());

        pose = newPose;

        body.GetComponent<Animator>().SetTrigger(newPose.ToString());
    }

    /// <summary>
    /// Seconds until Update hides the character. A value of zero or less means no auto-hide.
    /// SetState sets it, and Update sets it back to -1 once it fires.
    /// </summary>
    float timeAppear = -1;

    float timeAlive = 0.0f;
    float timeAliveRandom = 0.0f;
    /// <summary>
    /// Angular speeds, in radians per second, for the horizontal circle and the vertical bob in
    /// Update.
    /// </summary>
    public float idleSpeedFactor = 2.0f;
    public float idleSpeedFactorVertical = 4.0f;
    public float idleSpiralRadius = 1.0f;
    public float idleSpiralRadiusVertical = 1.0f;

    public float moveSpeed = 1.0f;

    /// <summary>
    /// timerAppear counts toward timeAppear. timerAppeared counts up from the last SetState and
    /// gives a sticky follower one second before the conversation check applies.
    /// </summary>
    float timerAppear = 0.0f;
    float timerAppeared = 0.0f;

    GameObject player;

    public BlendShapesScript.EMOTION currentEmotion = BlendShapesScript.EMOTION.Normal;
    public bool conversationSticky = false;
    
    /// <summary>
    /// The value last written to the materials. Tweens start from it, so reversing a dissolve
    /// halfway continues from where it is.
    /// </summary>
    private float dissolveAmount;

    void Update()
    {

        // During cinematics all of this pauses, including the timers and clocks.
        if (MonoSingleton<GameManager>.instance.gameCinematic)
        {
            return;
        }

        // Example: with timeAppear 3, the frame on which timerAppear reaches 3 hides the
        // character, unless it is a sticky follower.
        if (timeAppear > 0.0f)
        {
            timerAppear += Time.deltaTime;
            if (timerAppear >= timeAppear)
            {
                timerAppear = 0.0f;
                timeAppear = -1;
                if (state != YAMIKO_STATE.FOLLOWER || !conversationSticky)
                {
                    SetState(YAMIKO_STATE.INVISIBLE);
                }                
            }
        }

        if (state != YAMIKO_STATE.INVISIBLE)
        {
            if (player != null && player.GetComponent<PlayerController>().isDead())
            {
                SetState(YAMIKO_STATE.INVISIBLE);
            }
        }

        switch (state)
        {
            case YAMIKO_STATE.BODY:
                {
                } break;
            case YAMIKO_STATE.FOLLOWER:
                {
                    targetPos = Origin;
					// With radius 1 and speed 2, the orbit point goes around once every pi seconds
					// at 2 units per second. MoveTowards limits movement to moveSpeed, 1 by
					// default, so the orb trails behind the point.
					targetPosLight.x = targetPos.x + idleSpiralRadius * Mathf.Cos(timeAlive * idleSpeedFactor);
					targetPosLight.z = targetPos.z + idleSpiralRadius * Mathf.Sin(timeAlive * idleSpeedFactor);
					targetPosLight.y = targetPos.y + idleSpiralRadiusVertical * Mathf.Sin(timeAliveRandom * idleSpeedFactorVertical);
					transform.position = Vector3.MoveTowards(transform.position, targetPosLight, moveSpeed * Time.deltaTime);

					// The one-second grace keeps a sticky follower from hiding before its
					// conversation has started.
					if (conversationSticky && timerAppeared > 1.0f && !MonoSingleton<GameManager>.instance.GetSubtitleScript().IsConversationActive())
                    {
						SetState(YAMIKO_STATE.INVISIBLE);
					}
                }
                break;
            case YAMIKO_STATE.INVISIBLE:
                {
                } break;
            case YAMIKO_STATE.SPIRIT:
                {
                    // Hovers on half-size circles around targetPos, and only when no path tween is
                    // moving the transform.
                    if (currentPath == null)
                    {
                        targetPosLight.x = targetPos.x + idleSpiralRadius / 2.0f * Mathf.Cos(timeAlive * idleSpeedFactor);
                        targetPosLight.z = targetPos.z + idleSpiralRadius / 2.0f * Mathf.Sin(timeAlive * idleSpeedFactor);
                        targetPosLight.y = targetPos.y + idleSpiralRadiusVertical / 2.0f * Mathf.Sin(timeAliveRandom * idleSpeedFactorVertical);
                        transform.position = Vector3.MoveTowards(transform.position, targetPosLight, moveSpeed * Time.deltaTime);                           
                    }
                } break;
        }

        // These clocks keep running in every state, so the orbit phase keeps advancing while the
        // character is hidden.
        timeAlive += Time.deltaTime;
		timeAliveRandom += Time.deltaTime;

		timerAppeared += Time.deltaTime;
    }

	//-----------------------------------------------------------------------------------
	public void SetShaderDissolve( float value )
    {
        dissolveAmount = value;
		for (int i = 0; i < currentMaterials.Count; i++)
        {
            currentMaterials[i].SetFloat("_SliceAmount", value);
        }
    }
    public void Disappear(float time)
    {
        // Both dissolve tweens share one id, so killing it here leaves only the newest one
        // running.
        DOTween.Kill("YamikoDissolve");
        DOTween.To(SetShaderDissolve, dissolveAmount, 1.0f, time).SetId("YamikoDissolve").OnComplete(DisableModel);
    }

    public void Appear(float time)
    {
        DOTween.Kill("YamikoDissolve");
        // The model is made active before it dissolves in, because an earlier Disappear may have
        // deactivated it on completion.
        EnableModel();
        DOTween.To(SetShaderDissolve, dissolveAmount, 0.0f, time).SetId("YamikoDissolve");
    }

    public void DisableModel()
    {
        skeleton.gameObject.SetActive(false);
        model.gameObject.SetActive(false);
    }

    public void EnableModel()
    {
        skeleton.gameObject.SetActive(true);
        model.gameObject.SetActive(true);
    }
    /// <summary>
    /// Applies the path's end state and end rotation, then clears the path and kills its tween. It
    /// runs when a StartPath tween completes, from PathCompleteCine or UpdateFlight, or from
    /// ForceComplete.
    /// </summary>
    public void PathComplete()
    {
        if (currentPath != null)
        {
            SetState(currentPath.endState, pose, false, -1.0f);
            transform.rotation = Quaternion.Euler(currentPath.endRotation);
        }

        currentPath = null;

        DOTween.Kill("YamikoPath");
    }
    public void PathCompleteCine()
    {
        body.GetComponent<Animator>().enabled = true;
        PathComplete();
    }
    public void PathStart()
    {

    }

    /// <summary>
    /// Ends a cinematic flight at 90% of its duration. For example, a 10-second path finishes after
    /// about 9 seconds of tween updates.
    /// </summary>
    private void UpdateFlight()
    {
        timeFlying += Time.deltaTime;
        if (timeFlying / currentPath.pathDuration > 0.9f)
        {
            PathCompleteCine();
        }
    }

    /// <summary>
    /// When the character is not already a spirit, the tween is delayed by disapearTime so the
    /// flight starts after the body has dissolved. The last DOPath argument is the path resolution.
    /// </summary>
    public void StartPath(SpiritPath path)
    {
        currentPath = path;

        DOTween.Kill("YamikoPath");

        if (state != YAMIKO_STATE.SPIRIT)
        {
            SetState(YAMIKO_STATE.SPIRIT, pose, false, -1.0f);
            transform.DOPath(path.GetPath(), path.pathDuration, path.pathType, PathMode.Full3D, 10).SetDelay(disapearTime).SetId("YamikoPath").OnStart(PathStart).OnComplete(PathComplete);
        }
        else
        {
            transform.DOPath(path.GetPath(), path.pathDuration, path.pathType, PathMode.Full3D, 10).SetId("YamikoPath").OnStart(PathStart).OnComplete(PathComplete);
        }
    }
    /// <summary>
    /// Has no OnComplete; UpdateFlight ends the flight instead, and it restarts timeFlying from
    /// zero.
    /// </summary>
    public void StartPathCine(SpiritPath path)
    {
        currentPath = path;
        timeFlying = 0.0f;

        DOTween.Kill("YamikoPath");

        if (state != YAMIKO_STATE.SPIRIT)
        {
            SetState(YAMIKO_STATE.SPIRIT, pose, false, -1.0f);
            transform.DOPath(path.GetPath(), path.pathDuration, path.pathType, PathMode.Full3D, 10).SetDelay(disapearTime).SetId("YamikoPath").OnUpdate(UpdateFlight).OnStart(PathStart);
        }
        else
        {
            transform.DOPath(path.GetPath(), path.pathDuration, path.pathType, PathMode.Full3D, 10).SetId("YamikoPath").OnUpdate(UpdateFlight).OnStart(PathStart);
        }
    }
    /// <summary>
    /// Either path or currentPath must be non-null, because the character is snapped to the last
    /// node of currentPath.
    /// </summary>
    public void ForceComplete(SpiritPath path, YAMIKO_STATE endState = YAMIKO_STATE.BODY)
    {
        if (path != null)
        {
            currentPath = path;
        }
        
        transform.position = currentPath.nodes[currentPath.nodeCount - 1];

        PathComplete();
    }

	/// <summary>
	/// targetPos is the hover anchor, reset by SetState and AppearAt. targetPosLight is the moving
	/// orbit point that the orb follows.
	/// </summary>
	public Vector3 targetPos;
	private Vector3 targetPosLight;
	/// <summary>
	/// Runs once per frame while the IK controller reports ikActive. The head is turned toward the
	/// player's eyes when they are close and within 90 degrees of forward, and the look-at is
	/// stopped otherwise.
	/// </summary>
	IEnumerator computeLookAtDirection()
	{
		IKControllerEdu ikController = body.GetComponent<IKControllerEdu>();
		Vector3 poiDirection = Vector3.zero;

		ikController.StartLookAt();

		const float headSpeed = 4.0f;
		const float fieldOfView = 90.0f;

		while (ikController.ikActive)
		{
            if (state != YAMIKO_STATE.BODY)
            {
                yield return null;
            }

			const float radialDistance = 10;

            Transform poi = GetAragamiInDistance(transform.position, radialDistance);
			if ( poi == null )
            {
                if (ikController.headIKActive)
                {
                    ikController.StopLookAt();
                }

				yield return null;
			}

			if ( poi && Vector3.Angle(poi.position - transform.position, transform.forward) <= fieldOfView)
			{
				// Aims 0.1 units below the eyes, converted into the head bone's local space, which
				// SetIKHeadDirection takes.
				poiDirection = poi.position - new Vector3(0, 0.1f, 0) - transform.position;
				poiDirection = ikController.headT.transform.InverseTransformDirection(poiDirection);
				ikController.SetIKHeadDirection(poiDirection, headSpeed);

				if (!(ikController.headIKActive))
				{
					ikController.StartLookAt();
				}
			}
			else if (ikController.headIKActive)
			{
				ikController.StopLookAt();
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// The squared distance is compared with radialDistance itself, so 10 selects eyes within about
	/// 3.16 units.
	/// </summary>
	private Transform GetAragamiInDistance(Vector3 position, float radialDistance)
	{
        if (player == null)
        {
            // No player found.
            return null;
        }

		PlayerController playerController = player.GetComponent<PlayerController>();

		if ((transform.position - playerController.boneEyes.position).sqrMagnitude < radialDistance)
		{
			return playerController.boneEyes;
		}

		return null;
	}



	/// <summary>
	/// StartCoroutine needs an active GameObject, which is why activeSelf is checked.
	/// </summary>
	public void ClothReset()
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine(ClothResetCoroutine());
        }
    }
    public void ClothClear()
    {
        foreach (Cloth cloth in clothComponents)
        {
            cloth.ClearTransformMotion();
        }
    }
    public void ClothDisable()
    {
        clothCamera.enabled = false;
        foreach (Cloth cloth in clothComponents)
        {
            cloth.enabled = false;
        }
    }
    public void ClothEnable()
    {
        clothCamera.enabled = true;
        foreach (Cloth cloth in clothComponents)
        {
            cloth.enabled = true;
        }
    }
    /// <summary>
    /// Clears the motion the cloth has built up, then turns it off for one frame and back on, so
    /// the simulation restarts from the current pose.
    /// </summary>
    IEnumerator ClothResetCoroutine()
    {
        ClothClear();
        ClothDisable();
		yield return null;
        ClothEnable();
    }
}
