/*
 * Shows the enemy's look-around suspicion subtitle and succeeds straight away. The data script is
 * taken from working memory before the base start runs.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;


[RAINAction]
public class LookAroundSub : RAINAction
{
    private EnemyDataScript eds;
    
    public LookAroundSub()
    {
    }

    public override void Start(AI ai)
    {
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
        base.Start(ai);
    }

    public override ActionResult Execute(AI ai)
    {
        eds.EnemyCommentSubtitle(Constants.SuspectTriggerTypes.SUSPECT_LOOK_AROUND);
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
