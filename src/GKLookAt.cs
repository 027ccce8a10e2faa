/*
 * Turns a guard back toward its initial facing and points its head at the look target set for the
 * nearest waypoint of its route. Archers only do this while aiming and facing far from the initial
 * direction, and they stop drawing first. Other enemies rotate whenever they are not already
 * rotating and are turned away by enough. The look point is one unit from the eye bone, along the
 * waypoint's custom rotation when set or along the current forward. The action always reports
 * success.
 */
using System;
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation;


[RAINAction]
public class GKLookAt : RAINAction
{
    private EnemyDataScript eds;
    
    public GKLookAt()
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
        Vector3 lookPoint = Vector3.zero;
        if (eds.IsArcher())
        {
            // For unit vectors, a dot product below 0.5 means the archer is more than 60 degrees
            // away from its initial look direction.
            if (Vector3.Dot(eds.transform.forward, eds.initLookAt) < 0.5f &&
                (eds.enemyController as ArcherController).isAiming)
            {
                (eds.enemyController as ArcherController).StopDrawing();
                if (!eds.isMovementDisabled())
                {
                    eds.RotateToDirRequest(eds.initLookAt, 15f, false);
                }
                WaypointSet ws = NavigationManager.Instance.GetWaypointSet(eds.waypointRoute);
                if (ws != null)
                {
                    // The index of the closest waypoint selects the matching entry in the
                    // per-waypoint extras list.
                    int current = ws.Waypoints.IndexOf(ws.GetClosestWaypoint(eds.transform.position));

                    if (eds.we.extras[current].customLookAt)
                    {
                        lookPoint = eds.enemyController.boneEyes.position + eds.we.extras[current].lookAtRotation * Vector3.forward;
                    }
                    else
                    {
                        lookPoint = eds.enemyController.boneEyes.position + eds.transform.forward;
                    }
                    eds.enemyHeadController.SetLookTarget(lookPoint, false, 1f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY, false, false);
                }
            }
        }
        else
        {
            // The threshold is tighter here: a dot below 0.9 (more than about 26 degrees for unit
            // vectors) starts a turn. No new request is made while a rotation is already under
            // way.
            if (!eds.isMovementDisabled() && !eds.enemyController.rotating && Vector3.Dot(eds.transform.forward, eds.initLookAt) < 0.9f)
            {
                eds.RotateToDirRequest(eds.initLookAt, 15f, false);
            }
            WaypointSet ws = NavigationManager.Instance.GetWaypointSet(eds.waypointRoute);
            if (ws != null)
            {
                int current = ws.Waypoints.IndexOf(ws.GetClosestWaypoint(eds.transform.position));

                if (eds.we.extras[current].customLookAt)
                {
                    lookPoint = eds.enemyController.boneEyes.position + eds.we.extras[current].lookAtRotation * Vector3.forward;
                }
                else
                {
                    lookPoint = eds.enemyController.boneEyes.position + eds.transform.forward;
                }
                eds.enemyHeadController.SetLookTarget(lookPoint, false, 1f, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY, false, false);
            }
        }
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
