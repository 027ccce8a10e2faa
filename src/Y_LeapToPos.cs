/*
 * Leaps Yami to a position evaluated each tick from the action's Expression against working
 * memory, and stays RUNNING until the leap has ended.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class Y_LeapToPos : RAINAction
{
    private YamiController yc;

    public Y_LeapToPos()
    {
    }

    public RAIN.Representation.Expression Expression = new RAIN.Representation.Expression();

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!yc)
        {
            yc = ai.WorkingMemory.GetItem<YamiController>("yc");
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        Vector3 leapPos = Expression.Evaluate<Vector3>(Time.deltaTime, ai.WorkingMemory);
        // A leap starts only when the target is more than about 0.71 units away (squared distance
        // above 0.5) and no leap is running; a closer target succeeds at once.
        if ( (leapPos - yc.transform.position).sqrMagnitude > 0.5f && !yc.leaping)
        {
            yc.Leap(leapPos);
        }  
        if (yc.leaping)
        {
            return RAINAction.ActionResult.RUNNING;
        }
        return RAINAction.ActionResult.SUCCESS;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
