/*
 * Copies the data script's investigate flag into working memory as "hasToInvestigate" when that
 * flag is set; this action never clears the key.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[RAINAction]
public class CheckInvestigate : RAINAction
{
    EnemyDataScript eds;

    public CheckInvestigate()
    {
        actionName = "checkInvestigate";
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
        if (eds.hasToInvestigate)
        {
            ai.WorkingMemory.SetItem<bool>("hasToInvestigate", true);
        }
        // Reports FAILURE even on the tick it sets the flag.
        return ActionResult.FAILURE;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
