/*
 * Builds the list of points an archer will aim at while searching, and resets "done" and the
 * cursor that SearchAim and SearchShoot advance. The centre is the last sensed position moved by
 * the last player direction. Without one, the closest live player's position is used, or else the
 * enemy's own. Any centre 30 or more units away is replaced by the enemy's own position. After
 * aiBlackboard fills eds.searchPoints around the centre, each point goes through a ray check from
 * the aim transform.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using System.Collections.Generic;
using UnityEngine;

[RAINAction]
public class SetAimPoints_2 : RAINAction
{
    float randomRadius = 2;
    float minDistBewtweenSPoints = 1;
    float smallRadius = 3;
    float bigRadius;

    bool DoRayCast = true;
    bool checkWalkFloor = true;

    EnemyDataScript eds;
    ArcherController ac;
    List<Vector3> shadowSPs;

    public SetAimPoints_2()
    { }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
        if (!ac) { ac = eds.enemyController as ArcherController; }
        if (shadowSPs == null) { shadowSPs = new List<Vector3>(); }

        // With the defaults, this gives 3 + 2 * 2 = 7.
        bigRadius = smallRadius + randomRadius * 2;
    }

    public override ActionResult Execute(AI ai)
    {
        // Refresh done       
        ai.WorkingMemory.SetItem<bool>("done", false);
        shadowSPs.Clear();

        Vector3 pos = eds.lastPointSensed;

        // A zero vector is treated as meaning that nothing has been sensed yet.
        if (pos == Vector3.zero)
        {
            if (eds.closestPlayerAlive == null)
            {
                pos = eds.transform.position;
            }
            else
            {
                pos = eds.closestPlayerAlive.player.transform.position;
            }
        }
        else
        {
            pos += eds.lastPlayerDir;
        }

        if (!GARRINO.CloserThanDistance(pos, eds.transform.position, 30.0f))
        {
            pos = eds.transform.position;
        }


        aiBlackboard.instance.GetSearchPointsAround(pos, eds);

        eds.CurrentSearchPointId = 0;
        // Remove SearchPoints that are not visible by current archer altitude and higher
        for (int i = 0; i < eds.searchPoints.Count; i++)
        {
            // The point is raised by 0.1, so the ray does not end inside the ground.
            if (!GARRINO.RayBetweenPoints(ac.aimT.transform.position, eds.searchPoints[i] + Vector3.up * 0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION), 0))
            {
                // If the ray check returns false, the point is moved to shadowSPs when it lies in
                // shadow and otherwise stays in place; if the check returns true, the point is
                // dropped.
                if (ShadowSystemsController.CheckIsInShadows(eds.searchPoints[i]))
                {
                    shadowSPs.Add(eds.searchPoints[i]);
                    eds.searchPoints.RemoveAt(i);
                    // Stepping back keeps the loop on the element that RemoveAt just shifted into
                    // slot i.
                    i--;
                }
            }
            else
            {
                eds.searchPoints.RemoveAt(i);
                i--;
            }
        }

        // The final order is the centre, then the shadowed points, then the remaining points. For
        // example, with centre C, shadow S1 and remaining A, the list is C, S1, A.
        eds.searchPoints.InsertRange(0, shadowSPs);

        eds.searchPoints.Insert(0, pos);

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
