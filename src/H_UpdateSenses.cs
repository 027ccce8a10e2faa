/*
 * Runs the per-tick perception update for this enemy. It first resets perception when the enemy
 * must die, is blinded, or no player is alive. Otherwise it refreshes each player's vision state
 * and picks a player seen at notice level or one still being chased. That player's position,
 * direction and speed go into the data script and working memory, and the chase and sixth-sense
 * timers restart. Then it flags close players as heard, handles pending alert, vision and noise
 * events in that order, and rebuilds the cached data and the playerSeen flag.
 */
using System;
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using RAIN.Minds;


[RAINAction]
public class H_UpdateSenses : RAINAction
{
    private EnemyDataScript eds;
    private HikaruController hc;
    
    public H_UpdateSenses()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }

        if (!hc)
        {
            hc = ai.Body.GetComponent<HikaruController>();
        }
    }

    public override ActionResult Execute(AI ai)
    {
        // Dying or blinded enemies drop all perception and stop chasing. The cache is rebuilt
        // afterwards so later reads see the cleared state.
        if(ai.WorkingMemory.GetItem<bool>("hasToDie") || ai.WorkingMemory.GetItem<bool>("blinded"))
        {
            eds.CancelReflexMode();
            eds.StopChase();
            eds.ClearPlayerPerceptionData(false);
            eds.UpdateCachedPlayerPerceptionData();
            return ActionResult.SUCCESS;
        }
        // The same reset applies when no player is alive, so nothing is left to chase.
        if(!eds.IsAnyPlayerAlive())
        {
            eds.CancelReflexMode();
            eds.StopChase();
            eds.ClearPlayerPerceptionData(false);
            eds.UpdateCachedPlayerPerceptionData();
            return ActionResult.SUCCESS;
        }

        // The sight pass that follows rewrites each player's sensed and seen flags for this tick.
        eds.ClearPlayerPerceptionSensed();
        UpdatePlayersInSight();

        // A player in the notice band of the cone is preferred. A player still being chased is the
        // fallback, so a chase continues after sight is lost.
        EnemyDataScript.PlayerPerceptionData sight = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.NOTICE);
        
        EnemyDataScript.PlayerPerceptionData savedPPD = sight;

        EnemyDataScript.PlayerPerceptionData backup = eds.GetClosestPlayerBeingChased();
        if (backup != null || savedPPD != null)
        {
            if(savedPPD == null)
            {
                savedPPD = backup;
            }
            eds.targetChasePlayer = savedPPD.player.transform.position;
            eds.lastPointSensed = savedPPD.player.transform.position;
            ai.WorkingMemory.SetItem<bool>("playerSeen", true);
            ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
            ai.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);
            // The direction is normalised, then scaled by the input speed clamped to 0..1 times
            // the player's speed. For example, input 1.4 clamps to 1, so a speed of 4 gives length
            // 4, while input 0.5 gives 2.
            eds.lastPlayerDir = savedPPD.pController.direction;
            eds.lastPlayerDir.Normalize();
            eds.lastPlayerDir *= Mathf.Clamp(savedPPD.pController.controllerSpeed, 0f, 1f) * savedPPD.pController.speed;
            ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

            // Seeing or chasing a player restarts the chase timer and refills the sixth-sense
            // timer.
            hc.chaseSenseTimer.SetTarget(hc.chaseSenseTime);
            eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 2f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN, false, true);
            eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
            // The animator float eases toward 1 with 0.5 damping while a player is detected, and
            // toward 0 with 1 damping otherwise.
            eds.animator.SetFloat("DetectingPlayer", 1f, .5f, Time.deltaTime);

            hc.sixthSenseTimer = hc.sixthSenseTime;
        }
        else
        {
            // With nobody detected, the chase counter runs down by frame time and stops at zero,
            // and the sixth-sense timer keeps decreasing.
            eds.chaseSensorCounter -= Time.deltaTime;
            if(eds.chaseSensorCounter < 0)
            {
                eds.chaseSensorCounter = 0;
            }
            eds.animator.SetFloat("DetectingPlayer", 0f, 1f, Time.deltaTime);

            hc.sixthSenseTimer -= Time.deltaTime;
        }

        //Noise detection
        for (int i = 0; i < eds.playerPerception.Count; i++)
        {
            EnemyDataScript.PlayerPerceptionData ppd = eds.playerPerception[i];
            // A player counts as heard when alive, not leaping, within 1.5 units vertically and within
            // 0.9 units horizontally.
            if (!ppd.pController.isDead() && !ppd.pController.leaping && 
                Mathf.Abs(eds.transform.position.y - ppd.player.transform.position.y) < 1.5f && 
                GARRINO.CloserThanDistance2D(eds.transform.position, ppd.player.transform.position, .9f))
            {
                // A hit raises a noise event at that player's position and marks the player as
                // sensed. The event is handled further down in this same call.
                eds.event_noise = true;
                eds.eventSoundPos = ppd.player.transform.position;
                ppd.isBeingSensed = true;
            }
        }

        //Actual events
        if (eds.event_alerted)
        {
            // The alert flag is consumed once, and an enemy already on alert ignores it. The
            // blackboard's alert type decides between chasing its shared alert position and
            // setting the search flag.
            eds.event_alerted = false;
            if(eds.attentionDegree != EnemyDataScript.AttentionDegrees.ALERT)
            {
                eds.AlertEvent(false, false);
                if(MonoSingleton<aiBlackboard>.instance.getAlertType())
                {
                    eds.targetChasePlayer = MonoSingleton<aiBlackboard>.instance.getAlertPos();
                }
                else
                {
                    ai.WorkingMemory.SetItem<bool>("hasToSearch", true);
                }
            }
        }

        if (eds.event_vision)
        {
            eds.event_vision = false;
            // A vision event is handled only when no player is seen or the enemy is not on alert.
            if(eds.closestPlayerSeen == null || eds.attentionDegree != EnemyDataScript.AttentionDegrees.ALERT)
            {
                // On alert, the event position becomes the chase target with no known player
                // direction, and a pending search is cancelled with a shock reaction.
                if(eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
                {
                    eds.targetChasePlayer = eds.eventVisionPos;
                    eds.lastPointSensed = eds.eventVisionPos;
                    ai.WorkingMemory.SetItem<bool>("playerSeen", true);
                    ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);

                    ai.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);
                    eds.lastPlayerDir = Vector3.zero;
                    ai.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);
                    
                    eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 2f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN, false, false);
                    eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
                    eds.animator.SetFloat("DetectingPlayer", 1f, .5f, Time.deltaTime);
                    if(eds.AI.WorkingMemory.GetItem<bool>("hasToSearch"))
                    {
                        eds.AI.WorkingMemory.SetItem<bool>("hasToSearch", false);
                        eds.Shock();
                    }
                }
                else
                {
                    // Below alert the point is only suspected. It is marked as heard, the nearest
                    // light sphere is sent 1.5 units above it, and the head looks there at suspect
                    // priority.
                    eds.lastPointSensed = eds.eventVisionPos;
                    ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
                    eds.isSoundHeard = true;

                    LightSphereInstantiator lightSphereController = hc.GetClosestLightSphere(eds.lastPointSensed);
                    if (lightSphereController != null)
                    {
                        lightSphereController.SetLightTarget(eds.lastPointSensed + Vector3.up * 1.5f, 3f);
                    }

                    eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 2f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT, true, false);

                }
            }
        }

        if (eds.event_noise)
        {
            eds.event_noise = false;
            // A noise event uses the closest living player's position as both the chase target and
            // the last sensed point.
            if(eds.closestPlayerAlive != null)
            {
                eds.targetChasePlayer = eds.closestPlayerAlive.player.transform.position;
                eds.lastPointSensed = eds.closestPlayerAlive.player.transform.position;
                ai.WorkingMemory.SetItem<bool>("playerSeen", true);
                ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);

                ai.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);
                eds.enemyHeadController.SetLookTarget(eds.lastPointSensed, true, 2f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.PLAYER_SEEN, false, true);
                eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
            }
        }

        eds.UpdateCachedPlayerPerceptionData();
        // playerSeen is rewritten from the cached closest seen player, so it can override the true
        // values set above.
        ai.WorkingMemory.SetItem<bool>("playerSeen", eds.closestPlayerSeen != null);
        return ActionResult.SUCCESS;
    }

    /// <summary>
    /// Classifies each living, non-leaping player by vision cone band, using a sight point 0.5
    /// units above the feet when crouching and 1 unit otherwise. ALERT marks the player seen,
    /// sensed and chased. Any other band except NONE marks the player sensed only, and NONE clears
    /// both flags.
    /// </summary>
    private void UpdatePlayersInSight()
    {
        for (int i = 0; i < eds.playerPerception.Count; i++)
        {
            EnemyDataScript.PlayerPerceptionData ppd = eds.playerPerception[i];
            // Dead or leaping players are cleared and skipped, and their chased flag is left as it
            // was.
            if(ppd.pController.isDead() || ppd.pController.leaping)
            {
                ppd.isBeingSensed         = false;
                ppd.isBeingSeen           = false;
                ppd.positionInVisionCone  = EnemyDataScript.PosInCone.NONE;
                continue;
            }

            Vector3 pPos = ppd.player.transform.position;
            if (ppd.pController.IsCrouching())
            {
                pPos += Vector3.up * .5f;
            }
            else
            {
                pPos += Vector3.up * 1f;
            }

            float vision = eds.CalculateVisionFactorOfPlayer(ppd);
            ppd.positionInVisionCone = eds.CheckPosInSight(pPos, true, vision, ppd.player);

            if (ppd.positionInVisionCone == EnemyDataScript.PosInCone.ALERT)
            {
                ppd.isBeingSensed = true;
                ppd.isBeingSeen = true;
                ppd.isBeingChased = true;
            }
            else if (ppd.positionInVisionCone != EnemyDataScript.PosInCone.NONE)
            {
                ppd.isBeingSeen = false;
                ppd.isBeingSensed = true;
            }
            else
            {
                ppd.isBeingSeen = false;
                ppd.isBeingSensed = false;
            }
            
            // A chase holds while the player is sensed, or while the chase counter is above zero
            // and the player is under 5 units away. Holding it marks the player seen and refills
            // the counter to its full count.
            if (ppd.isBeingChased)
            {
                if (ppd.isBeingSensed || (eds.chaseSensorCounter > 0 && ppd.distanceToPlayer < 5f))
                {
                    ppd.isBeingChased = true;
                    ppd.isBeingSeen = true;
                    eds.chaseSensorCounter = eds.chaseSensorCount;
                }
                else
                {
                    ppd.isBeingChased = false;
                }
            }
            
            

            if (hc.debugEnabled)
            {
                // DEBUG
                if (ppd.positionInVisionCone == EnemyDataScript.PosInCone.NOTICE)
                {
                    Debug.DrawLine(hc.boneEyes.position, pPos, Color.white);
                }
                else if (ppd.positionInVisionCone == EnemyDataScript.PosInCone.SUSPECT)
                {
                    Debug.DrawLine(hc.boneEyes.position, pPos, Color.yellow);
                }
                else if (ppd.positionInVisionCone == EnemyDataScript.PosInCone.ALERT)
                {
                    Debug.DrawLine(hc.boneEyes.position, pPos, Color.red);
                }
                else
                {
                    Debug.DrawLine(hc.boneEyes.position, pPos, Color.black);
                }
            }
        }
        // The counter falls by frame time. When it drops below zero it is clamped to zero and the
        // chased perception is cleared.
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

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
