/*
 * Moves the enemy toward a target read from working memory, at a speed also read from there, by
 * calling the data script's GoToPos on every tick. Start resolves the target, the speed and the
 * navigator's end-reached distance once, and Execute reuses them. When GoToPos succeeds, rotation
 * stops. A patrolling enemy then checks whether its nearest waypoint asks for a pause; any other
 * enemy just stops moving.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation;

[RAINAction]
public class CustomMove : RAINAction
{
    EnemyDataScript eds;

    Vector3 target;
    float desiredSpeed;
    

    public RAIN.Representation.Expression Target = new RAIN.Representation.Expression();
    public RAIN.Representation.Expression DesiredSpeed = new RAIN.Representation.Expression();
    public RAIN.Representation.Expression CloseEnoughDist = new RAIN.Representation.Expression();

    public CustomMove()
    {        
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds)
        {
            eds = (EnemyDataScript)ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }

        target = ai.WorkingMemory.GetItem<Vector3>(Target.ExpressionAsEntered);
        // A zero vector means the key did not resolve as a Vector3, so the same key is retried as
        // a move-look target; if that throws, the target stays zero and Execute fails.
        if (target == Vector3.zero)
        {
            try
            {
                target = ai.WorkingMemory.GetItem<RAIN.Motion.MoveLookTarget>(Target.ExpressionAsEntered).Position;
            }
            catch { }
        }
        
        desiredSpeed = ai.WorkingMemory.GetItem<float>(DesiredSpeed.ExpressionAsEntered);
        eds.Navigator.endReachedDistance = CloseEnoughDist.Evaluate<float>(Time.deltaTime, ai.WorkingMemory);
    }

    public override ActionResult Execute(AI ai)
    {
        if (target == Vector3.zero)
        {
            if(GARRINO.IsDebug())     Debug.LogError("CustomMove: target is zero!!");
            return ActionResult.FAILURE;
        }

        ActionResult a = eds.GoToPos(target, desiredSpeed);
        if(a == ActionResult.SUCCESS)
        {            
            eds.Navigator.rotationSpeed = 0f;
            if (eds.patroler && eds.AI.WorkingMemory.GetItem<bool>("patroling"))
            {
                CheckHasToStopAndStare();
            }
            else
            {
                eds.StopMoving();
            }
        }
        return a;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }

    void CheckHasToStopAndStare()
    {
        WaypointSet set1 = NavigationManager.Instance.GetWaypointSet(eds.waypointRoute);
        // The nearest waypoint's index picks its entry in the extras list; an index of -1 or out
        // of range throws, the exception is swallowed, and no pause happens.
        int closestToMe = set1.Waypoints.IndexOf(set1.GetClosestWaypoint(eds.transform.position));
        try
        {
            if (eds.we.extras[closestToMe].waitTime > 0)
            {
                eds.ResetBT();
                eds.AI.WorkingMemory.SetItem<bool>("hasToStopAndStare", true);
                eds.StopMoving();
                eds.Navigator.rotationSpeed = 0f;
            }
        }
        catch { }
    }
}
