/*
 * Aims an archer at the look point of the patrol waypoint it stands closest to, and reports the
 * aim's progress to the behaviour tree. Start fetches the shared EnemyDataScript from working
 * memory under "eds" and casts its controller to ArcherController. Execute reads the waypoint's
 * wait time from the extras list that sits alongside the route and stores it as "customTimer". It
 * then steers the aim through AimPointUpdate_3 on every tick until the aim settles.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction]
public class LookToWPLookAtArcher : RAINAction
{
    EnemyDataScript eds;
    ArcherController ac;

    public LookToWPLookAtArcher()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
        if (!ac) { ac = eds.enemyController as ArcherController; }
    }

    public override ActionResult Execute(AI ai)
    {
        if (eds.waypointRoute == string.Empty)
        {
            return ActionResult.FAILURE;
        }

        var wpSet = RAIN.Navigation.NavigationManager.Instance.GetWaypointSet(eds.waypointRoute);
        // The closest waypoint's position in the route's list is used as an index into
        // eds.we.extras, so that list must have an entry for each waypoint in the route.
        int lastWP = wpSet.Waypoints.IndexOf(wpSet.GetClosestWaypoint(eds.transform.position));

        Vector3 lookTarget;
        // A waypoint with no positive wait time has nothing to look at, so the node fails before
        // any aiming starts.
        if (eds.we.extras[lastWP].waitTime > 0)
        {
            ai.WorkingMemory.SetItem<float>("customTimer", eds.we.extras[lastWP].waitTime);

            // The default target is one unit along the enemy's forward from the attack pivot,
            // dropped by 0.3, so the archer looks ahead and slightly down.
            lookTarget = ac.attackPivot.position + eds.transform.forward - Vector3.up * 0.3f;
            if (eds.we.extras[lastWP].customLookAt)
            {
                lookTarget = eds.we.GetLookPoint(lastWP);
            }
        }
        else
        {
            return ActionResult.FAILURE;
        }

        var result = ac.AimPointUpdate_3(lookTarget);

        // Still aiming keeps the node running, READY ends it as SUCCESS, and any other status ends
        // it as FAILURE.
        if (result == ArcherController.AIM_STATUS.AIMING)
        {
            return ActionResult.RUNNING;
        }
        else if (result == ArcherController.AIM_STATUS.READY)
        {
            return ActionResult.SUCCESS;
        }

        return ActionResult.FAILURE;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
