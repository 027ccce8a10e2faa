/*
 * Behavior-tree leaf actions for RAIN-driven enemies. Each action reads per-enemy state and then
 * either writes working-memory keys and animator parameters or returns SUCCESS, FAILURE or RUNNING
 * for the tree to branch on. Most classes fetch the shared EnemyDataScript from the working-memory
 * item "eds" in Start, only while their cached field is null. Execute then uses those cached
 * fields without null checks, so Start must run first. Actions pass results to one another through
 * shared keys such as moveTarget, lastPointSensed, investigate and UnsheatheAttack. Two actions
 * forward their outcome to other clients through Photon RPCs.
 */
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;
using UnityEngine;

/// <summary>
/// Steers an archer's aim toward the "ArcherTarget" point every tick until the controller reports
/// the aim is ready or out of scope.
/// </summary>
[RAINAction]
public class AimToPoint : RAINAction
{
	private EnemyDataScript eds;
	private ArcherController ac;
	private float playerLostTimer;

	public AimToPoint()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		// Unity's object bool test treats a destroyed component like null, so a destroyed cache is
		// fetched again on the next Start.
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
		if (!ac)
		{
			// The as cast leaves ac null for a controller that is not an ArcherController, and
			// Execute calls ac without a check, so this node belongs only in archer trees.
			ac = (eds.enemyController as ArcherController);
		}
	}

	public override ActionResult Execute(AI ai)
	{
		Vector3 aimTarget = ai.WorkingMemory.GetItem<Vector3>("ArcherTarget");
		// A zero vector is treated as an unset target; the error is only logged, and aiming still
		// proceeds toward the origin.
		if (aimTarget == Vector3.zero)
		{
			Debug.LogError("LightArrowAim: target==Vector3.zero !!");
		}
		// In CAUTION, when the newest caution input came from any source but SAKKAKU_SEEN, the aim
		// is raised one unit, e.g. (5,0,3) becomes (5,1,3). The Count check keeps the index at 0
		// or above.
		if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION && eds.cautionInputs.Count > 0 && eds.cautionInputs[eds.cautionInputs.Count - 1].cautionSource != EnemyDataScript.CautionSources.SAKKAKU_SEEN)
		{
			aimTarget += Vector3.up;
		}
		// The aim update runs before the isAiming test, so the controller is driven even on ticks
		// whose status is then ignored.
		ArcherController.AIM_STATUS aimStatus = ac.AimPointUpdate_3(aimTarget);
		if (!ac.isAiming)
		{
			return ActionResult.RUNNING;
		}
		switch (aimStatus)
		{
		case ArcherController.AIM_STATUS.READY:
			return ActionResult.SUCCESS;
		// Any status other than READY or OUT_OF_SCOPE keeps the node running.
		default:
			if (aimStatus == ArcherController.AIM_STATUS.OUT_OF_SCOPE)
			{
				return ActionResult.FAILURE;
			}
			return ActionResult.RUNNING;
		}
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

/// <summary>
/// Turns a visible corpse into a full alert and records where and in which playground it was
/// raised.
/// </summary>
[RAINAction]
public class AlertCorpse : RAINAction
{
	private EnemyDataScript eds;

	public AlertCorpse()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// A missing corpse, or one whose controller has vanished, fails without raising anything.
		if (eds.lastCorpseSeen == null || eds.lastCorpseSeen.enemyController.vanished)
		{
			return ActionResult.FAILURE;
		}
		eds.AlertEvent(true, false);
		// alertPos stores this enemy's own position, not the corpse's.
		ai.WorkingMemory.SetItem<Vector3>("alertPos", ai.Body.transform.position);
		ai.WorkingMemory.SetItem<int>("alertPG", eds.playgroundId);
		eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_VISION_CORPSE);
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class ArcherCanShoot : RAINAction
{
	private EnemyDataScript eds;

	private ArcherController ac;

	public ArcherCanShoot()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
		if (!ac)
		{
			ac = (eds.enemyController as ArcherController);
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Both branches succeed; the decision is passed on only through "archerAttack" (1 = shoot,
		// 0 = hold). Shooting needs a ready sniper shot and no pending unsheathe attack.
		if (ac.sniperLaser_Mesh.sniperShotReady && eds.animator.GetInteger("UnsheatheAttack") != 1)
		{
			ai.WorkingMemory.SetItem<int>("archerAttack", 1);
			return ActionResult.SUCCESS;
		}
		ai.WorkingMemory.SetItem<int>("archerAttack", 0);
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class ArcherDraw : RAINAction
{
	private EnemyDataScript eds;

	private ArcherController ac;

	public ArcherDraw()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
		if (!ac)
		{
			ac = (eds.enemyController as ArcherController);
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Drawing starts only while the Aim integer is 0, so repeated ticks during an aim do not
		// restart the draw. The node succeeds either way.
		if (eds.animator.GetInteger("Aim") == 0)
		{
			ac.StartDrawing();
		}
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class AreaAttack : RAINAction
{
	private EnemyDataScript eds;

	public AreaAttack()
	{
	}

	public override void Start(AI ai)
	{
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
		base.Start(ai);
	}

	public override ActionResult Execute(AI ai)
	{
		// Only warriors and bosses have an area attack. Any other enemy fails without touching the
		// animator. AttackType is set before the Attack trigger so both change on the same tick.
		if (eds.IsWarrior())
		{
			eds.animator.SetFloat("AttackType", WarriorController.GetAttackFloat(WarriorController.WARRIOR_ATTACKS.AREA_ATTACK));
		}
		else
		{
			if (!eds.IsBoss())
			{
				return ActionResult.FAILURE;
			}
			eds.animator.SetFloat("AttackType", HikaruController.GetAttackFloat(HikaruController.HIKARU_ATTACKS.AREA_ATTACK));
		}
		eds.SetTrigger("Attack");
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class AssureNavigation : RAINAction
{
	private EnemyDataScript eds;

	/// <summary>
	/// Holds the last navigation check between ticks, so a target that drifts only slightly reuses
	/// it instead of starting a new check.
	/// </summary>
	private EnemyDataScript.NavTarget cachedNT;

	public AssureNavigation()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		Vector3 moveTarget = ai.WorkingMemory.GetItem<Vector3>("moveTarget");
		// The target is adjusted in place through ref. The adjusted value is used only here and is
		// not written back to working memory.
		eds.CheckWalkableFloor(ref moveTarget, 3f, 4f, true);
		// A target within 2 units of the cached test point reuses the cache. For example, a shift
		// of 1.5 units reuses it and a shift of 3 units looks it up again. AssurePathTarget takes
		// the cache by ref and its result becomes this node's result.
		if (cachedNT != null && GARRINO.CloserThanDistance(moveTarget, cachedNT.testPoint, 2f))
		{
			return eds.AssurePathTarget(ref cachedNT);
		}
		cachedNT = eds.GetNavTargetIfAlreadyChecked(moveTarget, 2f);
		return eds.AssurePathTarget(ref cachedNT);
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class ChaseSub : RAINAction
{
	/// <summary>
	/// Both bounds are read as raw entered text and parsed with float.Parse, so they must hold
	/// plain numbers or parsing throws.
	/// </summary>
	public Expression waitTimeFrom = new Expression();

	public Expression waitTimeTo = new Expression();

	private EnemyDataScript eds;

	private GARRINOTimer waitTimer;

	private float chaseCloseEnoughDist;

	public ChaseSub()
	{
	}

	public override void Start(AI ai)
	{
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
		if (waitTimer == null)
		{
			waitTimer = new GARRINOTimer();
		}
		base.Start(ai);
	}

	public override ActionResult Execute(AI ai)
	{
		if (!eds.IsBoss())
		{
			if (waitTimer.Stopped())
			{
				// A stopped timer gets a new random target between the two bounds, both included,
				// e.g. "2" and "5" give any value from 2 to 5.
				waitTimer.SetTarget(UnityEngine.Random.Range(float.Parse(waitTimeFrom.ExpressionAsEntered), float.Parse(waitTimeTo.ExpressionAsEntered)));
			}
			// Bosses skip this block entirely, so they never show the chase subtitle.
			if (waitTimer.Count())
			{
				eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_CHASE);
			}
		}
		// The arrival tolerance widens from 0.25 to 0.5 once the enemy is within 0.4 of the
		// navigator's target point. For example, standing 0.3 away uses 0.5.
		if (GARRINO.CloserThanDistance(eds.Navigator.TargetPoint, eds.transform.position, 0.4f))
		{
			chaseCloseEnoughDist = 0.5f;
		}
		else
		{
			chaseCloseEnoughDist = 0.25f;
		}
		ai.WorkingMemory.SetItem<float>("chaseCloseEnoughDist", chaseCloseEnoughDist);
		// Success needs three things: a look target that is set (not zero), that look target
		// within 2 units of moveTarget, and the enemy within the current tolerance of
		// "moveTargetOK". The last is a separate key from moveTarget.
		if (ai.WorkingMemory.GetItem<Vector3>("moveLookTarget") != Vector3.zero && GARRINO.CloserThanDistance(ai.WorkingMemory.GetItem<Vector3>("moveLookTarget"), ai.WorkingMemory.GetItem<Vector3>("moveTarget"), 2f) && GARRINO.CloserThanDistance(eds.transform.position, ai.WorkingMemory.GetItem<Vector3>("moveTargetOK"), chaseCloseEnoughDist))
		{
			return ActionResult.SUCCESS;
		}
		// Speed drops to 0 while the controller has a rotation requested, so the enemy turns
		// before running on.
		if (eds.enemyController.rotationRequested)
		{
			ai.WorkingMemory.SetItem<float>("desiredSpeed", 0f);
		}
		else
		{
			ai.WorkingMemory.SetItem<float>("desiredSpeed", eds.enemyController.runSpeed);
		}
		return ActionResult.RUNNING;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckAreaAttack : RAINAction
{
	private EnemyDataScript eds;

	public CheckAreaAttack()
	{
	}

	public override void Start(AI ai)
	{
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
		base.Start(ai);
	}

	public override ActionResult Execute(AI ai)
	{
		// Returns FAILURE whatever the enemy's state.
		return ActionResult.FAILURE;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckEnterAttackRange : RAINAction
{
	private EnemyDataScript eds;

	public CheckEnterAttackRange()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Fails when no player is seen. Otherwise it succeeds when the seen player's distance,
		// cast to float, is at most the enter range.
		if (eds.closestPlayerSeen == null || !((float)eds.closestPlayerSeen.distanceToPlayer <= eds.w_attackRangeEnter))
		{
			return ActionResult.FAILURE;
		}
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckExitAttackRange : RAINAction
{
	private EnemyDataScript eds;

	public CheckExitAttackRange()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Only a living player beyond the exit range fails. With no living player this reports
		// SUCCESS. This check uses closestPlayerAlive, while the enter check uses
		// closestPlayerSeen.
		if (eds.closestPlayerAlive != null && !((float)eds.closestPlayerAlive.distanceToPlayer <= eds.w_attackRangeExit))
		{
			return ActionResult.FAILURE;
		}
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckFinishPlaygroundAlert : RAINAction
{
	private EnemyDataScript eds;

	public CheckFinishPlaygroundAlert()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Gives the inverse of CheckPGAlert: it succeeds once the playground is no longer in
		// ALERT.
		if (MonoSingleton<LevelState>.instance.CheckAlertState(eds.playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT))
		{
			return ActionResult.FAILURE;
		}
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckInvestigateNear : RAINAction
{
	private EnemyDataScript eds;

	public CheckInvestigateNear()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Returns FAILURE whatever the enemy's state.
		return ActionResult.FAILURE;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckLightShield : RAINAction
{
	private EnemyDataScript eds;

	/// <summary>
	/// The field defaults to 0, so the check in Start gives it 2 on the first run and leaves any
	/// other value alone.
	/// </summary>
	private float lightShieldDist;

	public CheckLightShield()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
		if (lightShieldDist == 0f)
		{
			lightShieldDist = 2f;
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// While the shield cooldown runs, it is reduced by frame time and clamped at 0, and the
		// node succeeds without shielding. For example, 0.01 minus a 0.016 frame gives -0.006,
		// which is clamped to 0.
		if (eds.w_lightShieldTimer > 0f)
		{
			eds.w_lightShieldTimer -= Time.deltaTime;
			if (eds.w_lightShieldTimer < 0f)
			{
				eds.w_lightShieldTimer = 0f;
			}
			return ActionResult.SUCCESS;
		}
		if (eds.closestPlayerAlive == null || eds.deadMulti)
		{
			return ActionResult.SUCCESS;
		}
		// A living player closer than the shield distance, while not attacking, requests a shield
		// and restarts the cooldown from w_lightShieldTime. It also asks the animator for an
		// unsheathe attack if the weapon is sheathed. FAILURE then diverts the tree.
		if ((float)eds.closestPlayerAlive.distanceToPlayer < lightShieldDist && !eds.isAttacking)
		{
			if (!eds.deadMulti)
			{
				ai.WorkingMemory.SetItem<bool>("hasToLightShield", true);
				eds.w_lightShieldTimer = eds.w_lightShieldTime;
			}
			if (!eds.w_unsheathed)
			{
				eds.animator.SetInteger("UnsheatheAttack", 1);
			}
			return ActionResult.FAILURE;
		}
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckLightSlash : RAINAction
{
	private EnemyDataScript eds;

	public CheckLightSlash()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		if (eds.closestPlayerSeen != null)
		{
			// Under 2 units the slash is allowed at once, with no energy or line-of-sight test.
			if ((float)eds.closestPlayerSeen.distanceToPlayer < 2f)
			{
				return ActionResult.SUCCESS;
			}
			// At mid range with enough light energy, a 0.2-radius sphere is cast toward a point
			// 1.4 units above the player's feet. It starts 0.2 units behind the attack pivot and
			// runs as far as the player distance. Any AI_VISION hit blocks the slash.
			if ((float)eds.closestPlayerSeen.distanceToPlayer < eds.w_midRangeDist && eds.lightEnergy >= eds.w_lightSlashEnergy)
			{
				RaycastHit hitInfo;
				Vector3 targetPosition = eds.closestPlayerSeen.player.transform.position + Vector3.up * 1.4f;
				Vector3 direction = (targetPosition - eds.enemyController.attackPivot.position).normalized;
				Vector3 castOrigin = eds.enemyController.attackPivot.position - eds.enemyController.attackPivot.forward * 0.2f;
				int collisionLayerMask = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION);
				if (!Physics.SphereCast(castOrigin, 0.2f, direction, out hitInfo, eds.closestPlayerSeen.distanceToPlayer, collisionLayerMask))
				{
					return ActionResult.SUCCESS;
				}
			}
		}
		return ActionResult.FAILURE;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckNearCorpse : RAINAction
{
	private EnemyDataScript eds;

	/// <summary>
	/// Caches the reachability request for the corpse point, reused while that point stays within
	/// 0.5 units of the tested one.
	/// </summary>
	private EnemyDataScript.NavTarget cachedNT;

	public CheckNearCorpse()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		if (eds.lastCorpseSeen == null || eds.lastCorpseSeen.enemyController.vanished)
		{
			return ActionResult.FAILURE;
		}
		Vector3 position = eds.lastCorpseSeen.enemyController.boneChest.position;
		// Within 4 units and with a clear sight line from the eyes to half a unit above the chest,
		// the corpse counts as found and reachable at once, with no path query.
		if (GARRINO.CloserThanDistance(eds.transform.position, position, 4f) && !GARRINO.SphereCastBetweenPoints(eds.enemyController.boneEyes.position, position + Vector3.up * 0.5f, 0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
		{
			ai.WorkingMemory.SetItem<bool>("isLastCorpseReachable", true);
			ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", position);
			CorpseFound();
			return ActionResult.SUCCESS;
		}
		// Otherwise the point is snapped to walkable floor and sent for a reachability check. The
		// node stays RUNNING until that check reports ready.
		eds.CheckWalkableFloor(ref position, 3f, 4f, true);
		if (cachedNT == null || !GARRINO.CloserThanDistance(cachedNT.testPoint, position, 0.5f))
		{
			cachedNT = eds.IsReachableRequest(position, false, 0f, false);
		}
		if (!cachedNT.isReady)
		{
			return ActionResult.RUNNING;
		}
		// An unreachable corpse is still reported as found, flagged unreachable, so the tree can
		// react without walking to it.
		if (!cachedNT.isReachable)
		{
			ai.WorkingMemory.SetItem<bool>("isLastCorpseReachable", false);
			ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", position);
			CorpseFound();
			return ActionResult.SUCCESS;
		}
		// A reachable but distant or hidden corpse is not yet found. The node flags it for
		// investigation, turns the head toward it with SUSPECT priority, and fails.
		ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", position);
		ai.WorkingMemory.SetItem<bool>("investigate", true);
		eds.enemyHeadController.SetLookTarget(position, false, 5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT, false, true);
		return ActionResult.FAILURE;
	}

	/// <summary>
	/// Marks the corpse found locally. In multiplayer only the master also sends the RPC, so other
	/// clients hear it once.
	/// </summary>
	private void CorpseFound()
	{
		eds.CorpseFound();
		if (MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			eds.pView.RPC("CorpseFound", PhotonTargets.Others, new object[0]);
		}
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckNotInGKPos : RAINAction
{
	private EnemyDataScript eds;

	public CheckNotInGKPos()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Succeeds when the enemy is farther from initPos than the tolerance. An aiming archer
		// gets 0.75 instead of 0.5, so 0.6 from home counts as home while aiming and as away
		// otherwise.
		float homeTolerance = 0.5f;
		if (eds.IsArcher() && (eds.enemyController as ArcherController).isAiming)
		{
			homeTolerance = 0.75f;
		}
		if (!GARRINO.CloserThanDistance(eds.initPos, eds.transform.position, homeTolerance))
		{
			return ActionResult.SUCCESS;
		}
		return ActionResult.FAILURE;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckPGAlert : RAINAction
{
	private EnemyDataScript eds;

	public CheckPGAlert()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		if (MonoSingleton<LevelState>.instance.CheckAlertState(eds.playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT))
		{
			return ActionResult.SUCCESS;
		}
		return ActionResult.FAILURE;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckPlayerNotReached : RAINAction
{
	private EnemyDataScript eds;

	public CheckPlayerNotReached()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Succeeds only for a living player more than 1.5 units away; with no living player it
		// fails.
		if (eds.closestPlayerAlive != null && !GARRINO.CloserThanDistance(ai.Body.transform.position, eds.closestPlayerAlive.player.transform.position, 1.5f))
		{
			return ActionResult.SUCCESS;
		}
		return ActionResult.FAILURE;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CheckUnsheatheAttack : RAINAction
{
	private EnemyDataScript eds;

	public CheckUnsheatheAttack()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Succeeds only while an unsheathe attack is requested (UnsheatheAttack 1, as set by
		// CheckLightShield) and the weapon is still sheathed.
		if (eds.animator.GetInteger("UnsheatheAttack") != 1 || eds.w_unsheathed)
		{
			return ActionResult.FAILURE;
		}
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class CloseSlash : RAINAction
{
	private WarriorController wc;

	public CloseSlash()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!wc)
		{
			// Reads WarriorController straight from the body instead of through eds, so this node
			// needs a warrior body.
			wc = ai.Body.GetComponent<WarriorController>();
		}
	}

	public override ActionResult Execute(AI ai)
	{
		wc.CloseSlashStart();
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class Converse : RAINAction
{
	private EnemyDataScript eds;

	/// <summary>
	/// Counts seconds the partner has been unable to talk. It carries over between ticks and runs
	/// and is zeroed only once the partner can talk again.
	/// </summary>
	private float timerStopConverse;

	private float timeStopConverse = 10f;

	public Converse()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// A convState of -1 keeps the node running with the talk animation off.
		if (eds.enemyController.convState == -1)
		{
			eds.animator.SetInteger("Converse", 0);
			return ActionResult.RUNNING;
		}
		// If this enemy can no longer talk, the conversation ends and the node succeeds.
		if (!eds.enemyController.CanConversate())
		{
			eds.enemyController.StopConversation();
			return ActionResult.SUCCESS;
		}
		// A partner that cannot talk is waited on for up to timeStopConverse (10 s), while this
		// enemy faces the partner and looks at its head. Once the wait is exceeded, the
		// conversation ends.
		if (!eds.enemyController.convPartner.CanConversate())
		{
			timerStopConverse += Time.deltaTime;
			eds.animator.SetInteger("Converse", 0);
			if (timerStopConverse > timeStopConverse)
			{
				eds.enemyController.StopConversation();
				return ActionResult.SUCCESS;
			}
			eds.RotateToPoint(eds.enemyController.convPartner.transform.position, 30f, false);
			eds.enemyHeadController.SetLookTarget(eds.enemyController.convPartner.boneHead.position, false, 1f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY, false, true);
			return ActionResult.RUNNING;
		}
		timerStopConverse = 0f;
		// The blackboard says whose turn it is. The speaker sets Converse to 1 only while it reads
		// 0, so speech particles fire once per turn. The listener keeps Converse at 0 and watches
		// the partner's head.
		int currentConvActor = MonoSingleton<aiBlackboard>.instance.GetCurrentConvActor();
		if (currentConvActor == eds.enemyController.convActorNum)
		{
			if (eds.animator.GetInteger("Converse") == 0)
			{
				eds.enemyController.TriggerParticlesNoiseSpeech();
				eds.animator.SetInteger("Converse", 1);
				eds.animator.SetInteger("IdleSelector", 0);
			}
		}
		else
		{
			eds.animator.SetInteger("IdleSelector", 0);
			eds.animator.SetInteger("Converse", 0);
			eds.enemyHeadController.SetLookTarget(eds.enemyController.convPartner.boneHead.position, false, 0.5f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY, false, false);
		}
		return ActionResult.RUNNING;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class DisableCorpseAspect : RAINAction
{
	private EnemyDataScript eds;

	public DisableCorpseAspect()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Marks the remembered corpse as seen. lastCorpseSeen must be non-null here, since it is
		// used without a check.
		eds.lastCorpseSeen.corpseSeen = true;
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class FinishAlert : RAINAction
{
	private EnemyDataScript eds;

	public FinishAlert()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// Clears investigation, heard-sound and suspicion state. It then sets hasToChangeAD so the
		// attention degree is re-evaluated.
		eds.hasToInvestigate = false;
		eds.AI.WorkingMemory.SetItem<bool>("investigate", false);
		eds.isSoundHeard = false;
		ai.WorkingMemory.SetItem<bool>("hasToFacePlayer", false);
		eds.suspectTimer = 0f;
		ai.WorkingMemory.SetItem<bool>("hasToChangeAD", true);
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}

[RAINAction]
public class FinishAnimatorBlinded : RAINAction
{
	private EnemyDataScript eds;

	public FinishAnimatorBlinded()
	{
	}

	public override void Start(AI ai)
	{
		base.Start(ai);
		if (!eds)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}

	public override ActionResult Execute(AI ai)
	{
		// blindedEnd mirrors the BlindedEnd integer: ALERT gives 3, NORMAL gives 1, and any other
		// degree gives 2 and also requests a look around.
		int blindedEnd = 2;
		if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
		{
			blindedEnd = 3;
			eds.animator.SetInteger("BlindedEnd", 3);
		}
		else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.NORMAL)
		{
			blindedEnd = 1;
			eds.animator.SetInteger("BlindedEnd", 1);
		}
		else
		{
			eds.animator.SetInteger("BlindedEnd", 2);
			ai.WorkingMemory.SetItem<bool>("hasToLookArround", true);
		}
		// In multiplayer the chosen integer is pushed to other clients, which is why it is kept in
		// a local alongside the animator call.
		if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
		{
			eds.pView.RPC("SetEFastIntegerRPC", PhotonTargets.Others, new object[2] { "BlindedEnd", blindedEnd });
		}
		// Triggers are reset after BlindedEnd is set, which clears any trigger still pending when
		// the blinded state ends.
		eds.ResetAnimatorTriggers();
		return ActionResult.SUCCESS;
	}

	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}
