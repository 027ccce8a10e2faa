/*
 * Marks the position of the closest sensed player as the point to investigate. It stores that
 * point on the data script and in working memory, along with the investigate flag, and fails when
 * no player is sensed.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using RAIN.Minds;


[RAINAction]
public class H_SetInvestigatePoint : RAINAction
{
    private EnemyDataScript eds;
    
    public H_SetInvestigatePoint()
    {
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
        EnemyDataScript.PlayerPerceptionData ppd = eds.GetClosestPlayerSensed();
        if(ppd == null)
        {
            return ActionResult.FAILURE;
        }

        // The script field and the memory entry are kept in step because other actions read one or
        // the other.
        eds.lastPointSensed = ppd.player.transform.position;
        ai.WorkingMemory.SetItem<Vector3>("lastPointSensed", eds.lastPointSensed);
        eds.hasToInvestigate = true;
        ai.WorkingMemory.SetItem<bool>("investigate", true);

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
