/*
 * Acts only when the closest waypoint on the enemy's route has a wait time. It stores that time as
 * customTimer, turns the body and head along the waypoint's custom look rotation or the current
 * forward, and sets canIdle2. It fails when there is no route name or the waypoint has no wait.
 */
using System;
using RAIN.Action;
using RAIN.Core;
using RAIN.Navigation;
using RAIN.Navigation.Waypoints;
using UnityEngine;


[RAINAction]
public class LookToWPLookAt : RAINAction
{
    private EnemyDataScript eds;
    
    public LookToWPLookAt()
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
        if (eds.waypointRoute == string.Empty)
        {
            return ActionResult.FAILURE;
        }
        WaypointSet ws = NavigationManager.Instance.GetWaypointSet(eds.waypointRoute);
        // The nearest waypoint's index selects its entry in the extras list, so that list is read
        // in waypoint order.
        int current = ws.Waypoints.IndexOf(ws.GetClosestWaypoint(eds.transform.position));
        if (eds.we.extras[current].waitTime > 0)
        {
            ai.WorkingMemory.SetItem<float>("customTimer", eds.we.extras[current].waitTime);
            
            Vector3 lookPoint = Vector3.zero;
            Vector3 lookDir = eds.transform.forward;
            if (eds.we.extras[current].customLookAt)
            {
                lookDir = eds.we.extras[current].lookAtRotation * Vector3.forward;
                lookPoint = eds.enemyController.boneEyes.position + eds.we.extras[current].lookAtRotation * Vector3.forward;
            }
            else
            {
                lookDir = eds.transform.forward;
                lookPoint = eds.enemyController.boneEyes.position + eds.transform.forward;
            }
            eds.RotateToDirRequest(lookDir, 15f, true);
            eds.enemyHeadController.SetLookTarget(lookPoint, false, eds.we.extras[current].waitTime, true, EnemyHeadController.LOOK_TARGET_PRIORITY.CURIOSITY, false, false);
            // canIdle2 is true only for waits over 3 outside a cinematic; for example, a wait of 5
            // allows it and a wait of 2 does not.
            ai.WorkingMemory.SetItem<bool>("canIdle2", eds.we.extras[current].waitTime > 3f && !(MonoSingleton<GameManager>.instance.gameCinematic));
        }
        else
        {
            return ActionResult.FAILURE;
        }
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
