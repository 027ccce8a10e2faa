/*
 * Turns the enemy toward "rotateTarget" from working memory, with a threshold and force flag that
 * callers can override for a single run. The threshold defaults to GEN_SPEED_MULTIPLIER times 5.
 * It is replaced only when "rotateThreshold" holds a positive value.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;
using RAIN.Navigation;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation.Graph;

[RAINAction]
public class RotateAnim : RAINAction
{
    EnemyDataScript eds;

    public RotateAnim()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {

        float threshold = Constants.GEN_SPEED_MULTIPLIER * 5.0f;
        if (ai.WorkingMemory.GetItem<float>("rotateThreshold") > 0.0f)
        {
            threshold = ai.WorkingMemory.GetItem<float>("rotateThreshold");
        }

        bool force = ai.WorkingMemory.GetItem<bool>("forceRotate");

        eds.RotateToPoint(ai.WorkingMemory.GetItem<Vector3>("rotateTarget"), threshold, force);

        // Resetting here makes both overrides one-shot. For example, a threshold of 10 set before
        // this node is used once, and the next run falls back to the default unless it is set
        // again.
        ai.WorkingMemory.SetItem<float>("rotateThreshold", -1.0f);
        // Force is set back to true, so a later run rotates with force unless something sets it to
        // false first.
        ai.WorkingMemory.SetItem<bool>("forceRotate", true);

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
