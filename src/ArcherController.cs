/*
 * Drives an archer enemy's bow. At start it finds the bow's aim transform and its pivots. Each
 * frame AimPointUpdate_3 turns the body toward a target and reports READY, AIMING or OUT_OF_SCOPE,
 * and further methods spawn, shoot, fade or destroy the light arrow and fire the sniper laser.
 * UpdateManually feeds pitchYaw.x and aimMovementRootSpeed to the animator and the aiming flag to
 * AI working memory. LateUpdateManually then pins the body rotation to eulerCheto and lerps aimT
 * toward attackPivot or back to its parent. In multiplayer the master forwards each bow action by
 * RPC to a method that repeats it on the other clients.
 */
using System.Collections;
using UnityEngine;

public class ArcherController : EnemyController
{
	[Header("Light Effects ====================")]
	public GameObject LightSignalPrefab;

	public GameObject LightArrowPrefab;

	/// <summary>
	/// Arrow currently held on the bow; set to null once it is shot, faded or destroyed, so
	/// CreateLightArrow can make a new one.
	/// </summary>
	public LightArrowController currentLightArrow;

	public SniperLaser_Mesh sniperLaser_Mesh;

	public GameObject sniperLaser_Mesh_Shoot;

	[Header("Bow Data")]
	public GameObject bow;

	public Transform aimT;

	public Vector3 TP_initRot;

	public Animator bowAnimator;

	public Transform targetPointerRoot;

	[Header("Aim")]
	public bool isAiming;

	/// <summary>
	/// Result of the last AimPointUpdate_3 call; set to AIMING at the start of each call and raised
	/// to READY only after the in-scope checks pass.
	/// </summary>
	public AIM_STATUS aimStatus;

	/// <summary>
	/// While aiming, true makes LateUpdateManually turn aimT toward attackPivot instead of easing
	/// it back to its parent's rotation.
	/// </summary>
	public bool doAimTLookAt;

	public float sniperLaserLerpSpeed = 4f;

	/// <summary>
	/// Signed yaw in degrees from body forward to the flattened target direction; positive when the
	/// target is to the right, matching Rotate about Vector3.up.
	/// </summary>
	public float currentAngleY;

	/// <summary>
	/// Seconds the aim must stay within tolerance before READY; reset to 0.5 on a miss or a shot.
	/// </summary>
	public float inScopeTimer;

	public float currentAimRotationSpeed;

	public float currentAnimatorPitch;

	public Vector3 currentTarget = Vector3.zero;

	/// <summary>
	/// attackPivot Euler angles wrapped to -180..180 and divided by 90, so 1 means 90 degrees; x is
	/// the negated pitch.
	/// </summary>
	public Vector2 pitchYaw = Vector2.zero;

	/// <summary>
	/// Kept in 0..1; rises 4 per second while the target changes and decays as the body lines up.
	/// </summary>
	public float aimMovementRootSpeed = 0.05f;

	[Header("Debug")]
	public bool printAimingMessages;

	/// <summary>
	/// Body Euler angles that LateUpdateManually reapplies while aiming.
	/// </summary>
	public Vector3 eulerCheto;

	[Header("Attack")]
	public float maxAttackDist = 25f;

	public enum AIM_STATUS
	{
		READY = 0,
		AIMING = 1,
		OUT_OF_SCOPE = 2
	}

	public override void AwakeManually()
	{
		base.AwakeManually();
	}

	/// <summary>
	/// Fills unassigned references by searching children by name and logs an error for each one
	/// still missing. bow must be assigned, since bowAnimator is read from it without a check.
	/// </summary>
	public override void StartManually()
	{
		base.StartManually();
		if (!bow)
		{
			Debug.LogError("ArcherController::Awake() - Gameobject bow is not assigned");
		}
		else if (aimT == null)
		{
			// AimT is searched only under the bow, while the other two are searched under the
			// archer itself.
			GARRINOGameObjectExtensions.FindChildRecursive(bow.transform, "AimT", ref aimT);
			if (aimT == null)
			{
				Debug.LogError("ArcherController::Awake() - Couldn't get AimT");
			}
		}
		if (!attackPivot)
		{
			GARRINOGameObjectExtensions.FindChildRecursive(base.transform, "AttackPivot", ref attackPivot);
			if (attackPivot == null)
			{
				Debug.LogError("ArcherController::Awake() - Couldn't get attackPivot");
			}
		}
		if (!targetPointerRoot)
		{
			GARRINOGameObjectExtensions.FindChildRecursive(base.transform, "targetPointerRoot", ref targetPointerRoot);
			if (targetPointerRoot == null)
			{
				Debug.LogError("ArcherController::Awake() - Couldn't get targetPointerRoot");
			}
		}
		bowAnimator = bow.GetComponent<Animator>();
		// Bosses may omit LightSignalPrefab without an error.
		if (!LightSignalPrefab && !eds.IsBoss())
		{
			Debug.LogError("ArcherController::Start() - LightSignalPrefab not assigned!");
		}
		if (!LightArrowPrefab)
		{
			Debug.LogError("ArcherController::Start() - LightArrowPrefab not assigned!");
		}
		if (boneHead == null && eds.enemyController.boneHead != null)
		{
			boneHead = eds.enemyController.boneHead.transform;
		}
		eds.enemyType = Constants.EnemyTypes.Base;
	}

	public override void Init()
	{
		base.Init();
		// Seeds eulerCheto with the current facing so the first aiming frame holds this rotation.
		eulerCheto = base.transform.eulerAngles;
	}

	public override void InitWeapon()
	{
		base.InitWeapon();
		isAiming = false;
		// Fetched before ResetBow, which writes to bowAnimator.
		bowAnimator = bow.GetComponent<Animator>();
		ResetBow();
		sniperLaser_Mesh.Init(base.gameObject);
		DestroyLightArrow();
	}

	public override void InitAIVariables()
	{
		base.InitAIVariables();
		// Keys the AI reads; UpdateManually refreshes "aiming" every frame.
		eds.AI.WorkingMemory.SetItem("aiming", false);
		eds.AI.WorkingMemory.SetItem("archerAttack", 0);
		eds.AI.WorkingMemory.SetItem("ArcherTarget", Vector3.zero);
	}

	/// <summary>
	/// Reattaches the bow to boneWeapon as a kinematic body with its collider off, undoing
	/// DropWeapon or DropBow. Animator parameters are reset only when eds.slept is set.
	/// </summary>
	public void ResetBow()
	{
		isAiming = false;
		if (eds.slept)
		{
			bowAnimator.SetTrigger("Reset");
			bowAnimator.SetInteger("Aim", 0);
			bowAnimator.SetInteger("UnsheatheAttack", 0);
			bowAnimator.SetFloat("AimYaw", 0f);
			bowAnimator.SetFloat("AimPitch", 0f);
			bowAnimator.ResetTrigger("Shoot");
		}
		bow.SetActive(true);
		bow.transform.parent = boneWeapon;
		bow.GetComponent<Rigidbody>().isKinematic = true;
		bow.GetComponent<BoxCollider>().enabled = false;
		bow.transform.localScale = Vector3.one;
		bow.transform.localRotation = Quaternion.identity;
		bow.transform.localPosition = new Vector3(-0.0155f, 0f, 0f);
	}

	public override void DropWeapon()
	{
		base.DropWeapon();
		bow.transform.parent = null;
		bow.GetComponent<BoxCollider>().enabled = true;
		bow.GetComponent<Rigidbody>().isKinematic = false;
		if ((bool)currentLightArrow)
		{
			Object.Destroy(currentLightArrow.gameObject);
		}
	}

	public override bool UpdateManually()
	{
		if (!base.UpdateManually())
		{
			return false;
		}
		if (gm.MultiAndNonMaster())
		{
			return false;
		}
		// Damped over 0.05 s, so the animator's AimPitch eases toward pitchYaw.x. AimPointUpdate_3
		// compares the two values to judge whether the pitch has settled.
		eds.animator.SetFloat("AimPitch", pitchYaw.x, 0.05f, Time.deltaTime);
		eds.animator.SetFloat("AimRootSpeed", aimMovementRootSpeed);
		eds.AI.WorkingMemory.SetItem("aiming", isAiming);
		return true;
	}

	/// <summary>
	/// Runs after the frame's animation and movement, so its rotations override them.
	/// </summary>
	public override void LateUpdateManually()
	{
		base.LateUpdateManually();
		if (!MonoSingleton<GameManager>.instance.gameCinematic && isAiming)
		{
			// Outside cinematics, forces the body back to the facing stored in eulerCheto while
			// aiming.
			base.transform.eulerAngles = eulerCheto;
		}
		if ((isAiming && doAimTLookAt) || sniperLaser_Mesh.shooting)
		{
			// Lerp factor is deltaTime * sniperLaserLerpSpeed, about 0.067 per frame at 60 fps
			// with the default 4.
			aimT.rotation = Quaternion.Lerp(aimT.rotation, attackPivot.rotation, Time.deltaTime * sniperLaserLerpSpeed);
		}
		else
		{
			aimT.rotation = Quaternion.Lerp(aimT.rotation, aimT.parent.rotation, Time.deltaTime * sniperLaserLerpSpeed);
		}
		// The laser is shown only while aiming, but its geometry follows aimT every frame.
		sniperLaser_Mesh.SetEnabled(isAiming);
		sniperLaser_Mesh.UpdateLaser(aimT);
	}

	/// <summary>
	/// Editor-style debug drawing only; returns at once unless debug mode and debugEnabled are both
	/// on.
	/// </summary>
	private void Update()
	{
		if (!GARRINO.IsDebug() || !debugEnabled)
		{
			return;
		}
		if (showLastPosSensed && eds.lastPointSensed != Vector3.zero)
		{
			GARRINO.DebugPos(eds.lastPointSensed, Color.white);
			GARRINO.DebugPos(eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed") + Vector3.up * 0.05f, Color.grey);
			GARRINO.DebugPos(eds.lastPointSensed + Vector3.up * 0.25f, Color.white);
			Debug.DrawLine(eds.lastPointSensed + Vector3.up * 0.5f, eds.lastPointSensed + Vector3.up * 0.5f + eds.lastPlayerDir, Color.white);
			Debug.DrawLine(base.transform.position + Vector3.up * 0.5f, eds.lastPointSensed + Vector3.up * 0.5f, Color.white);
		}
		if (showHeadIKTarget && eds.enemyHeadController.GetLookTarget() != Vector3.zero)
		{
			if (eds.enemyHeadController.IsHeadIKActive())
			{
				GARRINO.DebugPos(eds.enemyHeadController.GetLookTarget(), Color.cyan);
				Debug.DrawLine(boneEyes.position, eds.enemyHeadController.GetLookTarget(), Color.cyan);
			}
			else
			{
				Debug.DrawLine(boneEyes.position, boneEyes.position + boneEyes.forward, Color.gray);
			}
		}
		if (showMoveTarget && eds.AI.WorkingMemory.GetItem<Vector3>("moveTargetOK") != Vector3.zero)
		{
			GARRINO.DebugPos(eds.AI.WorkingMemory.GetItem<Vector3>("moveTargetOK"), Color.green);
			if (eds.AI.WorkingMemory.GetItem<Vector3>("moveLookTarget") != Vector3.zero)
			{
				GARRINO.DebugPos(eds.AI.WorkingMemory.GetItem<Vector3>("moveLookTarget"), Color.blue);
				Debug.DrawLine(eds.AI.WorkingMemory.GetItem<Vector3>("moveTargetOK") + Vector3.up * 1.7f, eds.AI.WorkingMemory.GetItem<Vector3>("moveLookTarget"), Color.blue);
			}
		}
		if (showCheckedNavTargets)
		{
			// Green marks reachable points, blue/cyan a point with a look target, red the rest.
			for (int i = 0; i < eds.checkedNavTargets.Count; i++)
			{
				if (eds.checkedNavTargets[i].isReachable)
				{
					GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint, Color.green);
				}
				else if (eds.checkedNavTargets[i].lookpointTestTarget != Vector3.zero)
				{
					GARRINO.DebugPos(eds.checkedNavTargets[i].lookpointTestTarget, Color.blue);
					GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint, Color.cyan);
					Debug.DrawLine(eds.checkedNavTargets[i].lookpointTestTarget + Vector3.up * 1.7f, eds.checkedNavTargets[i].testPoint);
				}
				else
				{
					GARRINO.DebugPos(eds.checkedNavTargets[i].testPoint, Color.red);
				}
			}
		}
		if (GARRINO.IsDebug() && gm.data.global.AI_DEBUG.DRAW_ARCHER_LINES && gm.MultiAndNonMaster())
		{
			Vector3 targetDir = currentTarget - eds.transform.position;
			targetDir.y = 0f;
			targetDir.Normalize();
			Vector3 forward = eds.transform.forward;
			Debug.DrawRay(aimT.position, aimT.forward * 30f, Color.red);
			Debug.DrawRay(attackPivot.transform.position, attackPivot.transform.forward * 30f, Color.black);
			Debug.DrawRay(eds.transform.position, forward * 30f, Color.blue);
			Debug.DrawRay(eds.transform.position, targetDir * 30f, Color.cyan);
		}
	}

	public override void OnDie()
	{
		base.OnDie();
		// Clears aiming state and fades any held arrow on death.
		StopDrawing();
	}

	public EnemyDataScript.PosInCone CheckPosInSniperSight(Vector3 target, float distFactor = 1f)
	{
		// Always NONE unless aiming.
		return isAiming ? sniperLaser_Mesh.CheckPosInSniperSight(target, distFactor) : EnemyDataScript.PosInCone.NONE;
	}

	public void StartDrawing()
	{
		if (gm.MultiAndMaster())
		{
			eds.pView.RPC("StartDrawingRemote", PhotonTargets.Others);
		}
		// Aim is set to 1 only from 0, so repeated calls don't zero AimPitch mid-draw.
		if (eds.animator.GetInteger("Aim") == 0)
		{
			eds.animator.SetFloat("AimPitch", 0f);
			eds.animator.SetInteger("Aim", 1);
		}
		doAimTLookAt = false;
		// Captures the current facing so LateUpdateManually holds it while drawing.
		eulerCheto = base.transform.rotation.eulerAngles;
	}

	[PunRPC]
	public void StartDrawingRemote()
	{
		StartDrawing();
	}

	public void StopDrawing()
	{
		if (gm.MultiAndMaster())
		{
			eds.pView.RPC("StopDrawingRemote", PhotonTargets.Others);
		}
		isAiming = false;
		doAimTLookAt = false;
		eds.animator.SetInteger("Aim", 0);
		if (bowAnimator != null)
		{
			bowAnimator.SetInteger("Aim", 0);
		}
		// The held arrow fades rather than being destroyed.
		FadeLightArrow();
	}

	[PunRPC]
	public void StopDrawingRemote()
	{
		StopDrawing();
	}

	/// <summary>
	/// Called each frame while aiming. Returns OUT_OF_SCOPE when the pitch reaches 90 degrees,
	/// otherwise AIMING until the aim has stayed in tolerance long enough to report READY.
	/// </summary>
	public AIM_STATUS AimPointUpdate_3(Vector3 target)
	{
		aimStatus = AIM_STATUS.AIMING;
		doAimTLookAt = false;
		attackPivot.LookAt(target);
		// Pitch/yaw are recomputed only when the target moved or yaw is still exactly zero.
		if (target != currentTarget || pitchYaw.y == 0f)
		{
			Vector3 eulerAngles = attackPivot.eulerAngles;
			Vector3 aimAngles = eulerAngles;
			aimMovementRootSpeed += 4f * Time.deltaTime;
			if (aimMovementRootSpeed > 1f)
			{
				aimMovementRootSpeed = 1f;
			}
			// Wraps angles. For example, eulerAngles.x = 350 becomes -10, then -0.111 after
			// dividing by 90, so pitchYaw.x = 0.111.
			if (aimAngles.x > 180f)
			{
				aimAngles.x -= 360f;
			}
			if (aimAngles.y > 180f)
			{
				aimAngles.y -= 360f;
			}
			aimAngles /= 90f;
			pitchYaw.x = 0f - aimAngles.x;
			pitchYaw.y = aimAngles.y;
			currentTarget = target;
			// A pitch of 90 degrees or more returns early without turning the body.
			if (Mathf.Abs(pitchYaw.x) >= 1f)
			{
				return AIM_STATUS.OUT_OF_SCOPE;
			}
		}
		Vector3 forward = eds.transform.forward;
		Vector3 targetDir = currentTarget - eds.transform.position;
		float targetDistance = targetDir.magnitude;
		targetDir.y = 0f;
		targetDir.Normalize();
		currentAngleY = Vector3.Angle(forward, targetDir);
		currentAngleY *= Mathf.Sign(Vector3.Cross(forward, targetDir).y);
		// Turn speed: a target at 12.5 of 25 gives (1 - 0.5)^2 + 0.25 = 0.5, times 75 = 37.5
		// degrees/s. ALERT makes that 56.25. A 20 degree error adds 10, and at 60 fps the step is
		// about 1.1 degrees.
		currentAimRotationSpeed = 1f - Mathf.Clamp(targetDistance / maxAttackDist, 0f, 1f);
		currentAimRotationSpeed *= currentAimRotationSpeed;
		currentAimRotationSpeed += 0.25f;
		currentAimRotationSpeed *= 75f;
		if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
		{
			currentAimRotationSpeed *= 1.5f;
			if (targetDistance < 2f)
			{
				currentAimRotationSpeed *= 10f;
			}
		}
		currentAimRotationSpeed += Mathf.Abs(currentAngleY) * 0.5f;
		currentAimRotationSpeed *= Time.deltaTime;
		// If the step would overshoot, it snaps to the exact remaining angle; past 5 m, aimT then
		// starts tracking attackPivot.
		if (currentAimRotationSpeed >= Mathf.Abs(currentAngleY))
		{
			currentAimRotationSpeed = currentAngleY;
			if (targetDistance > 5f)
			{
				doAimTLookAt = true;
			}
		}
		else
		{
			currentAimRotationSpeed *= Mathf.Sign(currentAngleY);
		}
		if (Mathf.Abs(currentAimRotationSpeed) > 0.01f)
		{
			eds.transform.Rotate(Vector3.up, currentAimRotationSpeed);
		}
		// Stored so LateUpdateManually keeps the rotation just applied.
		eulerCheto = eds.transform.eulerAngles;
		float absAngleY = Mathf.Abs(currentAngleY);
		// Root speed decays as the yaw error shrinks: zeroed under 0.1 degrees, minus 4/s under 1,
		// minus 2/s under 2, never below 0.
		if (absAngleY < 0.1f)
		{
			aimMovementRootSpeed = 0f;
		}
		else if (absAngleY < 1f)
		{
			aimMovementRootSpeed -= 4f * Time.deltaTime;
		}
		else if (absAngleY < 2f)
		{
			aimMovementRootSpeed -= 2f * Time.deltaTime;
		}
		if (aimMovementRootSpeed < 0f)
		{
			aimMovementRootSpeed = 0f;
		}
		if (GARRINO.IsDebug() && gm.data.global.AI_DEBUG.DRAW_ARCHER_LINES)
		{
			Debug.DrawRay(aimT.position, aimT.forward * 30f, Color.red);
			Debug.DrawRay(attackPivot.transform.position, attackPivot.transform.forward * 30f, Color.black);
			Debug.DrawRay(eds.transform.position, forward * 30f, Color.blue);
			Debug.DrawRay(eds.transform.position, targetDir * 30f, Color.white);
		}
		// Until isAiming is true, the status stays AIMING.
		if (!isAiming)
		{
			return aimStatus;
		}
		currentAnimatorPitch = animator.GetFloat("AimPitch");
		// Default tolerance is 0.1 pitch units (9 degrees) and 2 degrees of yaw, loosened to 0.25
		// and 10 degrees within 1.5 m.
		float pitchTolerance = 0.1f;
		float yawTolerance = 2f;
		if (GARRINO.CloserThanDistance(eds.transform.position, target, 1.5f))
		{
			pitchTolerance = 0.25f;
			yawTolerance = 10f;
		}
		if (Mathf.Abs(currentAnimatorPitch - pitchYaw.x) < pitchTolerance && absAngleY < yawTolerance)
		{
			// pitchTolerance doubles as the flag for the near-target case.
			if (pitchTolerance == 0.25f)
			{
				// Near targets become READY in this same frame; otherwise the timer must count
				// down from 0.5 with every frame in tolerance.
				inScopeTimer = -1f;
			}
			else
			{
				inScopeTimer -= Time.deltaTime;
			}
			if (inScopeTimer < 0f)
			{
				inScopeTimer = 0f;
				aimStatus = AIM_STATUS.READY;
			}
		}
		else
		{
			// Any frame out of tolerance restarts the half-second wait.
			inScopeTimer = 0.5f;
		}
		return aimStatus;
	}

	public Vector3 GetAimPoint()
	{
		return sniperLaser_Mesh.laserEndPos;
	}

	public void CreateLightArrow()
	{
		if (eds == null)
		{
			return;
		}
		// Sora makes no arrow during cinematics.
		if (eds != null && eds.enemyController is SoraController && MonoSingleton<GameManager>.instance.gameCinematic)
		{
			return;
		}
		if (MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			GetComponent<PhotonView>().RPC("CreateLightArrowRPC", PhotonTargets.Others);
		}
		// At most one arrow exists. It is parented to aimT's parent and told its summoner, which
		// HurtPlayerLightArrow uses to ignore the shooter.
		if (!currentLightArrow)
		{
			currentLightArrow = (Object.Instantiate(LightArrowPrefab, aimT.parent.position, aimT.parent.rotation) as GameObject).GetComponent<LightArrowController>();
			currentLightArrow.transform.parent = aimT.parent;
			currentLightArrow.SetSummoner(eds);
		}
	}

	[PunRPC]
	public void CreateLightArrowRPC()
	{
		CreateLightArrow();
	}

	public void FadeLightArrow()
	{
		// Hands the arrow off to fade on its own and forgets it.
		if ((bool)currentLightArrow)
		{
			currentLightArrow.FadeArrow();
			currentLightArrow = null;
		}
	}

	[PunRPC]
	public void DestroyLightArrow()
	{
		// Receiving clients are not master, so this RPC is not echoed back.
		if (MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			eds.pView.RPC("DestroyLightArrow", PhotonTargets.Others);
		}
		if ((bool)currentLightArrow)
		{
			Object.Destroy(currentLightArrow.gameObject);
			currentLightArrow = null;
		}
	}

	public void ShootLightArrow()
	{
		if (MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			eds.pView.RPC("ShootLightArrowRPC", PhotonTargets.Others);
		}
		eds.animator.SetTrigger("Shoot");
		bowAnimator.SetTrigger("Shoot");
		// Requires a fresh half-second hold before the next READY.
		inScopeTimer = 0.5f;
		if ((bool)currentLightArrow)
		{
			currentLightArrow.Shoot();
			currentLightArrow = null;
			// The attack sound plays only when an arrow was actually released.
			MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/NormalArrow/Attack", base.gameObject);
		}
		else if (MonoSingleton<GameData>.instance.global.AI_DEBUG.DRAW_ARCHER_LINES)
		{
			Debug.LogError("ArcherController - Trying to shoot without arrow!");
		}
	}

	[PunRPC]
	public void ShootLightArrowRPC()
	{
		ShootLightArrow();
	}

	public void ShootSniperArrow()
	{
		if (MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			eds.pView.RPC("ShootSniperArrowRPC", PhotonTargets.Others);
		}
		eds.animator.SetTrigger("Shoot");
		bowAnimator.SetTrigger("Shoot");
		FadeLightArrow();
		// The laser performs the shot; any held arrow is just faded.
		sniperLaser_Mesh.SniperShot();
	}

	[PunRPC]
	public void ShootSniperArrowRPC()
	{
		ShootSniperArrow();
	}

	public void LightSignal()
	{
		if (MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			eds.pView.RPC("LSARPC", PhotonTargets.Others);
		}
		// Rotation is the bow's rotation, rolled 90 degrees about z, then the prefab's own
		// rotation.
		GameObject lightSignal = Object.Instantiate(LightSignalPrefab, aimT.position, bow.transform.rotation * Quaternion.Euler(new Vector3(0f, 0f, 90f)) * LightSignalPrefab.transform.rotation) as GameObject;
		lightSignal.transform.parent = MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform;
		MonoSingleton<AudioManager>.instance.PostEvent("Enemies/Archer/Attacks/LightArrow/Attack", base.gameObject);
		FadeLightArrow();
		// Alerts others after one second.
		eds.SendAlertPosDelayed(1f);
	}

	[PunRPC]
	public void LSARPC()
	{
		LightSignal();
	}

	public override void EnableWeaponEffects()
	{
		base.EnableWeaponEffects();
	}

	public override void DisableWeaponEffectsClient()
	{
		base.DisableWeaponEffectsClient();
		// Same animator reset as ResetBow, but done without the eds.slept condition.
		if ((bool)currentLightArrow)
		{
			DestroyLightArrow();
		}
		bowAnimator.SetTrigger("Reset");
		bowAnimator.SetInteger("Aim", 0);
		bowAnimator.SetInteger("UnsheatheAttack", 0);
		bowAnimator.SetFloat("AimYaw", 0f);
		bowAnimator.SetFloat("AimPitch", 0f);
		bowAnimator.ResetTrigger("Shoot");
	}

	public void DropBow()
	{
		if ((bool)currentLightArrow)
		{
			Object.Destroy(currentLightArrow.gameObject);
		}
		DisableWeaponEffects();
		bow.transform.parent = null;
		bow.GetComponent<BoxCollider>().enabled = true;
		bow.GetComponent<Rigidbody>().isKinematic = false;
		// Impulse of 4 from boneWeapon's position, radius 0.5, no upward modifier.
		bow.GetComponent<Rigidbody>().AddExplosionForce(4f, boneWeapon.position, 0.5f, 0f, ForceMode.Impulse);
	}

	public IEnumerator DropBowCoroutine(float delay)
	{
		// Accumulating deltaTime makes the delay follow time scale. A delay of zero or less drops
		// the bow on the first step without yielding.
		float tim = 0f;
		while (tim < delay)
		{
			tim += Time.deltaTime;
			yield return null;
		}
		DropBow();
	}
}
