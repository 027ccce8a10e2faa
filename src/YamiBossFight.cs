/*
 * Runs a boss encounter. It keeps the nav points the boss moves between, answers spatial queries
 * about them, and starts and ends the fight. Awake gathers the nav point components under
 * YamiNavPointsGO into a full list and into an elevated subset, which every query reads. Each
 * query clears a list the caller supplies, then fills it using squared-distance filters and the
 * cover tests on YamiNavPoint. The fight-start and last-hit methods drive the YamiController on
 * YamiGO. The last-hit and final-cinematic steps run locally and, in multiplayer, run again on the
 * other clients through Photon RPCs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon;
using UnityEngine;
using DG.Tweening;

public class YamiBossFight : MonoSingleton<YamiBossFight>
{
    [Header("Assignable vars")]
    public GameObject YamiGO;
    public GameObject YamiNavPointsGO;
    public GameObject lastHitPosHighGO;
    public GameObject lastHitPosMidGO;
    public GameObject lastHitPosLowGO;

    /// <summary>
    /// GetFloor uses these as exclusive upper bounds. With the defaults, y = 3 gives floor 0, y = 4
    /// or 7.9 gives floor 1, and y = 8 or above gives floor 2.
    /// </summary>
    public float firstFloorMaxY = 4f;
    public float secondFloorMaxY = 8f;

    [Header("Cine")]
    public GARRINO_Cinematic2 cine4;

    [Header("Others")]
    public YamiController yamiController;
    public List<YamiNavPoint> yamiNavPoints;
    public List<YamiNavPoint> elevatedYamiNavPoints;
    /// <summary>
    /// Holds the low last-hit marker's position with y flattened to 0. Start sets it.
    /// </summary>
    public Vector3 lastHitPosGround;
    
    [Header("Debug")]
    public bool showYamiNavPointsOnPlay = false;

    public PhotonView pView;

    protected override void Awake()
    {
        base.Awake();
        // Falls back to the PhotonView on this object when none is assigned. The last-hit and
        // cinematic RPCs need it.
        if (!pView)
        {
            pView = GetComponent<PhotonView>();
        }
        // Without YamiGO, setup stops here after pausing the editor. yamiController and the nav
        // point lists stay unset, so later queries and fight calls cannot use them.
        if (YamiGO == null)
        {
            Debug.LogError("Yami Game Object is not assigned!!");
            Debug.Break();
            return;
        }
        
        yamiController = YamiGO.GetComponent<YamiController>();
        InitYamiNavPoints();
    }

    // Use this for initialization
    void Start ()
    {
        // Start reads lastHitPosLowGO and cine4 directly, so both must be assigned.
        lastHitPosGround = lastHitPosLowGO.transform.position;
        lastHitPosGround.y = 0f;

        // The final cinematic stays off until DoStartLastCinematic turns it on.
        cine4.enabled = false;
    }
	
    /// <summary>
    /// Reuses the existing lists when present, clearing and refilling them rather than replacing
    /// them.
    /// </summary>
    void InitYamiNavPoints()
    {
        if (yamiNavPoints == null)
        {
            yamiNavPoints = new List<YamiNavPoint>(YamiNavPointsGO.GetComponentsInChildren<YamiNavPoint>());
        }
        else
        {
            yamiNavPoints.Clear();
            yamiNavPoints.AddRange(YamiNavPointsGO.GetComponentsInChildren<YamiNavPoint>());
        }

        // GetComponentsInChildren also returns a component on the parent itself, so any
        // YamiNavPoint on YamiNavPointsGO is dropped from the list.
        yamiNavPoints.Remove(YamiNavPointsGO.GetComponent<YamiNavPoint>());

        if (elevatedYamiNavPoints == null)
            elevatedYamiNavPoints = new List<YamiNavPoint>();
        else
            elevatedYamiNavPoints.Clear();

        for (int i = 0; i < yamiNavPoints.Count; i++)
        {
            // Any point with floor above 0 counts as elevated, whether it is on floor 1 or floor
            // 2.
            if (yamiNavPoints[i].floor > 0)
                elevatedYamiNavPoints.Add(yamiNavPoints[i]);
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public YamiNavPoint GetRandomNavPoint()
    {
        if (yamiNavPoints == null || yamiNavPoints.Count == 0)
        {
            if (GARRINO.IsDebug()) Debug.LogError("Trying to get YamiNavPoint without initializing!");
            return null;
        }
        // The integer overload of Random.Range excludes the upper bound, so every index from 0 to
        // Count-1 can be chosen.
        int randVal = UnityEngine.Random.Range(0, yamiNavPoints.Count);
        return yamiNavPoints[randVal];
    }

    /// <summary>
    /// Copies all points, then removes those farther than maxDist from center. Squared values are
    /// compared, so maxDist is squared first. With maxDist 10 the limit is 100; a point 12 away
    /// (144) is removed, and a point exactly 10 away is kept.
    /// </summary>
    public void GetNavPointsAround(Vector3 center, float maxDist, ref List<YamiNavPoint> navPoints)
    {
        navPoints.Clear();
        navPoints.AddRange(yamiNavPoints);

        maxDist *= maxDist;

        for (int i = 0; i < yamiNavPoints.Count; i++)
        {
            if ((yamiNavPoints[i].transform.position - center).sqrMagnitude > maxDist)
                navPoints.Remove(yamiNavPoints[i]);
        }
    }

    /// <summary>
    /// Applies the same range filter, then keeps only in-range points whose IsCover test against
    /// targetPos passes.
    /// </summary>
    public void GetCoversAround(Vector3 center, float maxDist, Vector3 targetPos, ref List<YamiNavPoint> navPoints)
    {
        navPoints.Clear();
        navPoints.AddRange(yamiNavPoints);

        maxDist *= maxDist;

        for (int i = 0; i < yamiNavPoints.Count; i++)
        {
            if ((yamiNavPoints[i].transform.position - center).sqrMagnitude > maxDist)
            {
                navPoints.Remove(yamiNavPoints[i]);
            }
            else
            {
                if (!yamiNavPoints[i].IsCover(targetPos))
                    navPoints.Remove(yamiNavPoints[i]);
            }
            
        }
    }

    public void GetPartialCoversAround(Vector3 center, float maxDist, Vector3 targetPos, ref List<YamiNavPoint> navPoints, bool frustrumCheck = false)
    {
        navPoints.Clear();
        navPoints.AddRange(yamiNavPoints);

        maxDist *= maxDist;

        for (int i = 0; i < yamiNavPoints.Count; i++)
        {
            if ((yamiNavPoints[i].transform.position - center).sqrMagnitude > maxDist)
            {
                navPoints.Remove(yamiNavPoints[i]);
            }
            else
            {
                // In-range points survive only if IsPartialCover against targetPos holds.
                if (!yamiNavPoints[i].IsPartialCover(targetPos))
                    navPoints.Remove(yamiNavPoints[i]);
            }
        }
    }

    /// <summary>
    /// Filters only elevated points. Range is measured from the player's controller position, and
    /// the whole perception data plus frustrumCheck go to IsPartialCover.
    /// </summary>
    public void GetPartialCoversAroundPlayerHigh(EnemyDataScript.PlayerPerceptionData ppd, float maxDist, ref List<YamiNavPoint> navPoints, bool frustrumCheck = true)
    {
        navPoints.Clear();
        navPoints.AddRange(elevatedYamiNavPoints);

        maxDist *= maxDist;

        for (int i = 0; i < elevatedYamiNavPoints.Count; i++)
        {
            if ((elevatedYamiNavPoints[i].transform.position - ppd.pController.transform.position).sqrMagnitude > maxDist)
            {
                navPoints.Remove(elevatedYamiNavPoints[i]);
            }
            else
            {
                if (!elevatedYamiNavPoints[i].IsPartialCover(ppd, frustrumCheck))
                    navPoints.Remove(elevatedYamiNavPoints[i]);
            }
        }
    }

    /// <summary>
    /// Considers only points within maxDist of center that are also nearer the target than center
    /// is. Beyond 20 units from the target a point needs partial cover. Within 20 units it needs
    /// full cover from one unit above the target. Example: center 50 away (2500); a point 30 away
    /// (900) uses the partial test, and one 15 away (225) uses the full test.
    /// </summary>
    public bool GetPartialTarget(Vector3 center, float maxDist, Vector3 target, ref List<YamiNavPoint> navPoints)
    {
        const float minDistTargetNavPoint = 20f;

        maxDist *= maxDist;
        float distCenterTarget = (target - center).sqrMagnitude;
        float minDistTargetNavPointSqr = minDistTargetNavPoint * minDistTargetNavPoint;
        float distNavPointTarget = 0f;
        YamiNavPoint closerNavPoint = null;

        navPoints.Clear();

        for (int i = 0; i < yamiNavPoints.Count; i++)
        {
            if ((yamiNavPoints[i].transform.position - center).sqrMagnitude < maxDist)
            {
                distNavPointTarget = (yamiNavPoints[i].transform.position - target).sqrMagnitude;
                if (distNavPointTarget < distCenterTarget)
                {
                    if (distNavPointTarget > minDistTargetNavPointSqr)
                    {
                        if (yamiNavPoints[i].IsPartialCover(target))
                            navPoints.Add(yamiNavPoints[i]);
                        else
                        {
                            // Keeps the first far point that failed the partial test. It is
                            // returned alone only when nothing else qualified.
                            if (closerNavPoint == null)
                                closerNavPoint = yamiNavPoints[i];
                        }
                    }
                    else
                    {
                        if (yamiNavPoints[i].IsCover(target + Vector3.up))
                            navPoints.Add(yamiNavPoints[i]);
                    }
                }
            }
        }

        if (navPoints.Count > 0)
            return true;

        if (closerNavPoint != null)
        {
            navPoints.Add(closerNavPoint);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Works like the Vector3 overload but skips center itself and uses leapDistMax as the near/far
    /// split instead of 20.
    /// </summary>
    public bool GetPartialTarget(YamiNavPoint center, float maxDist, Vector3 target, ref List<YamiNavPoint> navPoints)
    {
        maxDist *= maxDist;
        float distCenterTarget = (target - center.transform.position).sqrMagnitude;
        float minDistTargetNavPointSqr = (yamiController.leapDistMax * yamiController.leapDistMax);
        float distNavPointTarget = 0f;
        YamiNavPoint closerNavPoint = null;

        navPoints.Clear();

        // Compares against 1.5 times the squared leap distance. With leapDistMax 10 that is 150,
        // so "far" means more than about 12.25 units away.
        if (distCenterTarget > minDistTargetNavPointSqr * 1.5f) //if it's far away from player
        {
            // Only when no player is seen is there a 50% chance to try an elevated hop first. If
            // the hop succeeds, the list holds just that one point.
            if (yamiController.eds.closestPlayerSeen == null)
            {
                float randChose = UnityEngine.Random.Range(0f, 1f);
                if (randChose > 0.5f)
                {
                    if (LookForNearElevatedYNPs(center, target, ref navPoints))
                        return true;
                }
            }
        }

        for (int i = 0; i < yamiNavPoints.Count; i++)
        {
            if (yamiNavPoints[i] != center)
            {
                if ((yamiNavPoints[i].transform.position - center.transform.position).sqrMagnitude < maxDist)
                {
                    distNavPointTarget = (yamiNavPoints[i].transform.position - target).sqrMagnitude;
                    if (distNavPointTarget < distCenterTarget)
                    {
                        // Once a player is seen, every candidate goes to the full-cover branch,
                        // whatever its distance.
                        if (distNavPointTarget > minDistTargetNavPointSqr && yamiController.eds.closestPlayerSeen == null)
                        {
                            if (yamiNavPoints[i].IsPartialCover(target))
                                navPoints.Add(yamiNavPoints[i]);
                            else
                            {
                                if (closerNavPoint == null)
                                    closerNavPoint = yamiNavPoints[i];
                            }
                        }
                        else
                        {
                            if (yamiNavPoints[i].IsCover(target + Vector3.up))
                                navPoints.Add(yamiNavPoints[i]);
                        }
                    }
                }
            }
        }

        if (navPoints.Count > 0)
            return true;

        if (closerNavPoint != null)
        {
            navPoints.Add(closerNavPoint);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fails at once when center is on floor 0. Otherwise it chooses among the other elevated
    /// points that face the target, are nearer the target than center, and lie within leap range of
    /// center. Of those, it picks the one nearest the target.
    /// </summary>
    bool LookForNearElevatedYNPs(YamiNavPoint center, Vector3 target, ref List<YamiNavPoint> navPoints)
    {
        if (center.floor == 0)
            return false;

        YamiNavPoint npChosen = null;
        float closestDistToCenterNP = float.MaxValue;

        float distNPTarget = (target - center.transform.position).sqrMagnitude;
        for (int i = 0; i < elevatedYamiNavPoints.Count; i++)
        {
            if (elevatedYamiNavPoints[i] != center)
            {
                Vector3 dirTargetNavPoint = (target - elevatedYamiNavPoints[i].transform.position);
                dirTargetNavPoint.y = 0f;
                dirTargetNavPoint.Normalize();
                // The dot product of unit vectors above 0.5 means the point's forward direction is
                // within 60 degrees of the flat direction to the target.
                if (Vector3.Dot(dirTargetNavPoint, elevatedYamiNavPoints[i].transform.forward) > 0.5f)
                {
                    float dist = (elevatedYamiNavPoints[i].transform.position - target).sqrMagnitude;
                    if (dist < distNPTarget)
                    {
                        if (GARRINO.CloserThanDistance(center.transform.position, elevatedYamiNavPoints[i].transform.position, yamiController.leapDistMax))
                        {
                            if (dist < closestDistToCenterNP)
                            {
                                npChosen = elevatedYamiNavPoints[i];
                                closestDistToCenterNP = dist;
                            }
                        }
                    }
                }
            }
        }

        if (npChosen != null)
        {
            navPoints.Add(npChosen);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes each point's squared distance to the player into that point's own sqrDistToPlayer
    /// field, then sorts farthest first.
    /// </summary>
    public YamiNavPoint GetFleePoint(Vector3 playerPos)
    {
        //calculate player distance from each
        for (int i = 0; i < yamiNavPoints.Count; i++)
        {
            yamiNavPoints[i].sqrDistToPlayer = (yamiNavPoints[i].transform.position - playerPos).sqrMagnitude;
        }

        var query = yamiNavPoints.OrderByDescending(o => o.sqrDistToPlayer);

        //return random from six furthest
        return query.ElementAt(UnityEngine.Random.Range(0, 6));
    }

    public int GetFloor(Vector3 pos)
    {
        if (pos.y < firstFloorMaxY)
            return 0;
        if (pos.y < secondFloorMaxY)
            return 1;
        return 2;
    }

    #region Boss Fight status

    /// <summary>
    /// Players are populated before the behaviour tree is enabled. The bossFightStarted flag set
    /// here is what IsBossFightStarted returns.
    /// </summary>
    public void StartBossFight()
    {
        yamiController.eds.PopulatePlayers();
        yamiController.eds.EnableBT();
        yamiController.bossFightStarted = true;
        yamiController.SetWanderPoint(true);

        GameManager.instance.LaunchDialogID("F/21", SubtitleScript.subPriority.YAMIKO_COMMENT, false, false);
    }

    public bool IsBossFightStarted()
    {
        return yamiController.bossFightStarted;
    }

    #endregion

    #region Boss Fight status

    public bool CanLastHit()
    {
        // The last hit becomes available only at exactly three hits and only when the controller
        // also allows a kill.
        return yamiController.numOfHits == 3 && yamiController.CanBeKilled();
    }

    /// <summary>
    /// Runs the effect locally first, then asks the other clients to run it. The RPC name string
    /// must match the method name.
    /// </summary>
    public void OnLastHitExecuted()
    {

        DoOnLastHitExecuted();
        if (GameManager.instance.GetIsMultiplayer())
        {
            pView.RPC("DoOnLastHitExecuted", PhotonTargets.Others);
        }
    }

    [PunRPC]
    public void DoOnLastHitExecuted()
    {
        // Freezes the boss by stopping its behaviour tree, its coroutines and its tweens. Passing
        // false to Kill leaves tweened values where they are instead of completing them.
        YamiGO.GetComponent<YamiController>().eds.DisableBT();
        YamiGO.GetComponent<YamiController>().StopAllCoroutines();
        DOTween.Kill(YamiGO, false);

        if (GameManager.instance.GetIsMultiplayer())
        {
            // In multiplayer, every LastHitTriggerController in the scene is flagged as done on
            // this client.
            LastHitTriggerController[] lhtcaux = FindObjectsOfType<LastHitTriggerController>();
            for (int i = 0; i < lhtcaux.Length; i++)
            {
                lhtcaux[i].lastHitDone = true;
            }
        }
    }

    /// <summary>
    /// Uses the same local-then-RPC pattern as OnLastHitExecuted to enable the cinematic
    /// everywhere.
    /// </summary>
    public void StartLastCinematic()
    {
        DoStartLastCinematic();
        if (GameManager.instance.GetIsMultiplayer())
        {
            pView.RPC("DoStartLastCinematic", PhotonTargets.Others);
        }
    }
    [PunRPC]
    public void DoStartLastCinematic()
    {
        cine4.enabled = true;
    }
    #endregion
}
