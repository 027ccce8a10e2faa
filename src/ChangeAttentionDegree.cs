/*
 * Steps an agent's attention degree down one level and clears the "hasToChangeAD" request. ALERT
 * drops to NORMAL, sets permanent caution and empties the caution bookkeeping. CAUTION either
 * hands over to the previous stored caution input or falls back to NORMAL. In both cases, animator
 * triggers are reset and the AI variables are reinitialised first, keeping the current waypoint
 * route.
 */
using RAIN.Core;
using RAIN.Action;

[RAINAction()]
public class ChangeAttentionDegree : RAINAction
{
    private EnemyDataScript eds;
    public ChangeAttentionDegree() : base() { }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);

    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        //double-checks
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }


        eds.ResetAnimatorTriggers();
        
        // The route is read before InitAIVariables and written back after it, so the agent keeps
        // its route whatever that call does to working memory.
        string waypointRoute = ai.WorkingMemory.GetItem<string>("waypointRoute");

        eds.InitAIVariables();
        ai.WorkingMemory.SetItem<string>("waypointRoute", waypointRoute);

        if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.ALERT)
        {
            eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.NORMAL);
            eds.SetPermanentCaution(true);
            eds.SetTrigger("LostTarget");
            eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.ALERT_END);
            eds.cautionceptionCount = 0;
            eds.cautionInputs.Clear();
        }
        else if (eds.attentionDegree == EnemyDataScript.AttentionDegrees.CAUTION) //regresar a normal o hacer last input
        {
            // A false result from DeleteLastCautionInput returns the agent to NORMAL, and the
            // weapon is sheathed only without permanent caution; otherwise
            // ManageLastCautionInput(false) takes over.
            if (!eds.DeleteLastCautionInput())
            {
                eds.SetAttentionDegree(EnemyDataScript.AttentionDegrees.NORMAL);
                if (!eds.permanentCaution)
                {
                    eds.SetTrigger("Sheathe");
                }
                eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.SUSPECT_END); 
            }
            else
            {
                eds.ManageLastCautionInput(false);
            }

        }
        ai.WorkingMemory.SetItem<bool>("hasToChangeAD", false);

        return RAINAction.ActionResult.SUCCESS;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
