/*
 * Performs a kill on the GameObject held in the "killAragami" perception data: it fires the
 * KillAragami trigger, calls KillAragami with fixed arguments 1.5, 1.5 and 2.5, then clears the
 * slot so the same kill is not repeated.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class Y_KillAragami : RAINAction
{
    private YamiController yc;

    public Y_KillAragami()
    {
    }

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
        GameObject aragami = ai.WorkingMemory.GetItem<EnemyDataScript.PlayerPerceptionData>("killAragami").player;
        // Fails when the stored perception data carries no player object.
        if (aragami == null)
        {
            return RAINAction.ActionResult.FAILURE;
        }        
        yc.eds.SetTrigger("KillAragami");
        yc.KillAragami(aragami, 1.5f, 1.5f, 2.5f);
        ai.WorkingMemory.SetItem<EnemyDataScript.PlayerPerceptionData>("killAragami", null);
        return RAINAction.ActionResult.SUCCESS;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
