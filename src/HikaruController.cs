/*
 * Runs a boss enemy on top of EnemyController. On master or single-player clients, UpdateManually
 * senses the player every tick, widening or shrinking a position-uncertainty radius, scheduling
 * investigate points and raising an area attack when a player stays close without being seen. It
 * talks to the behaviour tree only through flags written into eds.AI.WorkingMemory and through
 * InterruptBT calls. numOfHits advances the fight: it selects how many light spheres spawn (1, 2
 * or 4) and how many GetClosestLightSphere searches. The two hit handlers set hitRear or
 * hitAerial, call ReceiveHit and raise OnHikaruHit; once both are set, ActivateOrbExplosion sets
 * hitLast, which lets hits land again.
 */
using UnityEngine;
using System.Collections;
using ParticlePlayground;
using Photon;

public class HikaruController : EnemyController {
	
	/// <summary>
	/// Raised by CreateShadowInHikaruBase and CreateShadowInHikaruAerial, after ReceiveHit has
	/// already bumped numOfHits.
	/// </summary>
	public delegate void HikaruHit();
	public static event HikaruHit OnHikaruHit;
	
	/// <summary>
	/// Raised on every EnableLightBubble call, which includes Init once the fight has started and
	/// ResetFromHit.
	/// </summary>
	public delegate void LightShieldEnabled();
	public static event LightShieldEnabled OnLightShieldEnabled;

	[Header("Detection  ========================")]
	public float nearSenseTime = 5;
	public float chaseSenseTime = 4;
	/// <summary>
	/// When sixthSenseTimer drops below zero, UpdateManually resets it to sixthSenseTime and starts
	/// SetSixthSenseInvestigatePoint.
	/// </summary>
	public float sixthSenseTime;
	public float sixthSenseTimer;
	public GARRINOTimer playerTrackTimer;
	private Vector3 lastPlayerPos;
	/// <summary>
	/// Search radius passed to NavTarget in SetSixthSenseInvestigatePoint. UpdateManually keeps it
	/// between 0 and maxRadiusErr, and it is forced to 0 while chasing.
	/// </summary>
	public float currentRadiusErr;
	public float maxRadiusErr;
	public GARRINOTimer nearSenseTimer;
	public GARRINOTimer chaseSenseTimer;
	
	[Header("Fight Process")]
	public int numOfHits;
	/// <summary>
	/// hitRear and hitAerial each gate their own hit type in CanBeHitRear and CanBeHitAerial.
	/// hitLast reopens both once each has landed.
	/// </summary>
	public bool hitRear;
	public bool hitAerial;
	public bool hitLast;
	
	[Header("LightSpheres")]
	public LightSphereInstantiator LSI1;
	public LightSphereInstantiator LSI2;
	public LightSphereInstantiator LSI3;
	public LightSphereInstantiator LSI4;
	/// <summary>
	/// Set by CreateLightSpheres, decremented by SphereLightExploded and zeroed by the deactivate
	/// methods. CheckNumOfCurrentLightSpheres compares it with the phase thresholds.
	/// </summary>
	public int numOfCurrentLightSpheres;
	private int lightSpheresPhase1 = 1;
	private int lightSpheresPhase2 = 2;
	private int lightSpheresPhase3 = 4;
	
	[Header("Light Effects")]
	public GameObject NormalSlashPrefab;
	public GameObject LightSlashPrefab;
	public LightBubbleController lightBubbleC;
	public GameObject lightShieldTrigger;
	public GameObject areaAttackPrefab;
	
	[Header("Sword Data")]
	public Transform swordBoneL;
	public Transform swordBoneR;
	public GameObject swordL;
	public GameObject swordR;
	public GameObject swordSheathL;
	public GameObject swordSheathR;
	public GameObject SwordAuraObject;
	public float swordEmissiveDesiredAlpha;
	public PlaygroundParticlesC[] SwordAuraParticles;
	public GameObject swordHitBox;
	
	public GameObject ParticlesCine;
	
	
	[Header("Misc")]
	public float areaAttackRadius = 6f;
	
	// Stuff to remove on shader change
	private int emissiveExposureID; 
	
	[Header("Multi")]
	public int? attackerIndex = null;	
	/// <summary>
	/// In multiplayer, false makes LeapAragami move the other player. LeapAragami resets it to
	/// false after every leap it performs.
	/// </summary>
	public bool itwasme;

	public enum HIKARU_ATTACKS {
		LIGHT_ATTACK,
		AREA_ATTACK,
		COUNT
	};

	/// <summary>
	/// Returns the enum's ordinal as a float, so AREA_ATTACK gives 1f.
	/// </summary>
	public static float GetAttackFloat(HIKARU_ATTACKS wa) {

		return ((int)wa * 1.0f);
	}

	public override void AwakeManually () {
		base.AwakeManually();
	}

	/// <summary>
	/// Looks up child objects by name only when they are unassigned in the inspector. It creates
	/// the timers that Init later stops, so it has to run before Init. It also stores this
	/// controller under "hc" so behaviour tree nodes can reach it.
	/// </summary>
	public override void StartManually () {
		base.StartManually();
		
		if(!lightShieldTrigger) {
			lightShieldTrigger = transform.FindChild("LightShieldTrigger").gameObject;
		}
		
		if(!lightBubbleC) {
			lightBubbleC = transform.FindChild("LightBubble").gameObject.GetComponent<LightBubbleController>();
		}
		
		//ATENTION!!
		//Estos Timers son necesarios para el correcto funcionamiento de la investigaci칩n detectando jugado
		playerTrackTimer = new GARRINOTimer(2f);
		nearSenseTimer = new GARRINOTimer();
		chaseSenseTimer = new GARRINOTimer();
		eds.AI.WorkingMemory.SetItem<HikaruController>("hc", this);
		
		if(!NormalSlashPrefab) {
			Debug.LogError("WarriorController::Start() - NormalSlashPrefab not assigned!");
		}
		
		if(!LightSlashPrefab) {
			Debug.LogError("WarriorController::Start() - LightSlashPrefab not assigned!");
		}
		
		
		if(!lightShieldTrigger) {
			lightShieldTrigger = transform.FindChild("LightShieldTrigger").gameObject;
		}
		
		// Both sides are lowercased, so the scene-name match ignores case.
		if(string.Equals(MonoSingleton<LevelState>.instance.currentSceneData.sceneName.ToLower(), "Level_3-3".ToLower())) {
			ParticlesCine = GameObject.Find("ParticlesCine");
			
			if(!ParticlesCine) {
				Debug.LogError("ParticlesCine must exist in the scene!");
			}
		}
		
		// Arms the near-sense countdown so the first area-attack check in UpdateManually has a
		// target.
		nearSenseTimer.SetTarget(nearSenseTime);

		eds.enemyType = Constants.EnemyTypes.Hikaru;

	}
	
	/// <summary>
	/// OnEnable and OnDisable pair their static-event subscriptions, so a disabled instance is not
	/// called by bubble events.
	/// </summary>
	void OnEnable() {
		LightBubbleController.OnLightBubbleTouched += EnableLightShieldTrigger;
		LightBubbleController.OnLightBubbleDisabled += LightBubbleDisableEvent;
	}
	
	void OnDisable() {
		LightBubbleController.OnLightBubbleTouched -= EnableLightShieldTrigger;
		LightBubbleController.OnLightBubbleDisabled -= LightBubbleDisableEvent;
	}
	
	/// <summary>
	/// DeactivateLightSpheresForced runs while numOfCurrentLightSpheres still holds the old count,
	/// because it returns early at zero. Before the boss fight has started, the behaviour tree is
	/// disabled, the bubble fades over 0.1, and the animator is put in the sitting pose.
	/// </summary>
	public override void Init() {
		base.Init();
		
		DeactivateLightSpheresForced();
		GetComponent<HikaruFXController>().Reset();
		currentRadiusErr = maxRadiusErr;
		sixthSenseTimer = sixthSenseTime;
		playerTrackTimer.Stop(false);
		chaseSenseTimer.Stop(false);
		numOfHits = 0;
		hitRear = hitAerial = hitLast = false;
		
		//Load state
		InitAIVariables();
		DisableLightShieldTrigger();
		
		
		if(!MonoSingleton<LevelState>.instance.HikaruBossFightStarted()) {
			eds.DisableBT();
			DisableLightBubble(0.1f);
			
			animator.SetFloat("SitPose",1f);
		} else {
			EnableLightBubble();
			animator.SetFloat("SitPose",0f);
		}
		eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.ALERT);
		
		// Turns the body emission off through the property block on each Init.
		bodyPropertyBlock.SetFloat(Shader.PropertyToID("_EmissiveExposure"), 0);
	}
	
	public override void InitWeapon() {
		base.InitWeapon();
		
	}
	
	/// <summary>
	/// Seeds the working-memory flags that UpdateManually and the sixth-sense coroutine later flip,
	/// so each flag starts false except lookAroundStart.
	/// </summary>
	public override void InitAIVariables() {
		base.InitAIVariables();
		
		eds.AI.WorkingMemory.SetItem<int>("detectionState",0);
		
		eds.AI.WorkingMemory.SetItem<bool> ("hasToAreaAttack", false);
		eds.AI.WorkingMemory.SetItem<bool> ("hasToLightShield", false);
		eds.AI.WorkingMemory.SetItem<bool>("hasToSendSphereLight",false);
		eds.AI.WorkingMemory.SetItem<bool>("lookAroundStart",true);
	}

	
	public override void ResetTriggers () {
		animator.ResetTrigger("Reset");
		animator.ResetTrigger("Interrupt");
		animator.ResetTrigger("Turn");
		animator.ResetTrigger("LookArround");
		animator.ResetTrigger("FinishLookArround");
		animator.ResetTrigger("Attack");
		animator.ResetTrigger("Shock");
		animator.ResetTrigger("LightSpheres");
	}
	
	/// <summary>
	/// After 0.5 seconds, WarnAlliesDelayed marks permanent caution using the enemy's position at
	/// the moment the delay ends, with playground 1; it does not use its pos and pg arguments.
	/// </summary>
	public void Reset () {
		StartCoroutine(WarnAlliesDelayed(transform.position,1, 0.5f));		
	}
	
	IEnumerator WarnAlliesDelayed(Vector3 pos, int pg, float delay) {
		yield return new WaitForSeconds(delay);
		MonoSingleton<aiBlackboard>.instance.SetPermanentCautionInPlayground(transform.position,1);
	}
	
	/// <summary>
	/// Returns false when the base update declines or on a non-master multiplayer client, so only
	/// the master runs the sensing logic below.
	/// </summary>
	public override bool UpdateManually() {
		if(!base.UpdateManually()) {
			return false;
		}
		
		if (gm.MultiAndNonMaster()) {
			return false;
		}
		
		
		// Each time playerTrackTimer.Count() returns true, the squared distance the player moved
		// since the last sample adjusts the radius. A 1 m move gives 1, which is under 4, so the
		// radius is multiplied by 0.75. A 3 m move gives 9, which adds deltaTime*18. The clamp at
		// 100 caps the effect at a 10 m move, including the first sample measured from a zero
		// lastPlayerPos.
		if( playerTrackTimer.Count() )
		{
			if(eds.closestPlayerAlive != null){
				float distPlayerSquared = (eds.closestPlayerAlive.player.transform.position - lastPlayerPos).sqrMagnitude;
				lastPlayerPos = eds.closestPlayerAlive.player.transform.position;
				
				distPlayerSquared = Mathf.Clamp(distPlayerSquared,0,100);
				if(distPlayerSquared<4f)
				{
					currentRadiusErr *= 0.75f;
				}
				else
				{
					currentRadiusErr += Time.deltaTime*distPlayerSquared*2f;
				}
			}
		}
		
		// Clamped every tick, not only on samples, so a changed maxRadiusErr takes effect at once.
		currentRadiusErr = Mathf.Clamp(currentRadiusErr,0,maxRadiusErr);
		
		if (sixthSenseTimer < 0) {
			sixthSenseTimer = sixthSenseTime;
			StartCoroutine(SetSixthSenseInvestigatePoint());	
		}
		
		
		
		// A zero targetChasePlayer means no chase, and ReceiveHit zeroes it. While chaseSenseTimer
		// is running, the chase target follows the last seen player exactly, with no radius error,
		// and sending sphere lights is cancelled.
		if (!chaseSenseTimer.Stopped() && eds.targetChasePlayer!=Vector3.zero && eds.lastPlayerSeen!=null) {
			
			eds.targetChasePlayer = eds.lastPlayerSeen.player.transform.position;
			
			chaseSenseTimer.Count();
			currentRadiusErr = 0f;
			
			eds.AI.WorkingMemory.SetItem<bool>("hasToSendSphereLight",false);
		}
		
		// An area attack needs the closest player inside areaAttackRadius, within 2 units of
		// height, and not currently seen. Once nearSenseTimer.Count() returns true or the timer is
		// stopped, the flag is set and the tree is interrupted. Failing either distance test
		// re-arms the timer, so the player must stay near for the whole period.
		if(eds.closestPlayerAlive != null &&  eds.closestPlayerAlive.distanceToPlayer < areaAttackRadius) {
			if(Mathf.Abs (transform.position.y-eds.closestPlayerAlive.player.transform.position.y)<2f){
				if(nearSenseTimer.Count() || nearSenseTimer.Stopped()) {
					if(eds.closestPlayerSeen == null){
						eds.AI.WorkingMemory.SetItem<bool>("hasToAreaAttack", true);
						eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
						nearSenseTimer.SetTarget(nearSenseTime);
					}
				}
			}else{
				nearSenseTimer.SetTarget(nearSenseTime);
			}
		}else{
			nearSenseTimer.SetTarget(nearSenseTime);
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Debug-only input and gizmos. O forces an area attack exactly as UpdateManually would, and J,
	/// K and L fire SilentKill with TypeKill 0, 1 and 2.
	/// </summary>
	void Update() {
		if(!GARRINO.IsDebug() || !debugEnabled) {
			return;
		}
		
		
		if(Input.GetKeyDown(KeyCode.O)) {
			eds.AI.WorkingMemory.SetItem<bool>("hasToAreaAttack", true);
			eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
			nearSenseTimer.SetTarget(nearSenseTime);
		}
		
		if(Input.GetKeyDown(KeyCode.J)) {
			transform.GetComponent<Animator>().SetTrigger("SilentKill");
			transform.GetComponent<Animator>().SetInteger("TypeKill",0);
		} else if(Input.GetKeyDown(KeyCode.K)) {
			transform.GetComponent<Animator>().SetTrigger("SilentKill");
			transform.GetComponent<Animator>().SetInteger("TypeKill",1);
		} else if(Input.GetKeyDown(KeyCode.L)) {
			transform.GetComponent<Animator>().SetTrigger("SilentKill");
			transform.GetComponent<Animator>().SetInteger("TypeKill",2);
		}
		
		
		if(showLastPosSensed) {
			GARRINO.DebugPos(eds.lastPointSensed,Color.white);
			GARRINO.DebugPos(eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed") + Vector3.up * 0.05f,Color.grey);
			GARRINO.DebugPos(eds.lastPointSensed + Vector3.up * 0.25f,Color.white);
			
			Debug.DrawLine(eds.lastPointSensed + Vector3.up * 0.5f, eds.lastPointSensed + Vector3.up * 0.5f + eds.lastPlayerDir,Color.white);
			
			Debug.DrawLine(transform.position+ Vector3.up * 0.5f, eds.lastPointSensed + Vector3.up * 0.5f,Color.white);
		}
		
		if(showHeadIKTarget) {
			// Actually seen.
			if(eds.enemyHeadController.IsHeadIKActive()) {
				GARRINO.DebugPos(eds.enemyHeadController.GetLookTarget(),Color.cyan);
				Debug.DrawLine(boneEyes.position, eds.enemyHeadController.GetLookTarget(),Color.cyan);
			} else {
				Debug.DrawLine(boneEyes.position, boneEyes.position + boneEyes.forward,Color.gray);
			}
		}
		
		if(showMoveTarget) {
			
			if(eds.AI.WorkingMemory.GetItem<Vector3>("moveTargetOK") != Vector3.zero) {
				GARRINO.DebugPos(eds.AI.WorkingMemory.GetItem<Vector3>("moveTargetOK"),Color.green);
				
				if(eds.AI.WorkingMemory.GetItem<Vector3>("moveLookTarget") != Vector3.zero) {
					GARRINO.DebugPos(eds.AI.WorkingMemory.GetItem<Vector3>("moveLookTarget"),Color.blue);
					

					Debug.DrawLine(eds.AI.WorkingMemory.GetItem<Vector3>("moveTargetOK") + Vector3.up * 1.7f,eds.AI.WorkingMemory.GetItem<Vector3>("moveLookTarget"), Color.blue);
				}
			}
		}
		
		if(showCheckedNavTargets) {
			// Colour code: green means reachable, blue with cyan means a look point was found for
			// an unreachable point, and red means neither.
			for(int i = 0; i < eds.checkedNavTargets.Count; i++) {
				if(eds.checkedNavTargets[i].isReachable) {
					GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint,Color.green);
				} else if(eds.checkedNavTargets[i].lookpointTestTarget != Vector3.zero) {
					GARRINO.DebugPos(eds.checkedNavTargets[i].lookpointTestTarget,Color.blue);
					GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint,Color.cyan);
					
					Debug.DrawLine(eds.checkedNavTargets[i].lookpointTestTarget + Vector3.up * 1.7f,
						eds.checkedNavTargets[i].testPoint);
				} else {
					GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint,Color.red);
				}					
			}
		}
	}
	

	
	/// <summary>
	/// Polls NavTarget every 0.1 s until it is ready. The first search centres on the player with
	/// radius currentRadiusErr. If it finds no look point, a second search uses the midpoint toward
	/// the player with radius 10; for a player 8 m away that centre is 4 m out. If both fail, it
	/// falls back to the player's position. Every branch sets success, so a CAUTION investigation
	/// follows whenever a player was alive at the start.
	/// </summary>
	IEnumerator SetSixthSenseInvestigatePoint () {
		if(eds.closestPlayerAlive != null) {
			
			bool success = false;
			
			//This one sais, if the player is seen inside the enemies FOV, to look the exact pos of it
			EnemyDataScript.NavTarget nt = new EnemyDataScript.NavTarget(eds, eds.closestPlayerAlive.player.transform.position, true, currentRadiusErr,1f);
			
			while(!nt.isReady) {
				yield return new WaitForSeconds(0.1f);
			}
			
			//We've foud an open place to watch it
			if(nt.lookpointTestTarget != Vector3.zero) {
				eds.lastPointSensed = nt.lookpointTestTarget;
				success = true;
			} else {
				//The place where to move and where is the player is superior to 10meters of distance
				//We look online from the actual position of the hikaru to the player position
				Vector3 toPlayer = (eds.closestPlayerAlive.player.transform.position - transform.position);
				nt = new EnemyDataScript.NavTarget(eds, transform.position + toPlayer * 0.5f, true, 10, 6f);
	
				while(!nt.isReady) {
					yield return new WaitForSeconds(0.1f);
				}
				
				//We've foud an open place to watch it
				if(nt.lookpointTestTarget != Vector3.zero) {
					eds.lastPointSensed = nt.lookpointTestTarget;
					success = true;
				} else {
					
					//Set the sixth sense point to the player's last tracked point
					eds.lastPointSensed = eds.closestPlayerAlive.player.transform.position;
					success = true;
				}
			}
			
			if(success) {
				eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
				eds.hasToInvestigate = true;
				eds.AI.WorkingMemory.SetItem<bool>("investigate",true);
				eds.InterruptBT(EnemyDataScript.InterruptionTypes.CAUTION);
			}
		}
	}
	
	public void DropSword(int hand) {
		StartCoroutine(DropSwordCoroutine(hand));
	}
	
	/// <summary>
	/// hand &gt; 0 picks the right sword and anything else the left. It waits one frame before
	/// detaching, then turns on physics and applies an impulse of 20, radius 1, from the sword's
	/// position before that frame.
	/// </summary>
	public IEnumerator DropSwordCoroutine(int hand) {
		GameObject sword;
		
		if(hand > 0) {
			sword = swordR;
		} else {
			sword = swordL;
		}
		
		Vector3 lastSwordPostition = sword.transform.position;

		yield return null;
		
		sword.transform.parent = null;
		sword.GetComponent<BoxCollider>().enabled = true;
	
		sword.GetComponent<Rigidbody>().isKinematic = false;

		sword.GetComponent<Rigidbody>().AddExplosionForce(20,lastSwordPostition,1,0,ForceMode.Impulse);
	}

	
	/// <summary>
	/// Swaps both sheathed models for the held swords in one call.
	/// </summary>
	public void SwitchSwordToHand() {
		swordSheathL.SetActive(false);
		swordL.SetActive(true);
		
		swordSheathR.SetActive(false);
		swordR.SetActive(true);
	}

	/// <summary>
	/// Raises OnLightShieldEnabled after each bubble enable, whatever the bubble's previous state.
	/// </summary>
	public void EnableLightBubble() {
		lightBubbleC.Enable(1);
		
		if(OnLightShieldEnabled != null) {
			OnLightShieldEnabled();
		}
	}
	
	public void DisableLightBubble(float time = 1f) {
		lightBubbleC.Disable(time);
	}
	
	/// <summary>
	/// Subscribed to OnLightBubbleDisabled in OnEnable, and always fades out over 1.
	/// </summary>
	public void LightBubbleDisableEvent() {
		DisableLightBubble(1f);
	}
	
	/// <summary>
	/// Runs when the bubble is touched. It is ignored while the character controller is disabled or
	/// when no player is alive nearby. The trigger aims at the local player's chest and turns
	/// itself off after 1 s through Invoke by method name, so renaming DisableLightShieldTrigger
	/// would silently break that call. Only the master also marks the player as seen and raises
	/// ALERT.
	/// </summary>
	public void EnableLightShieldTrigger() {
		if(!eds.characterController.enabled) {
			return;
		}
		
		//unsensed hikaru light shield 
		if(eds.closestPlayerAlive == null) {
			return;
		}
		
		lightShieldTrigger.transform.LookAt(gm.GetPlayer().GetComponent<PlayerController>().boneChest);
		lightShieldTrigger.SetActive(true);
		lightShieldTrigger.GetComponent<Collider>().enabled = true;
		Invoke("DisableLightShieldTrigger",1f);
		
		if(!gm.MultiAndNonMaster()) {
			if(eds.closestPlayerAlive != null) {
				eds.targetChasePlayer = eds.closestPlayerAlive.player.transform.position;
				eds.lastPointSensed = eds.closestPlayerAlive.player.transform.position;
				eds.AI.WorkingMemory.SetItem<bool>("playerSeen",true);
				eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed",eds.lastPointSensed);
				eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerPos",eds.lastPointSensed);
				eds.enemyHeadController.SetLookTarget(eds.lastPointSensed,true,2f,true,EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN,false,true);
				eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
			}
		}
	}
	
	public void DisableLightShieldTrigger() {
		lightShieldTrigger.SetActive(false);
	}

	
	/// <summary>
	/// Sets AttackType 0 before firing the Attack trigger.
	/// </summary>
	public void LightSlash() {
		eds.animator.SetFloat("AttackType", 0);		
		eds.SetTrigger("Attack");
	}
	
	/// <summary>
	/// Aims at targetPos when it is non-zero, otherwise straight ahead. Step 1 spawns one light
	/// slash at the prefab's roll. Step 2 rolls it 75 degrees further. Step 3 adds a second slash
	/// at +75, spending light energy twice. Any other step acts like 1. Every call also spawns one
	/// normal slash facing the body's forward direction.
	/// </summary>
	public void LightSlashShoot(float step) {
		if(eds.AI.WorkingMemory.GetItem<Vector3>("targetPos") != Vector3.zero) {
			attackPivot.LookAt(eds.AI.WorkingMemory.GetItem<Vector3>("targetPos"));
		} else {
			attackPivot.LookAt(attackPivot.transform.position + eds.transform.forward);
		}
		
		float rotlist = LightSlashPrefab.transform.rotation.eulerAngles.z;
		GameObject instLightSlash = Instantiate(LightSlashPrefab, attackPivot.position + attackPivot.forward, attackPivot.rotation) as GameObject;
		instLightSlash.transform.parent = MonoSingleton<aiBlackboard>.instance.GetEnemyEffects().transform;
		instLightSlash.transform.Rotate(Vector3.forward,rotlist);
		
		eds.lightEnergy -= eds.w_lightSlashEnergy;
		
		instLightSlash.GetComponent<NewLightSlashController>().SetSummoner(transform.gameObject);
		instLightSlash.GetComponent<NewLightSlashController>().velocity += 20;
		
		if(step == 1) {
			//Left slash
		} else if (step == 2) {
			//Right slash
			instLightSlash.transform.Rotate(Vector3.forward, 75);
		} else if (step == 3) {
			//Double slash
			rotlist = LightSlashPrefab.transform.rotation.eulerAngles.z;
			instLightSlash = Instantiate(LightSlashPrefab, attackPivot.position + attackPivot.forward, attackPivot.rotation) as GameObject;
			instLightSlash.transform.parent = MonoSingleton<aiBlackboard>.instance.GetEnemyEffects().transform;
			instLightSlash.transform.Rotate(Vector3.forward,rotlist);
			instLightSlash.transform.Rotate(Vector3.forward, 75);
			
			eds.lightEnergy -= eds.w_lightSlashEnergy;
			
			instLightSlash.GetComponent<NewLightSlashController>().SetSummoner(transform.gameObject);
			instLightSlash.GetComponent<NewLightSlashController>().velocity += 20;
		}
		
		attackPivot.LookAt(attackPivot.position + transform.forward);
		rotlist = NormalSlashPrefab.transform.rotation.eulerAngles.z;
		GameObject instNormalSlash = Instantiate(NormalSlashPrefab, attackPivot.position + attackPivot.forward, transform.rotation) as GameObject;
		instNormalSlash.transform.parent = MonoSingleton<aiBlackboard>.instance.GetEnemyEffects().transform;
		instNormalSlash.transform.Rotate(Vector3.forward,rotlist);
		
		instNormalSlash.GetComponent<NormalAttackController>().SetSummoner(transform.gameObject);
	}
	
	/// <summary>
	/// The spawned attack takes areaAttackRadius, the same distance UpdateManually uses to trigger
	/// it.
	/// </summary>
	public void AreaAttack() {
		GameObject instAreaAttack = Instantiate(areaAttackPrefab, transform.position, Quaternion.identity) as GameObject;
		instAreaAttack.transform.parent = MonoSingleton<aiBlackboard>.instance.GetEnemyEffects().transform;
		
		instAreaAttack.GetComponent<AreaLightAttack>().radius = areaAttackRadius;
	}
	
	/// <summary>
	/// Returns true when enough spheres are alive for the phase: 1 at 0 hits, 2 at 1 hit, 4 at 2
	/// hits. With 1 hit and 1 sphere it returns false. From 3 hits onward it always returns true.
	/// </summary>
	public bool CheckNumOfCurrentLightSpheres() {
		if(numOfHits == 0) {
			if(numOfCurrentLightSpheres >= lightSpheresPhase1) {
				return true;
			} else {
				return false;
			}
		} else if(numOfHits == 1) {
			if(numOfCurrentLightSpheres >= lightSpheresPhase2) {
				return true;
			} else {
				return false;
			}
		} else if(numOfHits == 2) {
			if(numOfCurrentLightSpheres >= lightSpheresPhase3) {
				return true;
			} else {
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Differs from DeactivateLightSpheresForced only in the false flag passed to each
	/// instantiator. Both do nothing on non-master clients or when the count is already zero.
	/// </summary>
	public void DeactivateLightSpheres() {
		if(gm.MultiAndNonMaster()) {
			return;
		}
		
		if(numOfCurrentLightSpheres == 0)
			return;
		
		LSI1.DeactivateLightSphere(false);
		LSI2.DeactivateLightSphere(false);
		LSI3.DeactivateLightSphere(false);
		LSI4.DeactivateLightSphere(false);
		
		numOfCurrentLightSpheres = 0;
	}
	
	public void DeactivateLightSpheresForced() {
		if(gm.MultiAndNonMaster()) {
			return;
		}
		
		if(numOfCurrentLightSpheres == 0)
			return;
		
		LSI1.DeactivateLightSphere(true);
		LSI2.DeactivateLightSphere(true);
		LSI3.DeactivateLightSphere(true);
		LSI4.DeactivateLightSphere(true);
		
		numOfCurrentLightSpheres = 0;
	}
	
	/// <summary>
	/// Has no lower bound, so calls beyond the spawned count take the counter negative.
	/// </summary>
	public void SphereLightExploded() {
		numOfCurrentLightSpheres--;
	}
	
	/// <summary>
	/// Sphere counts follow the phase: 1, 2 or 4. With numOfHits above 2, nothing spawns and the
	/// counter is left unchanged.
	/// </summary>
	public void CreateLightSpheres() {
		if(gm.MultiAndNonMaster()) {
			return;
		}
		
		if(numOfHits == 0) {
			LSI1.InvokeLightSphere();
			
			numOfCurrentLightSpheres = 1;
		} else if(numOfHits == 1) {
			LSI1.InvokeLightSphere();
			LSI2.InvokeLightSphere();
			
			numOfCurrentLightSpheres = 2;
		} else if(numOfHits == 2) {
			LSI1.InvokeLightSphere();
			LSI2.InvokeLightSphere();
			LSI3.InvokeLightSphere();
			LSI4.InvokeLightSphere();
			
			numOfCurrentLightSpheres = 4;
		}
	}
	
	/// <summary>
	/// Compares squared distances only among the instantiators active in the current phase: LSI1 at
	/// 0 hits, LSI1 and LSI2 at 1 hit, all four after that. An instantiator without sL_patroler
	/// counts as infinitely far. Ties keep the earlier one, and null is returned if none qualify.
	/// </summary>
	public LightSphereInstantiator GetClosestLightSphere(Vector3 pos) {
		LightSphereInstantiator LSI = null;
		
		if(LSI1.sL_patroler != null) {
			LSI = LSI1;
		} 

		if(numOfHits == 0) {
			return LSI;
		}
	
		float mindist = float.MaxValue;
		if(LSI != null) {
			mindist = (LSI.GetPosition() - pos).sqrMagnitude;
		}
		
		float tempdist = float.MaxValue;
		if(LSI2.sL_patroler != null) {
			tempdist = (LSI2.GetPosition() - pos).sqrMagnitude;
		}

		if(tempdist < mindist) {
			mindist = tempdist;
			LSI = LSI2;
		}
		
		if(numOfHits == 1) {
			return LSI;
		}
		
		if(LSI3.sL_patroler != null) {
			tempdist = (LSI3.GetPosition() - pos).sqrMagnitude;
		} else {
			tempdist = float.MaxValue;
		}
		
		if(tempdist < mindist) {
			mindist = tempdist;
			LSI = LSI3;
		}
		
		if(LSI4.sL_patroler != null) {
			tempdist = (LSI4.GetPosition() - pos).sqrMagnitude;
		} else {
			tempdist = float.MaxValue;
		}

		if(tempdist < mindist) {
			mindist = tempdist;
			LSI = LSI4;
		}
		
		return LSI;
	}

	/// <summary>
	/// Resets the tree before ResetFromHit, so the animator Reset and bubble re-enable happen
	/// against a fresh tree.
	/// </summary>
	public override void OnBTEnabled() {
		base.OnBTEnabled();
		eds.ResetBT();
		ResetFromHit();
	}

	
	/// <summary>
	/// Re-enables the character controller, which EnableLightShieldTrigger requires before it
	/// reacts.
	/// </summary>
	public void ResetFromHit() {
		
		animator.SetTrigger("Reset");
		eds.characterController.enabled = true;
		
		EnableLightBubble();
	}
	
	public override void OnBTDisabled() {
		base.OnBTDisabled();
	}
	
	/// <summary>
	/// None of the listed techniques changes this enemy's state.
	/// </summary>
	public override void ShadowTechniqueReceived(Constants.ShadowTechniques st, bool upgraded = false) {
		switch(st) {
			case Constants.ShadowTechniques.SHINEN:
			break;
			
			case Constants.ShadowTechniques.KUROSUNA:
			// LightShield not reacts
			break;
			
			case Constants.ShadowTechniques.KUNAI:
			// nothing
			break;
		}
	}
	
	/// <summary>
	/// Force-removes the spheres before numOfHits increments, so the next CreateLightSpheres spawns
	/// the larger set. Zeroing targetChasePlayer stops the chase-tracking block in UpdateManually.
	/// lookAroundStart is set after eds.InitAIVariables so the reset does not override it.
	/// </summary>
	void ReceiveHit() {
		DeactivateLightSpheresForced();
		numOfHits++;
		eds.ClearPlayerPerceptionData();
		eds.targetChasePlayer = Vector3.zero;
		eds.InitAIVariables();
		eds.AI.WorkingMemory.SetItem<bool>("lookAroundStart",true);
		
		MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Hikaru/StopWhenHit",gameObject);
	}
	
	/// <summary>
	/// SlowMotionIn and SlowMotionOut tween time scale to 0.25 and back to 1, and add and remove
	/// the same DuckVolume preset, so they should be called in pairs.
	/// </summary>
	void SlowMotionIn() {
		MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, 0.25f, 0.001f, DG.Tweening.Ease.OutCubic, true);
		MonoSingleton<AudioManager>.instance.AddPreset("DuckVolume");
	}
	
	void SlowMotionOut() {
		MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, 1f, 0.001f, DG.Tweening.Ease.OutCubic, true);
		
		MonoSingleton<AudioManager>.instance.RemovePreset("DuckVolume");
	}
	
	/// <summary>
	/// Sets the index locally and, in multiplayer, mirrors it to the other clients through
	/// SetAttackerIndexRemote.
	/// </summary>
	public void SetAttackerIndex(int index) {
		attackerIndex = index;

		if(gm.GetIsMultiplayer()) {
			eds.pView.RPC("SetAttackerIndexRemote", PhotonTargets.Others, index);
		}	
	}

	[PunRPC]
	public void SetAttackerIndexRemote(int index) {
		attackerIndex = index;
	}
	
	/// <summary>
	/// Leaps the local player, or in multiplayer when itwasme is false the other player, who gets
	/// attackerIndex cleared and is skipped if absent. The destination is chosen from the boss
	/// fight's save transforms with 10. killing is cleared unless the animator is in MultiKill.
	/// </summary>
	void LeapAragami() {
		GameObject playerObj = MonoSingleton<GameManager>.instance.GetPlayer();

		bool multi = gm.GetIsMultiplayer();
		
		if(multi && !itwasme) {
			playerObj = gm.GetOtherPlayer2P();
			attackerIndex = null;
			
			if(!playerObj) {
				return;
			}
		}
		
		itwasme = false;
		
		playerObj.GetComponent<PlayerController>().teleportType = PlayerController.TeleportType.Ground;
		
		Vector3 leapPos = playerObj.GetComponent<AssassinationSystemsController>().chooseLessDangerousPosition(MonoSingleton<HikaruBossFight>.instance.AragamiSaveTransforms, 10f); 
		
		playerObj.GetComponent<ShadowSystemsController>().Leap(leapPos, false, true);
		
		playerObj.GetComponent<Animator>().SetTrigger("Brake");
		if(!playerObj.GetComponent<Animator>().GetBool("MultiKill"))
			playerObj.GetComponent<PlayerController>().killing = false;
			
		playerObj.GetComponent<Animator>().SetBool("QuickExit", false);
		playerObj.GetComponent<Animator>().SetFloat("Crouch", 0);
		
		playerObj.GetComponent<PlayerController>().ChangeToSheathe();
	}
	
	/// <summary>
	/// Rear-hit variant: shadows start after half the duration, while the aerial variant uses delay
	/// factor 0.
	/// </summary>
	void CreateShadowInHikaruBase(float time) {
		hitRear = true;
		ReceiveHit();
		
		StartCoroutine(CreateShadowInHikaruTime(time, 0.5f));

		if(OnHikaruHit != null) {
			OnHikaruHit();
		}
	}
	
	void CreateShadowInHikaruAerial(float time) {
		hitAerial = true;
		ReceiveHit();

		StartCoroutine(CreateShadowInHikaruTime(time, 0.0f));

		if(OnHikaruHit != null) {
			OnHikaruHit();
		}
	}

	/// <summary>
	/// i counts frames, not seconds, so time is a frame count. With time 60 and delayFactor 0.5,
	/// shadow brushes are placed from frame 31 on (i &gt; 30), each halfway toward the attacker on
	/// the horizontal plane. Timed emission runs every frame until the final cancel.
	/// </summary>
	public IEnumerator CreateShadowInHikaruTime(float time, float delayFactor) {
		int i = 0;

		ShadowSystemsController ssc = MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<ShadowSystemsController>();
		
		GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();

		if(MonoSingleton<GameManager>.instance.GetIsMultiplayer()) {
			player = MonoSingleton<GameManager>.instance.GetPlayer(attackerIndex);
			ssc = player.GetComponent<ShadowSystemsController>();
			attackerIndex = null;
		}
		
			while(i < time) {
				if(i > time * delayFactor) {
					Vector3 direction = player.transform.position - transform.position;
					direction.y = 0;
					ssc.CreateShadowBrushInPlace(transform.position + direction * 0.5f);
				}
				ssc.EmitShadowsTimed(time);
				i++;
				yield return null;
			}
		
		ssc.EmitShadowsCancel();
	}
	
	/// <summary>
	/// In single player, a dead player stops the cinematic. Once both the rear and aerial hits have
	/// landed, the cinematic component under "Cinematic334" is enabled and hitLast reopens both hit
	/// types.
	/// </summary>
	void ActivateOrbExplosion() {
		GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
		
		PlayerController pc = player.GetComponent<PlayerController>();
		
		if(pc.isDead() && !MonoSingleton<GameManager>.instance.GetIsMultiplayer()) {
			return;
		}
	
		if(hitAerial && hitRear) {
			GameObject.Find("Cinematic334").GetComponentInChildren<GARRINO_Cinematic2>().enabled = true;
			hitLast = true;
		}
	}
	
	public void EnableHikaruBT() {
		eds.EnableBT();
	}
	
	public void WarnSoldiersCine() {
		MonoSingleton<aiBlackboard>.instance.SetPermanentCautionInPlayground(transform.position,1);
	}
	
	/// <summary>
	/// A rear hit needs the bubble down, and either no rear hit yet or the final phase reached.
	/// </summary>
	public override bool CanBeHitRear() {
		return lightBubbleC.disabled && (!hitRear || hitLast);
	}
	
	public override bool CanBeHitAerial() {
		return lightBubbleC.disabled && (!hitAerial || hitLast);
	}

	/// <summary>
	/// index is 1-based: index 1 plays child 0. Values above childCount are ignored.
	/// </summary>
	void NextParticle(int index) { //Called from CinematicCtrl to execute the next particle in the victory scene
		if(index <= ParticlesCine.transform.childCount) {
			ParticlesCine.transform.GetChild(index-1).GetComponent<ParticleLauncher>().NextParticle();
		}
	}

	public void FindPlayerControllers() {

	}

}
