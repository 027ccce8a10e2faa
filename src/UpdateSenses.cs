/*
 * Each tick, this RAIN behaviour-tree action refreshes one enemy's perception of players, corpses,
 * noises and vision events, and moves its suspicion and alert state forward. Start caches the
 * enemy's EnemyDataScript from working memory. Execute first handles the dead-on-continue, dying,
 * blinded and no-living-player cases, then has UpdatePlayersInSight sort every player into a
 * vision-cone zone, then branches on the attention degree, then handles close contact, the queued
 * event flags and corpses, and finally writes "playerSeen". The zone timers on the EnemyDataScript
 * are shared state carried between ticks and moved by Time.deltaTime, and every path of Execute
 * returns SUCCESS.
 */
using System;
using RAIN.Action;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Entities.Properties;
using RAIN.Navigation.Graph;
using UnityEngine;

[RAINAction]
public class UpdateSenses : RAINAction
{
	/// <summary>
	/// Per-enemy data holder that every method here reads and writes. Execute and the helpers use
	/// it without a null check, so they rely on Start having filled it.
	/// </summary>
	EnemyDataScript eds;
	
	public UpdateSenses()
	{
	}
	
	public override void Start(AI ai)
	{
		base.Start(ai);

		// It is fetched only while unset, so the reference found on the first Start is kept when
		// the action starts again.
		if (eds == null)
		{
			eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
		}
	}
	
	public override ActionResult Execute(AI ai)
	{
		if (eds.isDeadOnContinuelevel) return ActionResult.SUCCESS;
		
		// A dying or blinded enemy drops its chase and all player perception. The cache is
		// refreshed so later readers see the cleared data.
		if (ai.WorkingMemory.GetItem<bool>("hasToDie") || ai.WorkingMemory.GetItem<bool>("blinded"))
		{
			eds.CancelReflexMode();
			eds.StopChase();
			eds.ClearPlayerPerceptionData();
			eds.UpdateCachedPlayerPerceptionData();
			return ActionResult.SUCCESS;
		}
		
		// Same reset when no player is alive. A pending player-killed event is still raised here,
		// because the normal event handling further down is skipped by this return.
		if (eds.IsAnyPlayerAlive() == false)
		{
			eds.CancelReflexMode();
			eds.StopChase();
			eds.ClearPlayerPerceptionData();
			eds.UpdateCachedPlayerPerceptionData();
			
			if (eds.event_playerKilled)
			{
				eds.EventPlayerDead();
			}
			return ActionResult.SUCCESS;
		}
		

		// This must run before the three GetClosestPlayerInCone queries, because it sets each
		// player's positionInVisionCone for this tick.
		UpdatePlayersInSight();
		EnemyDataScript.PlayerPerceptionData pppADriven = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.ALERT);
		EnemyDataScript.PlayerPerceptionData pppBDriven = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.SUSPECT);
		EnemyDataScript.PlayerPerceptionData pppCDriven = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.NOTICE);
		

		// While alerted, the player from the NOTICE query is preferred, and the closest chased
		// player is the fallback. If there is neither, the DetectingPlayer animator value is
		// damped toward 0.
		if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
		{
			EnemyDataScript.PlayerPerceptionData pppA = pppCDriven;
			EnemyDataScript.PlayerPerceptionData playerBeingChased = eds.GetClosestPlayerBeingChased();
			if (playerBeingChased != null
			    || pppA != null) {
				if (pppA == null)
				{
					pppA = playerBeingChased;
				}
				PlayerDetectedAlert(ai, pppA);
			} else {
				eds.animator.SetFloat("DetectingPlayer", 0, 1, Time.deltaTime);
			}
			// Both zone timers decay toward zero while alerted and are clamped at 0. For example,
			// a timer of 0.3 with a deltaTime of 0.5 becomes -0.2 and is then set to 0.
			eds.noticeZoneTimer -= Time.deltaTime;
			if (eds.noticeZoneTimer < 0) eds.noticeZoneTimer = 0;
			
			eds.suspectZoneTimer -= Time.deltaTime;
			if (eds.suspectZoneTimer < 0) eds.suspectZoneTimer = 0;
		} else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION || eds.permanentCaution) {
			
			// lastPlayerDir is the normalised move direction scaled by the clamped stick speed
			// times the controller speed. For example, direction (0,0,2), controllerSpeed 1.5 and
			// speed 4 give (0,0,1) * 1 * 4 = (0,0,4).
			if (pppADriven != null) {
				eds.lastPointSensed = pppADriven.player.transform.position;
				ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
				
				eds.lastPlayerDir = pppADriven.pController.direction;
				eds.lastPlayerDir.Normalize();
				eds.lastPlayerDir *= Mathf.Clamp(pppADriven.pController.controllerSpeed, 0, 1) * pppADriven.pController.speed;
				ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);
				eds.AlertEvent();
				
				eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_VISION_PLAYER);
			} else {
				if (pppCDriven != null) { // Is in the notice zone
					// SuspectSomethingSeen can raise the enemy to ALERT. In that case the tick
					// ends here, which skips contact checks, event handling and the final
					// "playerSeen" write.
					eds.SuspectSomethingSeen(pppCDriven.player, EnemyDataScript.CautionSources.PLAYER_SEEN);
					
					if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
					{
						return ActionResult.SUCCESS;
					}
					
					if (eds.playerReachable == false)
					{
						// lookPointTime builds up only while the player cannot be reached.
						eds.AI.WorkingMemory.SetItem("lookPointTime", (eds.AI.WorkingMemory.GetItem<float>("lookPointTime") + Time.deltaTime));
					}
					// suspectZoneTimer grows every tick unless it exactly equals suspectZoneTime1.
					if (eds.suspectZoneTimer != eds.suspectZoneTime1)
					{
						eds.suspectZoneTimer += Time.deltaTime;
					}
					
					// Once past suspectZoneTime2 the enemy becomes alerted. Between the two
					// thresholds, a warrior instead points its light sphere 1.4 units above the
					// stored lastPointSensed, which this branch does not update. In multiplayer
					// the same target is sent to the other clients over RPC.
					if (eds.suspectZoneTimer > eds.suspectZoneTime2)
					{
						eds.AlertEvent();
					}
					else if (eds.suspectZoneTimer > eds.suspectZoneTime1 && eds.IsWarrior())
					{
						WarriorController wController = eds.enemyController as WarriorController;
						if (wController.lightSphere != null) {
							wController.lightSphere.SetTargetPos(eds.lastPointSensed + Vector3.up * 1.4f, EnemyLight.ENEMY_LIGHT_STATE.CHASE);
							
							if (GameManager.instance.GetIsMultiplayer())
							{
								eds.pView.RPC("SetLightSphereTargetPos", PhotonTargets.Others, eds.lastPointSensed + Vector3.up * 1.4f);
							}
						}
					}
					
					
					// noticeZoneTimer is capped at noticeZoneTime, so the reaction below fires
					// only on the tick it first crosses the cap. For example, with noticeZoneTime
					// 2, a timer of 1.9 and a deltaTime of 0.2, it reaches 2.1 and is set to 2,
					// and the reaction fires. On the next tick the timer equals the cap, so it
					// neither grows nor fires again.
					if (eds.noticeZoneTimer != eds.noticeZoneTime)
					{
						eds.noticeZoneTimer += Time.deltaTime;
					}
					if (eds.noticeZoneTimer > eds.noticeZoneTime)
					{
						eds.noticeZoneTimer = eds.noticeZoneTime;
						if (eds.IsWarrior()) {
							WarriorController wController = eds.enemyController as WarriorController;
							if (wController.lightSphere != null) {
								wController.lightSphere.SetTargetPos(eds.lastPointSensed + Vector3.up * 1.4f, EnemyLight.ENEMY_LIGHT_STATE.CHASE);
								
								if (GameManager.instance.GetIsMultiplayer())
								{
									eds.pView.RPC("SetLightSphereTargetPos", PhotonTargets.Others, eds.lastPointSensed + Vector3.up * 1.4f);
								}
							}
						} else if (eds.IsArcher()) {
							// An archer goes straight to alert when the notice time runs out,
							// where a warrior only moves its light.
							eds.AlertEvent();
						}
					}
				} else { // No player seen
					// No player is in any zone, so both zone timers decay and are clamped at 0.
					eds.suspectZoneTimer -= Time.deltaTime;
					if (eds.suspectZoneTimer < 0) eds.suspectZoneTimer = 0;
					
					eds.noticeZoneTimer -= Time.deltaTime;
					if (eds.noticeZoneTimer < 0) eds.noticeZoneTimer = 0;
				}
			}
		} else {
			// This branch covers an enemy that is neither alerted nor cautious. A player in the
			// ALERT zone alerts it at once, with the same position and direction bookkeeping as in
			// the cautious branch.
			if (pppADriven != null) { // Alert event
				eds.lastPointSensed = pppADriven.player.transform.position;
				ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
				
				eds.lastPlayerDir = pppADriven.pController.direction;
				eds.lastPlayerDir.Normalize();
				eds.lastPlayerDir *= Mathf.Clamp(pppADriven.pController.controllerSpeed, 0, 1) * pppADriven.pController.speed;
				ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);
				eds.AlertEvent();
				
				eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_VISION_PLAYER);
			} else {
				if (pppBDriven != null) { // Is in the suspicious zone
					// A player in the suspect zone records its position and direction and raises
					// suspicion at once.
					eds.lastPointSensed = pppBDriven.player.transform.position;
					ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
					
					eds.lastPlayerDir = pppBDriven.pController.direction;
					eds.lastPlayerDir.Normalize();
					eds.lastPlayerDir *= Mathf.Clamp(pppBDriven.pController.controllerSpeed, 0, 1) * pppBDriven.pController.speed;
					ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);
					eds.SuspectSomethingSeen(pppBDriven.player, EnemyDataScript.CautionSources.PLAYER_SEEN);
				} else {
					if (pppCDriven != null) { // Is in the notice zone
						
						eds.lastPointSensed = pppCDriven.player.transform.position;
						ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
						
						eds.lastPlayerDir = pppCDriven.pController.direction;
						eds.lastPlayerDir.Normalize();
						eds.lastPlayerDir *= Mathf.Clamp(pppCDriven.pController.controllerSpeed, 0, 1) * pppCDriven.pController.speed;
						ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

						// The head turns toward the noticed point with CURIOSITY priority.
						eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 3.0f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY, false);
						// NoticeEvent fires on a zero timer, and suspicion is raised once the
						// timer passes noticeZoneTime. With noticeZoneTime 1 and a deltaTime of
						// 0.25, the values checked are 0 (notice), 0.25, 0.5, 0.75, 1.0, then 1.25
						// (suspect, reset to 0). The increment after the check then leaves the
						// timer at 0.25, so the notice does not repeat on the next tick.
						if (eds.noticeZoneTimer == 0)
						{
							eds.NoticeEvent();
						}
						else if (eds.noticeZoneTimer > eds.noticeZoneTime)
						{
							eds.noticeZoneTimer = 0;
							eds.SuspectSomethingSeen(pppCDriven.player, EnemyDataScript.CautionSources.PLAYER_SEEN);
							eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.SUSPECT_VISION_PLAYER);
						}
						eds.noticeZoneTimer += Time.deltaTime;
						
						// The suspect timer is held full while a player is noticed and only decays
						// once nobody is seen.
						eds.suspectTimer = eds.suspectTime;
						ai.WorkingMemory.SetItem<float>("suspectTimer", eds.suspectTimer);
					} else { // No player seen
						eds.suspectZoneTimer -= Time.deltaTime;
						if (eds.suspectZoneTimer < 0) eds.suspectZoneTimer = 0;
						
						eds.noticeZoneTimer -= Time.deltaTime;
						if (eds.noticeZoneTimer < 0) eds.noticeZoneTimer = 0;
						
						eds.suspectTimer -= Time.deltaTime;
						if (eds.suspectTimer < 0) eds.suspectTimer = 0;
						ai.WorkingMemory.SetItem<float>("suspectTimer", eds.suspectTimer);
					}
				}
			}
		}
		
		
		// Close contact with players
		for (int i = 0; i < eds.playerPerception.Count; ++i) {
			EnemyDataScript.PlayerPerceptionData ppd = eds.playerPerception[i];

			// Dead or leaping players cannot be touched.
			if ( ppd.pController.isDead() || ppd.pController.leaping ) continue;
			
			// A player within 1.5 units vertically and 0.9 units horizontally counts as touching.
			// An alerted enemy treats this as full detection, and otherwise it raises suspicion
			// with CONTACT as the source.
			if (Mathf.Abs(eds.transform.position.y - ppd.player.transform.position.y) < 1.5f &&
			    GARRINO.CloserThanDistance2D(eds.transform.position, ppd.player.transform.position, 0.9f))
			{
				ppd.isBeingSensed = true;
				if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
				{
					PlayerDetectedAlert(ai, ppd);
				}
				else
				{
					eds.SuspectSoundOrContact(ppd.player.transform.position, EnemyDataScript.CautionSources.CONTACT);
				}
			}
		}
		
		
		// Alert Event Management
		if (eds.event_alerted)
		{
			// Each event flag is cleared before it is handled, so it is acted on once.
			eds.event_alerted = false;
			// An alert event only takes effect if the enemy is not already alerted. It sets
			// randomWait to 1 and marks hasToSearch, and the blackboard's alert type chooses the
			// first argument passed to AlertEvent.
			if (eds.attentionDegree != EnemyDataScript.AttentionDegrees.ALERT)
			{
				eds.AI.WorkingMemory.SetItem<float>("randomWait", 1.0f);

				if (aiBlackboard.instance.getAlertType()) {
					eds.AlertEvent(false, true);
					ai.WorkingMemory.SetItem<bool>("hasToSearch", true);
				}
				else {
					eds.AlertEvent(true, true);
					ai.WorkingMemory.SetItem<bool>("hasToSearch", true);
				}
			}
		}
		
		// Vision Event Management
		if (eds.event_vision)
		{
			eds.event_vision = false;
			// While alerted, a vision event redirects the chase only if the event position is
			// closer than the closest seen player, or if no player is seen. A pending hasToSearch
			// then turns into a Shock.
			if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
			{
				bool wasEvenCloser = false;
				if (eds.closestPlayerSeen != null)
				{
					if (Vector3.Distance(eds.eventVisionPos, eds.transform.position) < eds.closestPlayerSeen.distanceToPlayer)
					{
						wasEvenCloser = true;
					}
				}
				else
				{
					wasEvenCloser = true;
				}

				if (wasEvenCloser)
				{
					eds.ChaseSakkaku(eds.eventVisionPos);
					eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
					if (eds.AI.WorkingMemory.GetItem<bool>("hasToSearch"))
					{
						eds.AI.WorkingMemory.SetItem<bool>("hasToSearch", false);
						eds.Shock();
					}
				}
			}
			else if (eds.eventVisionSakkaku != null)
			{
				// When not alerted, the event's eventVisionSakkaku object is treated as something
				// seen.
				eds.SuspectSomethingSeen(eds.eventVisionSakkaku, EnemyDataScript.CautionSources.SAKKAKU_SEEN);
			}
		}
		
		// Noise Event Management
		if (eds.event_noise)
		{
			eds.event_noise = false;
			// A noise raises suspicion when not alerted. When alerted and no player is currently
			// seen, the sound position is handled as a player detection without direction data.
			if (eds.attentionDegree != EnemyDataScript.AttentionDegrees.ALERT)
			{
				eds.SuspectSoundOrContact(eds.eventSoundPos, EnemyDataScript.CautionSources.SOMETHING_HEARD);
			}
			else
			{
				if (eds.closestPlayerSeen == null)
				{
					PlayerDetectedAlert(ai, eds.eventSoundPos);
				}
			}
		}

		// Pending player-killed events are also raised on the normal path.
		if (eds.event_playerKilled)
		{
			eds.EventPlayerDead();
		}
		
		if (CheckCorpseInSight())
		{
			eds.SuspectSomethingSeen (eds.lastCorpseSeen.gameObject, EnemyDataScript.CautionSources.CORPSE_SEEN);
		}

		eds.UpdateCachedPlayerPerceptionData();

		// This rewrite replaces any true written earlier in the tick by PlayerDetectedAlert, so
		// the final value follows closestPlayerSeen.
		ai.WorkingMemory.SetItem<bool>("playerSeen", (eds.closestPlayerSeen != null));

		return ActionResult.SUCCESS;
	}
	
	/// <summary>
	/// Sets each player's cone zone and its sensed, seen and chased flags. Dead or leaping players
	/// are cleared.
	/// </summary>
	private void UpdatePlayersInSight ()
	{
		for (int i = 0 ; i < eds.playerPerception.Count ; ++i) {
			EnemyDataScript.PlayerPerceptionData ppd = eds.playerPerception[i];
			
			if (ppd.pController.isDead() || ppd.pController.leaping ) {
				ppd.isBeingSensed = false;
				ppd.isBeingSeen = false;
				ppd.positionInVisionCone = EnemyDataScript.PosInCone.NONE;
			} else {
				Vector3 playerPos = ppd.player.transform.position;
				// The checked point is raised to rough eye height: 0.5 units for a crouching
				// player and 1.0 for a standing one.
				if (ppd.pController.IsCrouching()) {
					playerPos += Vector3.up * 0.5f;
				} else {
					playerPos += Vector3.up * 1.0f;
				}

				float visionFactor = eds.CalculateVisionFactorOfPlayer(ppd);

				ppd.positionInVisionCone = eds.CheckPosInSight(playerPos, true, visionFactor, ppd.player);
				
				if (eds.IsArcher())
				{
					EnemyDataScript.PosInCone posAsArcher = (eds.enemyController as ArcherController).CheckPosInSniperSight(playerPos, visionFactor);
					// An archer keeps whichever zone ranks higher between its normal cone and its
					// sniper sight, using the enum's ordering.
					if (posAsArcher > ppd.positionInVisionCone)
					{
						ppd.positionInVisionCone = posAsArcher;
					}
				}
				
				

				if (ppd.positionInVisionCone == EnemyDataScript.PosInCone.ALERT)
				{
					ppd.isBeingSensed = true;
					ppd.isBeingSeen = true;
					ppd.isBeingChased = true;
				}
				else if (ppd.positionInVisionCone != EnemyDataScript.PosInCone.NONE)
				{
					// Outside the ALERT zone, a visible player only counts as seen and chased if
					// the enemy is already alerted. Otherwise the player is merely sensed.
					if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
					{
						ppd.isBeingSensed = true;
						ppd.isBeingSeen = true;
						ppd.isBeingChased = true;
					}
					else
					{
						ppd.isBeingSeen = false;
						ppd.isBeingSensed = true;
					}
				}
				else
				{
					ppd.isBeingSeen = false;
					ppd.isBeingSensed = false;
				}
				
				if (ppd.isBeingChased)
				{
					// A chased player stays chased while sensed, or while within 5 units as long
					// as chaseSensorCounter is positive. Each such keep refills the counter to
					// chaseSensorCount.
					if (ppd.isBeingSensed || ( eds.chaseSensorCounter > 0 && ppd.distanceToPlayer < 5.0f))
					{
						ppd.isBeingChased = true;
						ppd.isBeingSeen = true;
						eds.chaseSensorCounter = eds.chaseSensorCount;
					}
					else {
						ppd.isBeingChased = false;
					}
				}
			}
		}

		// The counter decays once per call, not once per player. When it drops below zero it is
		// clamped to 0 and every chase flag is cleared.
		if (eds.chaseSensorCounter > 0)
		{
			eds.chaseSensorCounter -= Time.deltaTime;

			if (eds.chaseSensorCounter < 0)
			{
				eds.chaseSensorCounter = 0;
			
				eds.ClearPlayerPerceptionChased();
			}
		}

		eds.UpdateCachedPlayerPerceptionData();
	}
	
	/// <summary>
	/// Never runs while alerted, and is throttled to one scan every 0.5 seconds. It looks at both
	/// dead-enemy lists and picks the nearest visible corpse by squared distance.
	/// </summary>
	private bool CheckCorpseInSight()
	{
		if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT) return false;
		
		eds.corpsePerceptionTimer -= Time.deltaTime;
		if (eds.corpsePerceptionTimer < 0)
		{
			eds.corpsePerceptionTimer = 0.5f;
			
			float minorDistanceSqr = float.MaxValue;
			for (int i = 0 ; i < LevelState.instance.deadEnemies.Count ; ++i)
			{
				EnemyDataScript otherEDS = LevelState.instance.deadEnemies[i];
				// Skips itself, vanished or inactive bodies, corpses already marked seen, and
				// corpses this enemy has already detected.
				if (otherEDS == eds) continue;
				if (otherEDS.enemyController.vanished == true) continue;
				if (otherEDS.gameObject.activeInHierarchy == false) continue;
				if (otherEDS.corpseSeen) continue;
				if (eds.detectedCorpses.Contains(otherEDS.gameObject)) continue;

				// The sight check targets a point 0.25 units above the corpse's chest bone.
				Vector3 corpsePos = otherEDS.enemyController.boneChest.position + Vector3.up * 0.25f;
				float visionFactor = EnemyDataScript.CalculateVisionFactorAtPosition(corpsePos);
				if (eds.CheckPosInSight(corpsePos, true, visionFactor, null) != EnemyDataScript.PosInCone.NONE)
				{
					float distSqr = (corpsePos - eds.enemyController.boneEyes.position).sqrMagnitude;
					if (distSqr < minorDistanceSqr)
					{
						minorDistanceSqr = distSqr;
						eds.lastCorpseSeen = otherEDS;
					}
				}
			}	
			
			for (int i = 0 ; i < LevelState.instance.deadEnemiesTemp.Count ; ++i)
			{
				EnemyDataScript otherEDS = LevelState.instance.deadEnemiesTemp[i];
				if (otherEDS == eds) continue;
				if (otherEDS.enemyController.vanished == true) continue;
				if (otherEDS.gameObject.activeInHierarchy == false) continue;
				if (otherEDS.corpseSeen) continue;
				if (eds.detectedCorpses.Contains(otherEDS.gameObject)) continue;
				
				Vector3 corpsePos = otherEDS.enemyController.boneChest.position + Vector3.up * 0.25f;
				float visionFactor = EnemyDataScript.CalculateVisionFactorAtPosition(corpsePos);
				if (eds.CheckPosInSight(corpsePos, true, visionFactor, null) != EnemyDataScript.PosInCone.NONE)
				{
					// In the second list, distance is measured from the head bone rather than the
					// eyes bone.
					float distSqr = (corpsePos - eds.enemyController.boneHead.position).sqrMagnitude;
					if (distSqr < minorDistanceSqr)
					{
						minorDistanceSqr = distSqr;
						eds.lastCorpseSeen = otherEDS;
					}
				}
			}
			
			// minorDistanceSqr stays at MaxValue only when no corpse was visible. On a find, the
			// corpse is added to detectedCorpses so it is reported only once.
			if (minorDistanceSqr < float.MaxValue)
			{
				eds.detectedCorpses.Add(eds.lastCorpseSeen.gameObject);
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Records the player as the chase target, sets the playground to ALERT if it is not already,
	/// turns the head with PLAYER_SEEN priority, interrupts the behaviour tree and damps
	/// DetectingPlayer toward 1. A pending hasToSearch is consumed: within 3 units it causes a
	/// Shock, and otherwise a subtitle comment.
	/// </summary>
	private void PlayerDetectedAlert (AI ai, EnemyDataScript.PlayerPerceptionData ppd)
	{
		eds.targetChasePlayer = ppd.player.transform.position;
		eds.lastPointSensed = ppd.player.transform.position;

		ai.WorkingMemory.SetItem<bool>("playerSeen", true);
		ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
		ai.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);

		if (!MonoSingleton<LevelState>.instance.CheckAlertState (eds.playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT)) {
			MonoSingleton<LevelState>.instance.SetPlaygroundAlertState(eds, LevelState.PlaygroundInfo.ALERT_STATE.ALERT);
		}

		eds.lastPlayerDir = ppd.pController.direction;
		eds.lastPlayerDir.Normalize();
		eds.lastPlayerDir *= Mathf.Clamp(ppd.pController.controllerSpeed, 0, 1) * ppd.pController.speed;
		ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

		eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 2.0f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN, false);
		eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);

		eds.animator.SetFloat("DetectingPlayer", 1, 0.5f, Time.deltaTime);

		if (eds.AI.WorkingMemory.GetItem<bool>("hasToSearch")) {
			eds.AI.WorkingMemory.SetItem<bool> ("hasToSearch", false);
			if (ppd.distanceToPlayer < 3.0f) {
				eds.Shock ();
			} else {
				eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_SEARCH_VISION_PLAYER);
			}
		}
	}

	/// <summary>
	/// Position-only form used for noises. With no player controller available, lastPlayerDir is
	/// set to zero, and hasToSearch is left untouched.
	/// </summary>
	private void PlayerDetectedAlert (AI ai, Vector3 pos)
	{
		eds.targetChasePlayer = pos;
		eds.lastPointSensed = pos;
		
		ai.WorkingMemory.SetItem<bool>("playerSeen", true);
		ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
		ai.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);
		
		if (!MonoSingleton<LevelState>.instance.CheckAlertState (eds.playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT)) {
			MonoSingleton<LevelState>.instance.SetPlaygroundAlertState(eds, LevelState.PlaygroundInfo.ALERT_STATE.ALERT);
		}
		
		eds.lastPlayerDir = Vector3.zero;
		ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);
		
		eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 2.0f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN, false);
		eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
		
		eds.animator.SetFloat("DetectingPlayer", 1, 0.5f, Time.deltaTime);
	}
	
	public override void Stop(AI ai)
	{
		base.Stop(ai);
	}
}
