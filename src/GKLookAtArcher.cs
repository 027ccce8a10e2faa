/*
 * Makes an archer turn back to its initial direction and aim at the look point of its nearest
 * route waypoint. The aim status maps to the tree result: RUNNING while still aiming, SUCCESS once
 * ready, and FAILURE for any other status. Without a waypoint set, the point is one unit ahead of
 * the eyes and one unit down.
 */
using System;
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation;


[RAINAction]
public class GKLookAtArcher : RAINAction
{
    private EnemyDataScript eds;
    private ArcherController ac;

    public GKLookAtArcher()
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
            // The controller is cast to the archer type once, because the aim update below is
            // called on it.
            ac = eds.enemyController as ArcherController;
        }
    }

    public override ActionResult Execute(AI ai)
    {
        if (!eds.isMovementDisabled())
        {
            eds.RotateToDirRequest(eds.initLookAt, 15f, false);
        }
        Vector3 lookPoint;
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
        }
        else
        {
            // With no route, the point lies one unit in front of the eye bone and one unit lower,
            // so the aim tilts downward.
            lookPoint = eds.enemyController.boneEyes.position + eds.transform.forward - Vector3.up;
        }

        ArcherController.AIM_STATUS status = ac.AimPointUpdate_3(lookPoint);
        if (status == ArcherController.AIM_STATUS.AIMING)
        {
            return ActionResult.RUNNING;
        }
        else if (status == ArcherController.AIM_STATUS.READY)
        {
            return ActionResult.SUCCESS;
        }
        else
        {
            return ActionResult.FAILURE;
        }
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
