/*
 * Clears "blindChasePoint" to the zero vector when the node starts, then fails on every Execute. A
 * tree that uses it gets a reset point and a failed branch. The constructor sets up an offset and
 * a ray in fields.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;
using RAIN.Navigation;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation.Graph;

[RAINAction]
public class SetBlindChasePoint : RAINAction
{
    Vector3 vOffset;
    Vector3 blindChasePoint;
    Vector3 v;
    Ray ray;
    float rayDist;
    RaycastHit rayHitInfo;


    public SetBlindChasePoint()
    {
        actionName = "SetBlindChasePoint";

        vOffset = new Vector3(0, 1.0f, 0);

        ray = new Ray();
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        ai.WorkingMemory.SetItem<Vector3>("blindChasePoint", Vector3.zero);
    }

    public override ActionResult Execute(AI ai)
    {
        return ActionResult.FAILURE;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
