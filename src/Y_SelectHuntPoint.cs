/*
 * Chooses the next nav point for the hunting Yami. It asks the YamiBossFight singleton for
 * candidate points around her current nav point, aimed at huntLookTarget, and drops unsuitable
 * ones. It then picks a random survivor, paths to it and makes it current, refilling hunt
 * patience. When nothing survives, patience drains and, if she is neither covered nor leaping,
 * working memory is set up for a direct leap back to her current nav point.
 */
using RAIN.Core;
using RAIN.Action;
using System.Collections.Generic;
using UnityEngine;

[RAINAction()]
public class Y_SelectHuntPoint : RAINAction
{

    private EnemyDataScript eds;
    private YamiController yc;
    private List<YamiNavPoint> aux_v;
    

    public Y_SelectHuntPoint()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
        if (!yc)
        {
            yc = ai.WorkingMemory.GetItem<YamiController>("yc");
        }
        if (aux_v == null)
        {
            aux_v = new List<YamiNavPoint>();
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        // Within 20 units of the look target, the radius is 20 with no minimum. Farther away, it
        // becomes 30 with a 10-unit minimum, so at 25 units away, candidates within 10 units of
        // Yami are also dropped.
        float maxHuntRadius = 20f;
        float minHuntRadius = 0f;
        if (!GARRINO.CloserThanDistance(yc.transform.position, yc.huntLookTarget, maxHuntRadius))
        {
            maxHuntRadius = 30;
            minHuntRadius = 10;
        }
        // When covered, the nav point itself is passed; otherwise only its position.
        if (yc.covered)
        {
            MonoSingleton<YamiBossFight>.instance.GetPartialTarget(yc.currentNavPoint, maxHuntRadius, yc.huntLookTarget, ref yc.huntNavPoints);
        }
        else
        {
            MonoSingleton<YamiBossFight>.instance.GetPartialTarget(yc.currentNavPoint.transform.position, maxHuntRadius, yc.huntLookTarget, ref yc.huntNavPoints);
        }

        // Candidates within 3 units of any entry in yppds are always dropped.
        DiscardYNPs(3f, minHuntRadius);
        
        yc.numOfHuntPoints = yc.huntNavPoints.Count;
        if (yc.huntNavPoints.Count > 0)
        {
            yc.huntPatienceTimer = yc.huntPatienceTime;
            // Random.Range with int bounds excludes the upper bound, so each index of the list can
            // be chosen.
            YamiNavPoint chosenTarget = yc.huntNavPoints[Random.Range(0, yc.huntNavPoints.Count)];
            
            // More hits make the true flag on SetPathToNavPoint likelier: never at 0 hits, a 75%
            // chance at 1 hit, always at 2 or more.
            if (yc.numOfHits == 0)
            {
                yc.SetPathToNavPoint(chosenTarget);
            }else if (yc.numOfHits == 1)
            {
                if (Random.Range(0f, 1f) > 0.75f)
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
        else
        {
            // Each empty search removes 0.5 from the patience timer, which is kept from going
            // below 0.
            yc.huntPatienceTimer -= 0.5f;
            yc.huntPatienceTimer = Mathf.Clamp(yc.huntPatienceTimer, 0f, yc.huntPatienceTimer);

            if (!yc.covered && !yc.leaping)
            {
                if (yc.printYamiMessages)
                {
                    Debug.Log("Y_SelectHuntPoint: Yami stuck. Making her leap directly to currentNavPoint");
                }
                // The leap is queued in the EnemyDataScript's AI memory with leapFirst true and
                // moveToNext, leapMid and leapLast false.
                eds.AI.WorkingMemory.SetItem<Vector3>("leapPos", yc.currentNavPoint.transform.position);
                eds.AI.WorkingMemory.SetItem<bool>("leapFirst", true);
                eds.AI.WorkingMemory.SetItem<bool>("moveToNext", false);
                eds.AI.WorkingMemory.SetItem<bool>("leapMid", false);
                eds.AI.WorkingMemory.SetItem<bool>("leapLast", false);
                return RAINAction.ActionResult.SUCCESS;
            }
            
        }

        return RAINAction.ActionResult.FAILURE;
    }
    /// <summary>
    /// Filters huntNavPoints in place. A point within maxPlayerDist of any yppds entry is removed.
    /// Otherwise, if discardCloseYNPs is positive and more than one point remains, a point within
    /// that distance of Yami is removed, so this second check never removes the last point. After
    /// each RemoveAt, i steps back so the element shifted into that slot is not skipped.
    /// </summary>
    private void DiscardYNPs(float maxPlayerDist, float discardCloseYNPs = 0f)
    {
        //dentro de discardCloseYNPs NO nos deberiamos mover

        for (int i = 0; i < yc.huntNavPoints.Count; i++)
        {
            bool discarded = false;
            for (int j = 0; j < yc.yppds.Count; j++)
            {
                if (GARRINO.CloserThanDistance(yc.huntNavPoints[i].transform.position, yc.yppds[j].ppd.Position, maxPlayerDist))
                {
                    yc.huntNavPoints.RemoveAt(i);
                    i--;
                    discarded = true;
                    break;
                }
            }
            if (discarded)
            {
                continue;
            }

            if (discardCloseYNPs > 0 && yc.huntNavPoints.Count > 1)
            {
                if (GARRINO.CloserThanDistance(yc.huntNavPoints[i].transform.position, yc.transform.position, discardCloseYNPs))
                {
                    yc.huntNavPoints.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
