/*
 * Picks the next reachable search point, snapping it to walkable floor, and writes it to
 * "moveTarget". It also records watch points around that point in eds.watchPoints. Reachability is
 * answered asynchronously. A NavTarget request is cached, and the node returns RUNNING until the
 * request is ready. An unreachable point is removed from eds.searchPoints, which shifts the next
 * point into the same index. After three such removals in a row, or once no points are left, the
 * enemy's own position becomes the move target. tryNum then resets to 0.
 */
using RAIN.Core;
using RAIN.Action;
using System.Collections.Generic;
using UnityEngine;

[RAINAction]
public class SetSearchPoint : RAINAction
{
    EnemyDataScript eds;
    /// <summary>
    /// The pending reachability request, reused while its test point stays within 0.25 of the
    /// current snapped point.
    /// </summary>
    EnemyDataScript.NavTarget cachedNT;
    /// <summary>
    /// The number of consecutive unreachable points removed since the last SUCCESS; reaching 3
    /// gives up for this run.
    /// </summary>
    int tryNum;

    public SetSearchPoint()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {
        if (eds.CurrentSearchPointId >= eds.searchPoints.Count)
        {
            //free movement but current search point is used
            ai.WorkingMemory.SetItem<Vector3>("moveTarget", eds.transform.position);
            tryNum = 0;
            return ActionResult.SUCCESS;
        }

        //free movement out of tries
        if (tryNum == 3)
        {
            ai.WorkingMemory.SetItem<Vector3>("moveTarget", eds.transform.position);
            tryNum = 0;
            return ActionResult.SUCCESS;
        }

        Vector3 currentSP = eds.searchPoints[eds.CurrentSearchPointId];

        eds.CheckWalkableFloor(ref currentSP, 3, 4 * Constants.GEN_SPEED_MULTIPLIER, true);

        if (cachedNT == null || !GARRINO.CloserThanDistance(cachedNT.testPoint, currentSP, 0.25f))
        {
            // A fresh request is needed because there is no cache yet, or because the point has
            // changed. The result is polled on later runs.
            cachedNT = eds.IsReachableRequest(currentSP, false);
            return ActionResult.RUNNING;
        }

        if (!cachedNT.isReady)
        {
            return ActionResult.RUNNING;
        }

        /* reachable search point, check watch points, set move target */
        if (cachedNT.isReachable)
        {
            // The snapped point is stored back, so SetWatchPoint finds its watch points under it
            // and advances the index once they are looked at.
            eds.searchPoints[eds.CurrentSearchPointId] = currentSP;

            GetWatchPointsFromSearchPoint(currentSP, 5.0f * Constants.GEN_SPEED_MULTIPLIER);

            ai.WorkingMemory.SetItem<Vector3>("moveTarget", currentSP);
            tryNum = 0;

            return ActionResult.SUCCESS;
        }
        /* removing unreachable search point, searching for new one */

        eds.searchPoints.RemoveAt(eds.CurrentSearchPointId);
        tryNum++;
        return ActionResult.RUNNING;
    }

    /// <summary>
    /// Tests eight directions 45 degrees apart around searchPoint, starting at a random angle.
    /// Candidates are snapped to floor, must differ in height by more than 2 *
    /// GEN_SPEED_MULTIPLIER, and must give false from the ray check. Accepted points are stored 1.5
    /// * GEN_SPEED_MULTIPLIER higher under the searchPoint key.
    /// </summary>
    void GetWatchPointsFromSearchPoint(Vector3 searchPoint, float radius)
    {
        Vector3 v = Vector3.right;
        Vector3 rot = new Vector3(0, Random.Range(0f, 359f), 0);
        v = Quaternion.Euler(rot) * v;

        rot.y = 45;

        for (int i = 0; i < 8; i++)
        {
            Vector3 wPoint = searchPoint + v * radius;

            if (eds.CheckWalkableFloor(ref wPoint, 3, 1 * Constants.GEN_SPEED_MULTIPLIER, false))
            {
                if (Mathf.Abs(searchPoint.y - wPoint.y) > 2 * Constants.GEN_SPEED_MULTIPLIER)
                {
                    if (!GARRINO.RayBetweenPoints(searchPoint, wPoint, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION), 2 * Constants.GEN_SPEED_MULTIPLIER))
                    {
                        if (!eds.watchPoints.ContainsKey(searchPoint))
                        {
                            eds.watchPoints.Add(searchPoint, new List<Vector3>());
                        }

                        eds.watchPoints[searchPoint].Add(wPoint + Vector3.up * 1.5f * Constants.GEN_SPEED_MULTIPLIER);
                        // After a hit, i += 3 plus the loop's i++ skip ahead four slots, and the
                        // three extra turns plus the loop's turn rotate the direction by 180
                        // degrees. A hit at slot 0 therefore makes slot 4, the opposite side, the
                        // only other candidate. That gives at most two watch points per call.
                        i += 3;

                        for (int j = 0; j < 3; j++)
                        {
                            v = Quaternion.Euler(rot) * v;
                        }
                    }
                }
            }

            v = Quaternion.Euler(rot) * v;
        }
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
