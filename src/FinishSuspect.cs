/*
 * Ends a suspicion phase in the behaviour tree. It zeroes the suspect timer and flags both the
 * data script and the AI's working memory to investigate. It fires the animator trigger that fits
 * the enemy type, then clears the pending sound state and reports success.
 */
using RAIN.Action;
using RAIN.Core;
using RAIN.Minds;

[RAINAction]
public class FinishSuspect : RAINAction
{
    private EnemyDataScript eds;
    
    public FinishSuspect()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        // The data script is fetched from working memory once and kept for later runs of this
        // action.
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
    }

    public override ActionResult Execute(AI ai)
    {
        eds.suspectTimer = 0;
        eds.hasToInvestigate = true;
        ai.WorkingMemory.SetItem<bool>("investigate", true);
        if (eds.IsWarrior())
        {
            if (eds.w_unsheathed)
            {
                eds.SetTrigger("EndSuspectTrigger");
            }
            else
            {
                eds.SetTrigger("Unsheathe");
            }
        }
        else if (eds.IsArcher())
        {
            eds.SetTrigger("EndSuspectTrigger");
        }
        eds.isSoundHeard = false;
        eds.event_noise = false;
        eds.ResetTrigger("SoundTrigger");

        eds.ResetTrigger("Turn");

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
