/*
 * Drives Yami's wander phase one hop at a time. While any player is sensed, it holds in RUNNING;
 * otherwise it makes sure a wander target exists. If a target already exists but she is neither
 * covered nor leaping, it queues a direct leap to her current nav point. Reaching the target ends
 * wandering: a look-around wait is set, the target is cleared, the look radius shrinks, she
 * becomes visible and the defeat objective is shown. Otherwise the next nav point toward the
 * target is chosen and pathed to.
 */
using RAIN.Core;
using RAIN.Action;
using System.Collections.Generic;
using UnityEngine;

using static Constants;
using DG.Tweening;

[RAINAction()]
public class Y_SelectWanderPoint : RAINAction
{
    private YamiController yc;
    private List<YamiNavPoint> navPoints;

    public Y_SelectWanderPoint()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!yc)
        {
            yc = ai.WorkingMemory.GetItem<YamiController>("yc");
        }
        if (navPoints == null)
        {
            navPoints = new List<YamiNavPoint>();
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {

        if (yc.eds.IsAnyPlayerSensed() != null)
        {
            return RAINAction.ActionResult.RUNNING;
        }

        // SetWanderPoint runs only when no target is set, and the stuck check below runs only when
        // one already existed.
        if (yc.wanderNavTarget == null)
        {
            yc.SetWanderPoint();
        }
        else
        {
            if (!yc.covered && !yc.leaping)
            {
                if (yc.printYamiMessages)
                {
                    Debug.Log("Y_SelectWanderPoint: Yami stuck. Making her leap directly to currentNavPoint");
                }
                yc.eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", yc.currentNavPoint.transform.position);
                yc.eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
                yc.eds.AI.WorkingMemory.SetItem<bool>("moveToNext", false);
                yc.eds.AI.WorkingMemory.SetItem<bool>("leapMid", false);
                yc.eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
                return RAINAction.ActionResult.SUCCESS;
            }
        }

        if (yc.currentNavPoint == yc.wanderNavTarget) // END WANDER STATE AND TRANSITION TO HUNT STATE
        {
            // The wait shrinks with hits: a roll of 5 seconds becomes 4 at one hit and 3 at two,
            // while other hit counts keep the full roll. The head then looks at wanderLookTarget
            // for 80% of that wait.
            float waitTime = Random.Range(yc.wanderLTTimeMin, yc.wanderLTTimeMax);
            if (yc.numOfHits == 1)
            {
                waitTime *= 0.8f;
            }
            else if (yc.numOfHits == 2)
            {
                waitTime *= 0.6f;
            }
            yc.eds.enemyHeadController.SetLookTarget(yc.wanderLookTarget, true,(waitTime*0.8f), true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT);
            
            yc.eds.AI.WorkingMemory.SetItem<float>("wanderWait", waitTime);
            yc.eds.AI.WorkingMemory.SetItem<bool>("leapFirst", false);
            yc.eds.AI.WorkingMemory.SetItem<bool>("moveToNext", false);
            yc.eds.AI.WorkingMemory.SetItem<bool>("leapMid", false);
            yc.eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);

            yc.wanderNavTarget = null;
            yc.wanderLookTarget = Vector3.zero;
            // Each finished wander multiplies wanderLTCurrentRadius by 0.75, so 8 becomes 6.
            yc.wanderLTCurrentRadius *= 0.75f;

            yc.YamiCommentSubtitle(Constants.SuspectTriggerTypes.YAMI_WANDER);
            yc.SetStateToVisible();

            MonoSingleton<ObjectiveManager>.instance.SetObjective(ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI, yc.boneChest);
            MonoSingleton<ObjectiveManager>.instance.ShowObjectiveUIs();

            return RAINAction.ActionResult.SUCCESS;
        }
        else
        {
            YamiNavPoint chosenTarget;
            // A target within 15 units on the 2D check is taken directly. Farther away,
            // intermediate points within 20 units are requested, and the target itself is used
            // when none come back.
            if (GARRINO.CloserThanDistance2D(yc.currentNavPoint.transform.position, yc.wanderNavTarget.transform.position, 15))
            {
                chosenTarget = yc.wanderNavTarget;
            }
            else
            {
                if (yc.covered)
                {
                    // Covered passes the current nav point; uncovered passes Yami's actual
                    // transform position.
                    MonoSingleton<YamiBossFight>.instance.GetPartialTarget(yc.currentNavPoint, 20f, yc.wanderNavTarget.transform.position, ref navPoints);
                }
                else
                {
                    MonoSingleton<YamiBossFight>.instance.GetPartialTarget(yc.transform.position, 20f, yc.wanderNavTarget.transform.position, ref navPoints);
                }
                if (navPoints.Count == 0)
                {
                    chosenTarget = yc.wanderNavTarget;
                }
                else
                {
                    chosenTarget = navPoints[Random.Range(0, navPoints.Count)];
                }
            }
            // Intermediate hops wait 1 to 2 seconds.
            yc.eds.AI.WorkingMemory.SetItem<float>("wanderWait", Random.Range(1f, 2f));
            // At one hit, the true flag is a coin flip here, against 75% when hunting; at two or
            // more hits, it is always set.
            if (yc.numOfHits == 0)
            {
                yc.SetPathToNavPoint(chosenTarget);
            }
            else if (yc.numOfHits == 1)
            {
                if (Random.Range(0f, 1f) > 0.5f)
                {
                    yc.SetPathToNavPoint(chosenTarget);
                }
                else
                {
                    yc.SetPathToNavPoint(chosenTarget, true);
                }
            }
            else
            {
                yc.SetPathToNavPoint(chosenTarget, true);
            }
            yc.SetCurrentNavPoint(chosenTarget);
            return RAINAction.ActionResult.SUCCESS;
        }
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
