/*
 * Turns a heard sound into an investigation: it sets a one-second suspect timer, clears the
 * heard-sound flag, raises the investigate flags in the script and in working memory, resets the
 * sound trigger and always succeeds.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[RAINAction]
public class FacedDecoyPos : RAINAction
{
    EnemyDataScript eds;

    public FacedDecoyPos()
    {
        actionName = "facedDecoyPos";
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        if (!eds)   eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
    }

    public override ActionResult Execute(AI ai)
    {
        eds.suspectTimer = 1f;
        eds.isSoundHeard = false;
        eds.hasToInvestigate = true;
        eds.AI.WorkingMemory.SetItem<float>("suspectTimer", eds.suspectTimer);
        eds.AI.WorkingMemory.SetItem<bool>("investigate", true);
        eds.ResetTrigger("SoundTrigger");
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
