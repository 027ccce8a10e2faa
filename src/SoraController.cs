/*
 * Boss variant of the archer enemy that stays in place, aims a sniper laser from its current leap
 * point and teleports between leap points. Each managed update runs its own perception pass, which
 * sets per-player cone and chase flags, steps the attention degree between NORMAL, CAUTION and
 * ALERT with three timers, then writes results to the RAIN working memory. After that the aim
 * target is refreshed from the closest living player unless a vision event has pinned it. Its
 * behaviour tree stays disabled until SoraBossFightManager starts the fight, and in multiplayer
 * non-masters only animate the laser and replay leaps received by RPC.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using RAIN.Navigation;
using RAIN.Navigation.Graph;

public class SoraController : ArcherController
{
    [Header("Fight Process ====================")]
    public bool bossFightStarted;

    [Header("Perception")]
    Vector3 sixthSensePos = new Vector3();
    public float sixthSensePlayerDetected = 0f;

    [Header("AttentionDegree")]
    public float alertTimer;
    /// <summary>
    /// While ALERT, alertTimer is refilled to this whenever a player is noticed or chased and
    /// otherwise drains by frame time; below zero the degree falls to NORMAL, so with 3 Sora stays
    /// alert for three seconds after losing everyone.
    /// </summary>
    public float alertTime = 3f;
    [Header("AttentionDegree")]
    public float cautionTimer;
    /// <summary>
    /// cautionTimer counts up while a player sits in the notice cone during CAUTION and escalates
    /// to ALERT once it exceeds this; with no one noticed it counts down, and below zero the degree
    /// returns to NORMAL.
    /// </summary>
    public float cautionTime = 1f;
    [Header("AttentionDegree")]
    public float normalTimer;
    /// <summary>
    /// normalTimer counts up while a player is noticed during NORMAL and moves to CAUTION once it
    /// exceeds this, e.g. more than 2 seconds of accumulated notice; otherwise it decays but stops
    /// at zero.
    /// </summary>
    public float normalTime = 2f;

    [Header("Sora Leap Points")]
    public SoraLeapPoint currentSLP;
    public bool leaping;
    private SoraFX soraFX;

    List<string> tags;

    [Header("Debug")]
    public bool debugMode = false;

    #region Init Behaviours
    public override void AwakeManually()
    {
        base.AwakeManually();
    }

    public override void StartManually()
    {
        base.StartManually();

        // Needs the SoraBossFightManager singleton to exist already; its first leap point is where
        // aiming and leaps start from.
        currentSLP = MonoSingleton<SoraBossFightManager>.instance.fistSLP;
        soraFX = this.GetComponent<SoraFX>();

        tags = new List<string>();
        tags.Add("b");

        eds.DisableBT();//the fight doesn't begin in the first room
        eds.enemyType = Constants.EnemyTypes.Sora;
    }

    //INIT AND RESET
    public void Reset()
    {
        // Before the fight starts there is nothing to restore, so Sora keeps her pose and state.
        if (!bossFightStarted)
        {
            return;
        }

        //move sora back to her starting spot
        this.transform.position = new Vector3(-5.218f, 12.536f, 41.772f);
        this.transform.rotation = Quaternion.Euler(0f, 176.3398f, 0f);

        Init();
    }

    public override void Init()
    {
        //base init in a generic level
        base.Init();
        // Stops a leap coroutine still in progress, which is why leaping is cleared just below.
        base.StopAllCoroutines();

        if (eds.closestPlayerAlive != null)
        {
            sixthSensePlayerDetected = 0f;
        }

        currentSLP = MonoSingleton<SoraBossFightManager>.instance.fistSLP;
        leaping = false;

        normalTimer = cautionTimer = alertTimer = 0f;

        //specialized archer sora data
        maxAttackDist = 45;//since we know now the position...we can do a shot anywhere!
        sniperLaser_Mesh.alertRadius = 3.0f;
        sniperLaser_Mesh.suspectRadius = 4.0f;
        isAiming = true;//force equal all In and Out
        animator.SetInteger("Aim", 1);//notice the enemy of its aiming
        // Must come after currentSLP is set above, because the default aim ray is built from that
        // leap point's forward.
        SetDefaultAimPoint();

        // A zero sakkakuPos is the signal that no vision event is pending, letting
        // BTSpecificUpdate steer ArcherTarget again.
        eds.AI.WorkingMemory.SetItem<Vector3>("ArcherTarget", sixthSensePos);
        eds.AI.WorkingMemory.SetItem<Vector3>("sakkakuPos", Vector3.zero);
         
        //the behaviour tree stays off until the fight starts
       if(!bossFightStarted){
            eds.DisableBT();
        }
    }

    public override void InitWeapon()
    {
        base.InitWeapon();
        isAiming = true;//just to avoid weirdness when resetting sora
    }

    #endregion

    #region Overriden Manager Behaviour
    public override bool UpdateManually()
    {
        if (!base.UpdateManually())
        {
            return false;
        }

        // Senses run first so a vision event handled there can set sakkakuPos before
        // BTSpecificUpdate decides whether to overwrite ArcherTarget.
        UpdateSensesSora();
        BTSpecificUpdate();

        return true;
    }

    private void BTSpecificUpdate()
    {
        // While sakkakuPos is zero the target follows the closest living player's chest every
        // frame; once a vision event stores a position, ArcherTarget keeps its last value until
        // sakkakuPos is zeroed again, as Init does.
        if (eds.AI.WorkingMemory.GetItem<Vector3>("sakkakuPos") == Vector3.zero)
        {
            SetSixthSensePos();
            eds.AI.WorkingMemory.SetItem<Vector3>("ArcherTarget", sixthSensePos);
        }
    }

    void Update()
    {
        if (!GARRINO.IsDebug())
        {
            return;
        }

        if (!debugMode)
        {
            return;
        }

        GARRINO.DebugPos(sixthSensePos, Color.yellow);
    }

    void UpdateSensesSora()
    {
        // A dying or blinded Sora drops all perception and chase state and skips the rest,
        // including the attention timers.
        if (eds.AI.WorkingMemory.GetItem<bool>("hasToDie") || eds.AI.WorkingMemory.GetItem<bool>("blinded"))
        {
            eds.CancelReflexMode();
            eds.StopChase();
            eds.ClearPlayerPerceptionData(true);
            eds.UpdateCachedPlayerPerceptionData();
            return;
        }
        else if (!eds.IsAnyPlayerAlive())
        {
            eds.CancelReflexMode();
            eds.StopChase();
            eds.ClearPlayerPerceptionData(true);
            eds.UpdateCachedPlayerPerceptionData();//but DON'T REMOVE

            //playerKilledInvestigation if necessary => any multi player could kill a player (also mine!), and I can't update the enemy, so until this point thare might be
            //a pending enemy investigation if I'm a non-master in multi
            //now in the kill event, the masters sync the rest
            if (eds.event_playerKilled)
            {
                eds.EventPlayerDead();
            }

            return;
        }

        eds.ClearPlayerPerceptionSensed();

        UpdatePlayersInSight();

        EnemyDataScript.PlayerPerceptionData playerWithAlert = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.ALERT);
        EnemyDataScript.PlayerPerceptionData playerWithSuspect = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.SUSPECT);
        EnemyDataScript.PlayerPerceptionData playerWithNotice = eds.GetClosestPlayerInCone(EnemyDataScript.PosInCone.NOTICE);


        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
        {
            EnemyDataScript.PlayerPerceptionData chasedPlayer = eds.GetClosestPlayerBeingChased();

            // A chased player with nobody in the notice cone still refreshes the last sensed point
            // and direction, so the chase keeps ALERT alive.
            if (chasedPlayer != null || playerWithNotice != null)
            {
                if (playerWithNotice == null)
                    playerWithNotice = chasedPlayer;

                eds.lastPointSensed = playerWithNotice.player.transform.position;

                eds.lastPlayerDir = playerWithNotice.pController.direction;
                eds.lastPlayerDir.Normalize();
                // Direction is rescaled to an estimated velocity: e.g. controllerSpeed 1.4 clamps
                // to 1 and with speed 4 gives a length of 4, while controllerSpeed 0.5 gives 2.
                eds.lastPlayerDir *= Mathf.Clamp(playerWithNotice.pController.controllerSpeed, 0f, 1f) * playerWithNotice.pController.speed;
                eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);

                alertTimer = alertTime;//full point to the alert timer
            }
            else
            {
                alertTimer -= Time.deltaTime;
                if (alertTimer < 0)
                {
                    alertTimer = 0;
                    eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.NORMAL);
                }
            }
        }
        else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION)
        {
            // In CAUTION the alert cone escalates at once; a player only in the notice cone must
            // stay long enough for cautionTimer to pass cautionTime.
            if (playerWithAlert != null)
            {
                eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.ALERT);
                eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
            }
            else if (playerWithNotice != null)
            {
                eds.lastPointSensed = playerWithNotice.player.transform.position;
                cautionTimer += Time.deltaTime;
                if (cautionTimer > cautionTime)
                {
                    cautionTimer = 0f;
                    eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.ALERT);
                    eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
                }
            }
            else
            {
                // When cautionTimer is 0, as after Init, one frame without a noticed player
                // already returns to NORMAL.
                cautionTimer -= Time.deltaTime;
                if (cautionTimer < 0)
                {
                    cautionTimer = 0f;
                    eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.NORMAL);
                }
            }
        }
        else
        {
            // NORMAL: the alert cone goes straight to ALERT, the suspect cone to CAUTION, and the
            // notice cone only builds normalTimer.
            if (playerWithAlert != null)
            {
                eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.ALERT);
                eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
            }
            else if (playerWithSuspect != null)
            {
                eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.CAUTION);
                eds.InterruptBT(EnemyDataScript.InterruptionTypes.CAUTION);
            }
            else if (playerWithNotice != null)
            {
                //Hay Persona minima!? ==> Empezar a recargar el timer NORMAL
                eds.lastPointSensed = playerWithNotice.player.transform.position;

                normalTimer += Time.deltaTime;
                if (normalTimer > normalTime)
                {
                    normalTimer = 0f;
                    eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.CAUTION);
                    eds.InterruptBT(EnemyDataScript.InterruptionTypes.CAUTION);
                }
            }
            else
            {
                normalTimer -= Time.deltaTime;
                if (normalTimer < 0)
                {
                    normalTimer = 0;
                }
            }
        }
        //END TIMERS WORK!! (only of attention degree)

        //events
        if (eds.event_vision)
        {
            // The flag is consumed here so the event is handled once; storing its position in
            // sakkakuPos also freezes ArcherTarget against BTSpecificUpdate.
            eds.event_vision = false;
            eds.AI.WorkingMemory.SetItem<Vector3>("sakkakuPos", eds.eventVisionPos);
            eds.InterruptBT(EnemyDataScript.InterruptionTypes.ALERT);
        }

        if (eds.event_playerKilled)
        {
            eds.EventPlayerDead();
        }

        eds.UpdateCachedPlayerPerceptionData();

        //update de Blackboard RAIN
        eds.AI.WorkingMemory.SetItem<bool>("playerSeen", eds.closestPlayerSeen == null ? false : true);
        eds.AI.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
        eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.lastPointSensed);
        eds.AI.WorkingMemory.SetItem<Vector3>("lastPlayerDir", eds.lastPlayerDir);
    }

    void UpdatePlayersInSight()
    {
        for (int i = 0; i < eds.playerPerception.Count; i++)
        {
            EnemyDataScript.PlayerPerceptionData currPlayerData = eds.playerPerception[i];

            // Dead or leaping players become invisible; isBeingChased is left as it was.
            if (currPlayerData.pController.isDead() || currPlayerData.pController.leaping)
            {
                currPlayerData.isBeingSensed = false;
                currPlayerData.isBeingSeen = false;
                currPlayerData.positionInVisionCone = EnemyDataScript.PosInCone.NONE;
                continue;
            }

            // Vision is tested at chest height: 0.5 above the player's position when crouching, 1
            // otherwise.
            Vector3 chestPos = currPlayerData.player.transform.position;
            if (currPlayerData.pController.IsCrouching())
                chestPos = chestPos + Vector3.up * 0.5f;
            else
                chestPos = chestPos + Vector3.up * 1f;

            //visionFactor setion for player data
            float visionFactorOfPlayer = eds.CalculateVisionFactorOfPlayer(currPlayerData);

            currPlayerData.positionInVisionCone = eds.CheckPosInSight(chestPos, true, visionFactorOfPlayer, currPlayerData.player);

            if (eds.IsArcher())
            {
                // The sniper laser check can only raise the result: the larger of the two
                // PosInCone values in enum order is kept.
                EnemyDataScript.PosInCone ret = (eds.enemyController as ArcherController).CheckPosInSniperSight(chestPos, visionFactorOfPlayer);
                if (ret > currPlayerData.positionInVisionCone)
                {
                    currPlayerData.positionInVisionCone = ret;
                }
            }

            if (currPlayerData.positionInVisionCone == EnemyDataScript.PosInCone.ALERT)
            {
                currPlayerData.isBeingSensed = true;
                currPlayerData.isBeingSeen = true;

                currPlayerData.isBeingChased = true;
            }
            else if (currPlayerData.positionInVisionCone != EnemyDataScript.PosInCone.NONE) //inside either notice or suspect
            {
                // While ALERT, even a notice or suspect hit counts as seen and chased; otherwise
                // it is only sensed.
                if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
                {
                    currPlayerData.isBeingSensed = true;
                    currPlayerData.isBeingSeen = true;

                    currPlayerData.isBeingChased = true;
                }
                else
                {//normal
                    currPlayerData.isBeingSeen = false;
                    currPlayerData.isBeingSensed = true;
                }
            }
            else
            {
                currPlayerData.isBeingSeen = false;
                currPlayerData.isBeingSensed = false;
            }

            //complete the redetections
            if (currPlayerData.isBeingChased)
            {

                // A chased player stays seen, and so can be shot, when sensed this frame or when
                // chaseSensorCounter is positive and they are under 5 units away.
                if (currPlayerData.isBeingSensed || (eds.chaseSensorCounter > 0.0f && currPlayerData.distanceToPlayer < 5.0f))
                {
                    currPlayerData.isBeingChased = true;
                    currPlayerData.isBeingSeen = true;//this way he also can shoot
                }
            }
        }
    }

    //---------------------------------
    // LateUpdate
    //---------------------------------
    public override void LateUpdateManually()
    {
        if (eds.isDead || !eds.enabled)
        {
            return;
        }

        // Cinematics and leaps force aiming off before either path, so on non-masters the laser
        // below is disabled too.
        if (MonoSingleton<GameManager>.instance.gameCinematic || leaping)
        {
            isAiming = false;
        }

        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            LateUpdateManuallyNonMasters();
            return;
        }

        base.LateUpdateManually();
    }

    public void LateUpdateManuallyNonMasters()
    {
        // Reads as (isAiming && doAimTLookAt) || shooting. Each frame aimT moves a fraction
        // deltaTime × sniperLaserLerpSpeed toward the attack pivot or back to its parent; e.g.
        // speed 10 at 60 fps closes about a sixth of the remaining angle.
        if (isAiming && doAimTLookAt || sniperLaser_Mesh.shooting)
        {
            aimT.rotation = Quaternion.Lerp(aimT.rotation, attackPivot.rotation, Time.deltaTime * sniperLaserLerpSpeed);
        }
        else
        {
            aimT.rotation = Quaternion.Lerp(aimT.rotation, aimT.parent.rotation, Time.deltaTime * sniperLaserLerpSpeed);
        }

        sniperLaser_Mesh.SetEnabled(isAiming);
        sniperLaser_Mesh.UpdateLaser(aimT);
    }

    public override void UpdateSpeed()
    {
        //None needed, sora now is a little motionless
    }
    #endregion

    #region Archer Overriden Behaviour
    void SetSixthSensePos()
    {
        if (eds.closestPlayerAlive == null)
        {
            SetDefaultAimPoint();
            return;
        }

        sixthSensePos = eds.closestPlayerAlive.pController.boneChest.position;
        if(sixthSensePos==Vector3.zero){//empty position => default
            SetDefaultAimPoint();
        }
    }

    //raycast forward and down from the current leap point to obtain the default target
    void SetDefaultAimPoint()
    {
        // Forward scaled by 2.5 minus up gives a ray about 21.8 degrees below forward when forward
        // is level, e.g. forward (0,0,1) yields (0,-1,2.5), normalized to about (0,-0.37,0.93).
        Vector3 dir = (((currentSLP.transform.forward * 2.5f) - Vector3.up).normalized);

        RaycastHit aimPoint;
        if (Physics.Raycast(boneChest.position, dir, out aimPoint, 60f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
        {
            sixthSensePos = aimPoint.point;
        }
        else
        {//paca no llega el raycast...puntito virtual muy lejos
            sixthSensePos = boneChest.position + (dir * 60);
        }
    }

    public override void OnBTDisabled()
    {
        base.OnBTDisabled();
        sniperLaser_Mesh.ForceDisable(0.5f);
    }

    public bool IsAtSLP(SoraLeapPoint slp)
    {
        return currentSLP == slp;
    }

    public void LeapToSLP(SoraLeapPoint slp)
    {
        if (!eds.BTEnabled)
        {//confused?!...not now
            return;
        }

        soraFX.LeapOrigin = boneChest;
        soraFX.LeapEnd = slp.leapEndPos;

        // currentSLP is updated before the coroutine starts because the coroutine teleports to it
        // when the leap ends.
        currentSLP = slp;

        MarkEnemy(false);
        StartCoroutine(SoraLeapCoroutine(0.5f));

        if (MonoSingleton<GameManager>.instance.MultiAndMaster())
        {
            // Receivers get the world positions of the origin and end transforms rather than the
            // leap point itself.
            pView.RPC("LeapToSLPRPC", PhotonTargets.Others, soraFX.LeapOrigin.position, soraFX.LeapEnd.position);
        }
    }

    [PunRPC]
    public void LeapToSLPRPC(Vector3 oPos, Vector3 sPos)
    {
        // currentSLP is not changed here, so the final teleport in the coroutine uses whichever
        // leap point this client already holds.
        soraFX.LeapOrigin.position = oPos;
        soraFX.LeapEnd.position = sPos;

        StartCoroutine(SoraLeapCoroutine(0.5f));
    }

    /// <summary>
    /// Timeline: aiming off and laser forced off for 0.8 s while shining, then the leap effect for
    /// leapTime, e.g. 0.8 + 0.5 = 1.3 s in total before Sora is placed on the new leap point and
    /// aiming resumes.
    /// </summary>
    IEnumerator SoraLeapCoroutine(float leapTime)
    {
        isAiming = false;
        DestroyLightArrow();
        soraFX.StartShine();
        leaping = true;
        sniperLaser_Mesh.ForceDisable(0.8f);
        yield return new WaitForSeconds(0.8f);
        soraFX.doLeap(leapTime);
        yield return new WaitForSeconds(leapTime);
        soraFX.StopShine();

        //move to the new leap point
        this.transform.position = currentSLP.transform.position;
        this.transform.rotation = currentSLP.transform.rotation;
        eulerCheto = this.transform.rotation.eulerAngles;

        leaping = false;
        isAiming = true;
        CreateLightArrow();

        if (eds.closestPlayerAlive != null)
        {
            sixthSensePlayerDetected = 0f;
        }
        // aimT's local rotation is zeroed so aiming starts from the new pose, facing along its
        // parent.
        aimT.localRotation = Quaternion.identity;

        //navigator reset
        List<RAINNavigationGraph> graphs = NavigationManager.Instance.GraphsForPoint(this.transform.position, 5.0f, NavigationManager.GraphType.Static, tags, null);
        // Takes the first static graph within 5 units that matches the tag list; if none is found
        // the navigator keeps its previous graph.
        if (graphs.Count > 0)
        {
            eds.AI.Navigator.CurrentGraph = graphs[0];
        }
    }
    #endregion
}
