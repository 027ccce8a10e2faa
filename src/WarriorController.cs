/*
 * Runs a sword-wielding enemy on top of EnemyController. At start it finds or checks its sword,
 * sheath, hitbox, light-shield trigger and optional light sphere, then offers combat steps for
 * other code to call. The close slash has two phases. SetCloseSlashPosIfPossible picks a landing
 * point near the player's predicted position and polls an asynchronous reachability request until
 * it resolves; CloseSlashJump then tweens the body to that point with the sword hitbox live. In
 * multiplayer the master forwards attack and sword commands through Photon RPCs, and the RPC
 * handlers repeat the local effect.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using RAIN.Action;
using RAIN.Perception.Sensors;
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Navigation;
using RAIN.Navigation.Graph;
using RAIN.Navigation.Targets;
using RAIN.Navigation.NavMesh;

public class WarriorController: EnemyController
{
	public enum WARRIOR_ATTACKS {
		LIGHT_ATTACK,
		CLOSE_ATTACK,
		AREA_ATTACK,
		COUNT
	};

	/// <summary>
	/// Halves the enum index to get the animator blend value: LIGHT_ATTACK gives 0, CLOSE_ATTACK
	/// 0.5 and AREA_ATTACK 1.
	/// </summary>
	public static float GetAttackFloat(WARRIOR_ATTACKS wa){
		return ((float)wa)/2f;
	}

	public enum EnemyAnimatorLayers{Base = 0,Illuminate = 1,Length}

	#region Inspector
	[Header ("Light Effects ====================")]
	public GameObject NormalSlashPrefab;
	public GameObject LightSlashPrefab;
	public GameObject LightSignalPrefab;
	public GameObject lightShieldTrigger;
	public GameObject areaAttackPrefab;
	/// <summary>
	/// Copied into each AreaLightAttack that AreaAttack spawns.
	/// </summary>
	public float areaAttackRadius;

	[Header ("Light Sphere")]
	public bool hasLightSphere;
	public EnemyLight lightSphere;
	public GameObject lightSpherePrefab;

	[Header ("Sword Data")]
	public GameObject sword;
	public GameObject swordSheath;
	public Light swordLight;
	public GameObject particlesSword;
	public GameObject swordHitBox;
	[Header ("Attack")]
	public float closeSlashDistFront = 1.2f;
	public float closeSlashDistLeft = 0.2f;
	/// <summary>
	/// Set to the perception data once the landing point proves reachable, and cleared on failure;
	/// Update colours closeSlashPos red or grey by it.
	/// </summary>
	public EnemyDataScript.PlayerPerceptionData closeSlashTarget;
	public Vector3 closeSlashPos;
	public bool closeSlashJumped;
	/// <summary>
	/// Cached reachability request, reused while a new landing point stays within 1 unit of its
	/// test point, so polling does not issue a new request every frame.
	/// </summary>
	EnemyDataScript.NavTarget lastCheckedCloseSlashNT;

	#endregion

	#region MonoBehaviour

	public override void AwakeManually(){
		base.AwakeManually ();
	}

	public override void StartManually(){
		base.StartManually ();

		// Missing prefabs are only logged; later spawn calls will still use them.
		if (!NormalSlashPrefab || !LightSlashPrefab || !LightSignalPrefab || !particlesSword) {
			Debug.LogError("Missing prefabs.");
		}
		if (!lightShieldTrigger) {
			// Expects a direct child with this exact name and hands its LightShieldStun the enemy
			// data.
			lightShieldTrigger = transform.FindChild ("LightShieldTrigger").gameObject;
			lightShieldTrigger.GetComponent<LightShieldStun> ().eds = eds;
		}
		if (swordHitBox == null) {
			Transform aux = null;
			// The hitbox is searched for at any depth and starts inactive, so only
			// EnableSwordHitbox turns it on.
			transform.FindChildRecursive("hitbox",ref aux);
			if (!aux) {
				Debug.LogError ("WarriorController::Start() - Warrior has not hitbox on sword!");
			} else {
				swordHitBox = aux.gameObject;
				swordHitBox.SetActive (false);
			}
		} else {
			swordHitBox.SetActive (false);
		}
		if (!swordSheath){
			Debug.LogError ("WarriorController::Start() - swordSheath not assigned!");
		}
		if (!sword){
			Debug.LogError ("WarriorController::Start() - swordHand not assigned!");
		}

		if (hasLightSphere && !lightSphere) {
			// A sphere is spawned only when the flag is set and none was assigned in the
			// inspector.
			lightSphere = CreateNewLight (eds);
		}

		eds.enemyType = Constants.EnemyTypes.Base;
	}

	public override void OnDestroy() {
		base.OnDestroy ();

		if (lightSphere) {
			Destroy (lightSphere.gameObject);
		}

		if (sword) {
			// The effect methods fade this renderer's material through .material, which gives the
			// renderer its own copy; that copy is destroyed here together with the enemy.
			DestroyImmediate (sword.GetComponent<MeshRenderer> ().material);
		}
	}

	public override void Init() {
		base.Init ();

		if (lightSphere != null) {
			lightSphere.Init ();
		}
		DisableLightShieldTrigger ();

		// Within this class the flag is cleared only here, so CloseSlashJump moves the body at
		// most once between Init calls.
		closeSlashJumped = false;
	}

	public override void InitAIVariables() {
		base.InitAIVariables ();

		// Seeds these working-memory keys so AI reads before their first write get defined values.
		eds.AI.WorkingMemory.SetItem<Vector3> ("blindChasePoint", Vector3.zero);
		eds.AI.WorkingMemory.SetItem<bool> ("canIdle2", true);
		eds.AI.WorkingMemory.SetItem<bool> ("hasToAreaAttack", false);
		eds.AI.WorkingMemory.SetItem<bool> ("hasToLightShield", false);
	}

	public override bool UpdateManually(){
		if(!base.UpdateManually ()){
			return false;
		}

		return true;
	}

	void Update(){
		// Debug drawing runs only when global debug mode and this enemy's flag are both on;
		// gameplay goes through UpdateManually.
		if (!GARRINO.IsDebug () || !debugEnabled){
			return;
		}
		if (showLastPosSensed) {
			// Vector3.zero serves as the "no point" value throughout this drawing code.
			if (eds.lastPointSensed != Vector3.zero) {
				GARRINO.DebugPos(eds.lastPointSensed, Color.white);
				GARRINO.DebugPos (eds.AI.WorkingMemory.GetItem<Vector3> ("lastPointSensed")+Vector3.up*0.05f, Color.grey);
				GARRINO.DebugPos (eds.lastPointSensed+Vector3.up*0.25f, Color.white);
				Debug.DrawLine (eds.lastPointSensed + Vector3.up * 0.5f, eds.lastPointSensed + Vector3.up * 0.5f + eds.lastPlayerDir, Color.white);
				Debug.DrawLine (transform.position + Vector3.up * 0.5f, eds.lastPointSensed + Vector3.up * 0.5f, Color.white);
			}
		}

		if(showHeadIKTarget){
			if(eds.enemyHeadController.GetLookTarget() != Vector3.zero) {
				if(eds.enemyHeadController.IsHeadIKActive()){
					GARRINO.DebugPos(eds.enemyHeadController.GetLookTarget(),Color.cyan);
					Debug.DrawLine(boneEyes.position,eds.enemyHeadController.GetLookTarget(),Color.cyan);
				}else{
					Debug.DrawLine(boneEyes.position,boneEyes.position+boneEyes.forward,Color.gray);
				}
			}
		}

		if(showMoveTarget){
			if(eds.lastNavTarget != Vector3.zero) {
				GARRINO.DebugPos(eds.lastNavTarget,Color.green);
				if (eds.AI.WorkingMemory.GetItem<Vector3> ("moveLookTarget") != Vector3.zero) {
					GARRINO.DebugPos (eds.AI.WorkingMemory.GetItem<Vector3> ("moveLookTarget"), Color.blue);
					Debug.DrawLine (eds.AI.WorkingMemory.GetItem<Vector3> ("moveTargetOK") + Vector3.up * 1.7f, eds.AI.WorkingMemory.GetItem<Vector3> ("moveLookTarget"), Color.blue);
				}
				Debug.DrawLine(transform.position+Vector3.up*1.2f,transform.position+Vector3.up*1.2f+eds.Navigator.DirToPartialTargetNorm,Color.white);
				Debug.DrawLine(transform.position+Vector3.up*1.1f,transform.position+Vector3.up*1.1f+eds.Navigator.Velocity,Color.red);
			}
		}

		if(showCheckedNavTargets){
			for(int i=0; i< eds.checkedNavTargets.Count; i++){
				// Reachable points are green. Unreachable points with a look point are cyan,
				// linked to a blue look point at 1.7 height; all other unreachable points are red.
				if(eds.checkedNavTargets[i].isReachable){
					GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint, Color.green);
				}else{
					if (eds.checkedNavTargets[i].lookpointTestTarget != Vector3.zero) {
						GARRINO.DebugPos (eds.checkedNavTargets [i].lookpointTestTarget, Color.blue);
						GARRINO.DebugPos (eds.checkedNavTargets [i].testPoint, Color.cyan);
						Debug.DrawLine (eds.checkedNavTargets [i].lookpointTestTarget + Vector3.up * 1.7f, eds.checkedNavTargets [i].testPoint);
					} else {
						GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint, Color.red);
					}
				}
			}
		}

		if(showCandidateSearchPoints){
			for(int i=0; i < eds.searchPoints.Count; i++ ){
				GARRINO.DebugPos(eds.searchPoints[i]+Vector3.up*2, Color.gray);
			}
		}

		if (closeSlashTarget != null) {
			GARRINO.DebugPos (closeSlashPos, Color.red);
		} else {
			GARRINO.DebugPos (closeSlashPos, Color.grey);
		}
	}

	#endregion

	#region Light Sphere

	/// <summary>
	/// Spawns the sphere one unit up and one unit ahead. Returns null without a prefab, which is
	/// why the light methods check lightSphere first.
	/// </summary>
	protected EnemyLight CreateNewLight(EnemyDataScript enemyDataScript)
	{
		if (lightSpherePrefab == null)
		{
			Debug.LogError ("Enemy doesn't have lightSphere prefab assigned!");
			return null;
		}
		GameObject newL = Instantiate(lightSpherePrefab, transform.position + Vector3.up + transform.forward, Quaternion.identity) as GameObject;
		EnemyLight eL = newL.GetComponent<EnemyLight>();
		eL.SetSummoner (eds);

		return eL;
	}
		
	#endregion

	#region Combat

	/// <summary>
	/// Polls the check once per frame in a coroutine until it stops returning RUNNING.
	/// </summary>
	public void SetCloseSlashPos(EnemyDataScript.PlayerPerceptionData ppd) {
		StartCoroutine (SetCloseSlashPosCoroutine (ppd));
	}

	IEnumerator SetCloseSlashPosCoroutine(EnemyDataScript.PlayerPerceptionData ppd){
		while(SetCloseSlashPosIfPossible(ppd) == RAINAction.ActionResult.RUNNING){
			yield return null;
		}
	}

	/// <summary>
	/// Example: player at (0,0,0) moving at (4,0,0) predicts (1,0,0), a quarter second ahead. With
	/// the warrior at (1,0,5), front is (0,0,1) and the default 1.2 gives a landing point of
	/// (1,0,1.2). It returns RUNNING while reachability is pending, SUCCESS with closeSlashPos set,
	/// or FAILURE.
	/// </summary>
	public RAINAction.ActionResult SetCloseSlashPosIfPossible(EnemyDataScript.PlayerPerceptionData ppd){
		if (ppd == null)
			return RAINAction.ActionResult.FAILURE;

		Vector3 targetPos = ppd.Position + ppd.playerSpeedV * 0.25f;

		Vector3 front = (transform.position - targetPos).normalized;
		targetPos += front*closeSlashDistFront;

		// A cached request covers any landing point within 1 unit of the point it tested.
		if (lastCheckedCloseSlashNT != null && GARRINO.CloserThanDistance (targetPos, lastCheckedCloseSlashNT.testPoint, 1f)) {
			if (lastCheckedCloseSlashNT.isReady) {
				if (lastCheckedCloseSlashNT.isReachable) {
					closeSlashTarget = ppd;
					// A 0.25-radius sphere cast runs from just ahead of the chest to 1.2 units
					// above the landing point, against navigation layers; any hit blocks the
					// slash.
					if (!GARRINO.SphereCastBetweenPoints (eds.enemyController.boneChest.position + front * 0.1f, targetPos + Vector3.up * 1.2f, 0.25f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
						closeSlashPos = targetPos;
						return RAINAction.ActionResult.SUCCESS;
					}
				}
				closeSlashTarget = null;
				return RAINAction.ActionResult.FAILURE;
			} else {
				// The request has not resolved yet, so the caller polls again.
				return RAINAction.ActionResult.RUNNING;
			}
		} else {
			// A new request starts only in close range, with the closest living player under 1.5
			// units of height difference and a clear sphere cast. It returns RUNNING so the next
			// poll takes the cached branch.
			if (ppd.distanceToPlayer < eds.w_closeRangeDist) {
				if (Mathf.Abs (eds.closestPlayerAlive.Position.y - eds.transform.position.y) < 1.5f) {
					if (!GARRINO.SphereCastBetweenPoints (eds.enemyController.boneChest.position + front * 0.1f, targetPos + Vector3.up * 1.2f, 0.25f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION))) {
						lastCheckedCloseSlashNT = eds.IsReachableRequest (targetPos, false, 0f, false);
						return RAINAction.ActionResult.RUNNING;
					}
				}
			}
		}
		return RAINAction.ActionResult.FAILURE;
	}

	//Animation
	[PunRPC]
	public void CloseSlashStart(){
		// Only the master re-broadcasts; the same method runs on the receivers for the animation
		// and sound.
		if (gm.MultiAndMaster()) {
			pView.RPC ("CloseSlashStart", PhotonTargets.Others);
		}
		eds.animator.SetFloat ("AttackType", GetAttackFloat (WARRIOR_ATTACKS.CLOSE_ATTACK));
		eds.animator.SetTrigger ("Attack");
		MonoSingleton<AudioManager>.instance.PostEvent ("Enemies/Warrior/Attacks/CloseAttack/Attack", gameObject);
	}

	/// <summary>
	/// The flag stops repeated calls from restarting the tween. The hitbox switches itself off
	/// after one second, and the body eases to the last closeSlashPos over the given duration.
	/// </summary>
	public void CloseSlashJump(float duration){
		if (closeSlashJumped) {
			return;
		}
		EnableSwordHitbox ();
		transform.DOMove (closeSlashPos, duration).SetEase (Ease.InOutCubic);
		closeSlashJumped = true;
	}

	[PunRPC]
	public void LightSlash()
	{
		if (gm.MultiAndMaster()) {
			pView.RPC ("LightSlash", PhotonTargets.Others);
		}

		eds.animator.SetFloat ("AttackType", GetAttackFloat (WARRIOR_ATTACKS.LIGHT_ATTACK));
		eds.animator.SetTrigger ("Attack");
	}

	public void LightSlashShoot(){
		if (eds.isDead) {
			return;
		}
		// Aims at the stored target position, or straight ahead when it is the zero vector.
		if (eds.AI.WorkingMemory.GetItem<Vector3> ("targetPos") != Vector3.zero) {
			attackPivot.LookAt (eds.AI.WorkingMemory.GetItem<Vector3> ("targetPos"));
		} else {
			attackPivot.LookAt (attackPivot.position+eds.transform.forward);
		}
	
		ThrowLightSlashShoot ();
	}

	/// <summary>
	/// Spawns two effects under the shared effects parent. The light slash is aimed by the pivot;
	/// the normal slash uses the body's rotation. Each keeps its prefab's z roll through Rotate,
	/// and w_lightSlashEnergy is deducted once per call.
	/// </summary>
	public void ThrowLightSlashShoot(){
		float rotation = LightSlashPrefab.transform.rotation.eulerAngles.z;
		GameObject newLS = Instantiate (LightSlashPrefab, attackPivot.position + attackPivot.forward, attackPivot.rotation) as GameObject;
		newLS.transform.parent = MonoSingleton<aiBlackboard>.instance.GetEnemyEffects ().transform;
		newLS.transform.Rotate (Vector3.forward, rotation);

		eds.lightEnergy -= eds.w_lightSlashEnergy;

		newLS.GetComponent<NewLightSlashController>().SetSummoner(transform.gameObject);

		// Re-aims the pivot forward so the second effect spawns straight ahead of the body.
		attackPivot.LookAt (attackPivot.position + transform.forward);

		rotation = NormalSlashPrefab.transform.rotation.eulerAngles.z;

		newLS = Instantiate (NormalSlashPrefab, attackPivot.position + attackPivot.forward, transform.rotation) as GameObject;
		newLS.transform.parent = MonoSingleton<aiBlackboard>.instance.GetEnemyEffects ().transform;
		newLS.transform.Rotate (Vector3.forward, rotation);
		// Set the summoner -> It should be ourself.
		newLS.GetComponent<NormalAttackController>().SetSummoner(transform.gameObject);
	}

	public void AreaAttack(){
		// Spawned at the weapon bone with no rotation and given this controller's radius.
		GameObject newLS = Instantiate (areaAttackPrefab, boneWeapon.position, Quaternion.identity) as GameObject;
		newLS.transform.parent = MonoSingleton<aiBlackboard>.instance.GetEnemyEffects ().transform;
		newLS.GetComponent<AreaLightAttack> ().radius = areaAttackRadius;
	}

	public void EnableLightShieldTrigger(){
		// Skipped while the character controller is off. Otherwise the trigger turns itself off
		// after one second; each call queues another Invoke.
		if (!eds.characterController.enabled) {
			return;
		}
		lightShieldTrigger.SetActive (true);
		lightShieldTrigger.GetComponent<Collider> ().enabled = true;
		Invoke ("DisableLightShieldTrigger", 1f);
	}
	public void DisableLightShieldTrigger(){
		lightShieldTrigger.SetActive (false);
	}

	#endregion

	#region RangeWeapons

	public override void InitWeapon(){
		base.InitWeapon ();

		// Reattaches the sword, then sheathes it, so every init ends with the sword hidden and
		// w_unsheathed false.
		ResetSword ();
		SwitchSwordToSheath ();
	}

	void ResetSword(){
		DisableWeaponEffects ();
		DisableSwordHitbox ();

		// Undoes DropWeapon: parents the sword to the weapon bone at local z 0.76, makes it
		// kinematic and turns its collider off.
		sword.SetActive(true);
		sword.transform.parent = boneWeapon;
		sword.GetComponent<Rigidbody>().isKinematic = true;
		sword.GetComponent<BoxCollider> ().enabled = false;
		sword.transform.localScale = Vector3.one;
		sword.transform.localRotation = Quaternion.identity;
		sword.transform.localPosition = new Vector3(0,0,0.76f);

		eds.w_unsheathed = true;
		swordSheath.SetActive(false);
	}

	public override void DropWeapon(){
		base.DropWeapon ();
		DisableSwordHitbox ();

		// Detaches the sword and turns its physics on so it falls freely.
		sword.transform.parent = null;
		sword.GetComponent<BoxCollider>().enabled = true;
		sword.GetComponent<Rigidbody>().isKinematic = false;
	}

	public void SwitchSwordToSheath(){
		swordSheath.SetActive(true);
		sword.SetActive(false);
		eds.w_unsheathed = false;
		// Receivers run SwordToSteathRemote, which repeats the local change without re-sending.
		if(MonoSingleton<GameManager>.instance.MultiAndMaster()){
			eds.pView.RPC ("SwordToSteathRemote", PhotonTargets.Others);
		}
	}

	[PunRPC] public void SwordToSteathRemote(){
		swordSheath.SetActive(true);
		sword.SetActive(false);
		eds.w_unsheathed = false;
	}

	public void SwitchSwordToHand(){
		// Non-master clients ignore this and wait for SwordToHandRemote instead.
		if (gm.MultiAndNonMaster ()) {
			return;
		}
		ResetSword ();

		if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer ()) {
			// Effects light after 1 s under caution or permanent caution and after 0.25 s under
			// alert. At any other attention degree the sword is drawn unlit, and in multiplayer no
			// RPC is sent.
			if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION || eds.permanentCaution) {
				Invoke ("EnableWeaponEffects", 1.0f);
			} else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT) {
				Invoke ("EnableWeaponEffects", 0.25f);
			}
		} else {
			if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION || eds.permanentCaution) {
				Invoke ("EnableWeaponEffects", 1.0f);
				eds.pView.RPC ("SwordToHandRemote", PhotonTargets.Others, 1.0f);
			} else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT) {
				Invoke ("EnableWeaponEffects", 0.25f);
				eds.pView.RPC ("SwordToHandRemote", PhotonTargets.Others, 0.25f);
			}
		}


	}

	[PunRPC] public void SwordToHandRemote(float t){
		SwitchSwordToHandClient(t);
	}

	public void SwitchSwordToHandClient(float t){
		ResetSword ();
		Invoke ("EnableWeaponEffects", t);
	}

	#region Effects

	/// <summary>
	/// Tweens the light to intensity 6 and the emissive fade to 1 over one second. Tweens are
	/// tagged with the enemy's name, so the Kill calls stop any opposite fade still running;
	/// nothing is tweened if the intensity is already 6.
	/// </summary>
	public override void EnableWeaponEffects(){
		base.EnableWeaponEffects ();

		particlesSword.GetComponent<LightAuraController> ().LightSword ();
		if (swordLight.intensity != 6f) {
			DOTween.Kill ("SwordLight_"+transform.name,false);
			swordLight.DOIntensity (6f, 1f).SetId("SwordLight_"+transform.name);
			DOTween.Kill ("SwordFade_"+transform.name,false);
			sword.GetComponent<MeshRenderer>().material.DOFade (1.0f, "_EmissiveColor",1.0f).SetEase(Ease.OutQuad).SetId("SwordFade_"+transform.name);
		}
	}

	public override void DisableWeaponEffectsClient(){
		base.DisableWeaponEffectsClient ();

		particlesSword.GetComponent<LightAuraController> ().UnLightSword ();

		if (swordLight.intensity != 0f) {
			DOTween.Kill ("SwordLight_"+transform.name,false);
			swordLight.DOIntensity (0f, 1f).SetId("SwordLight_"+transform.name);
			DOTween.Kill ("SwordFade_"+transform.name,false);
			sword.GetComponent<MeshRenderer>().material.DOFade (0.0f, "_EmissiveColor",1.0f).SetEase(Ease.OutQuad).SetId("SwordFade_"+transform.name);
		}
	}

	/// <summary>
	/// The hitbox stays active for one second, then switches off through Invoke.
	/// </summary>
	public void EnableSwordHitbox(){
		swordHitBox.SetActive (true);
		Invoke ("DisableSwordHitbox", 1f);
	}

	void DisableSwordHitbox(){
		swordHitBox.SetActive (false);
	}

	#endregion

	#endregion

	#region Multiplayer

	[PunRPC]
	public void SetLightSphereTargetPos(Vector3 targetP) {
		if (!lightSphere) {
			return;
		}
		// Puts the sphere in its chase state toward the received position.
		lightSphere.SetTargetPos (targetP, EnemyLight.ENEMY_LIGHT_STATE.CHASE);
	}

	[PunRPC]
	public void TurnOnEnemyLightRemote(){
		if (lightSphere) {
			lightSphere.TurnOn (1.0f);
		} else {
			Debug.LogWarning ("Receiving commands for a non existing lightSphere");
		}
	}

	[PunRPC]
	public void TurnOffEnemyLightRemote(){
		if (!lightSphere) {
			return;
		}
		lightSphere.TurnOff (1.0f);
	}

	[PunRPC]
	public void ResetEnemyLightPos(){
		if (!lightSphere) {
			return;
		}
		// Places the sphere half a unit up and 1.5 units in front of the warrior.
		lightSphere.transform.position = transform.position + Vector3.up * 0.5f + transform.forward * 1.5f;
	}

	#endregion
}
