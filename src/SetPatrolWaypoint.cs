/*
 * Walks an enemy along its waypoint route and writes the next waypoint's position to "nextWP" on
 * every run. Patrol state lives on eds: currentPatrolWaypoint holds the index and patrolDirection
 * holds the ping-pong direction. The "patroling" flag in working memory marks whether patrol has
 * begun. A waypoint counts as reached when it is within eds.waypointReachedDist in 2D and less
 * than 1.0 away in height. Reaching it moves the index on, either bouncing between the ends or
 * wrapping back to the start.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;
using RAIN.Navigation.Waypoints;

[RAINAction]
public class SetPatrolWaypoint : RAINAction
{
    EnemyDataScript eds;

    public SetPatrolWaypoint()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {
        // The first run of a patrol snaps the index to the closest waypoint, so the enemy does not
        // head back to a stale one.
        if (!(ai.WorkingMemory.GetItem<bool>("patroling")))
        {
            ai.WorkingMemory.SetItem<bool>("patroling", true);
            eds.currentPatrolWaypoint = eds.we.GetClosestWaypoint(eds.transform.position);
        }

        eds.currentPatrolWaypoint = CheckCurrentWaypoint();

        Vector3 currentWPPos = eds.we.waypoints.Waypoints[eds.currentPatrolWaypoint].Position;

        if (GARRINO.CloserThanDistance2D(eds.transform.position, currentWPPos, eds.waypointReachedDist))
        {
            // The height check stops a waypoint directly above or below, such as on another floor,
            // from counting as reached.
            if (Mathf.Abs(eds.transform.position.y - currentWPPos.y) < 1.0f)
            {

                if (eds.we.isPingPong)
                {
                    // Any direction value other than the two known ones is reset to FORWARD before
                    // the end checks.
                    if (eds.patrolDirection != (int)Constants.WPDirection.BACKWARD && eds.patrolDirection != (int)Constants.WPDirection.FORWARD)
                    {
                        eds.patrolDirection = (int)Constants.WPDirection.FORWARD;
                    }

                    // The direction flips only at the ends. At index 0 going backward it turns
                    // forward, and at the last index going forward it turns backward. The
                    // direction's integer value is then added to the index.
                    if (eds.currentPatrolWaypoint == 0 && eds.patrolDirection == (int)Constants.WPDirection.BACKWARD)
                    {
                        eds.patrolDirection = (int)Constants.WPDirection.FORWARD;
                    }
                    else
                    if (eds.currentPatrolWaypoint == eds.we.waypoints.Waypoints.Count - 1 && eds.patrolDirection == (int)Constants.WPDirection.FORWARD)
                    {
                        eds.patrolDirection = (int)Constants.WPDirection.BACKWARD;
                    }

                    // With a single waypoint the index stays at 0, so adding a direction cannot
                    // push it out of range.
                    if (eds.we.waypoints.Waypoints.Count > 1)
                    {
                        eds.currentPatrolWaypoint += eds.patrolDirection;
                    }
                }
                else
                {
                    eds.patrolDirection = (int)Constants.WPDirection.FORWARD;

                    // In looping mode with four waypoints, the index runs 0, 1, 2, 3 and then
                    // wraps to 0.
                    if (eds.currentPatrolWaypoint == eds.we.waypoints.Waypoints.Count - 1)
                    {
                        eds.currentPatrolWaypoint = 0;
                    }
                    else
                    {
                        eds.currentPatrolWaypoint++;
                    }
                }
            }
        }

        ai.WorkingMemory.SetItem<Vector3>("nextWP", eds.we.waypoints.Waypoints[eds.currentPatrolWaypoint].Position);

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }

    /// <summary>
    /// Keeps a valid index and replaces an out-of-range one, such as -1 or one equal to the
    /// waypoint count, with the closest waypoint. This protects the list lookups that follow.
    /// </summary>
    int CheckCurrentWaypoint()
    {
        if (eds.currentPatrolWaypoint > -1 && eds.currentPatrolWaypoint < eds.we.waypoints.Waypoints.Count)
        {
            return eds.currentPatrolWaypoint;
        }
        return eds.we.GetClosestWaypoint(eds.transform.position);
    }
}
