/*
 * Ends an investigation by clearing the investigate, heard-sound and noise flags, setting the
 * "investigate" and "done" working-memory entries to false, resetting the sound trigger, and then
 * succeeding.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[RAINAction]
public class StopInvestigate : RAINAction
{
    public StopInvestigate()
    {
        actionName = "stopInvestigate";
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
    }

    public override ActionResult Execute(AI ai)
    {
        // Looked up again on every tick instead of being cached in Start.
        EnemyDataScript eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        eds.hasToInvestigate = false;
        eds.AI.WorkingMemory.SetItem<bool>("investigate", false);
        eds.isSoundHeard = false;
        eds.event_noise = false;
        eds.ResetTrigger("SoundTrigger");
        ai.WorkingMemory.SetItem<bool>("done", false);
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
