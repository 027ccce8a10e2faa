/*
 * Picks the position the enemy should chase: the last sensed point when one has been recorded, or
 * the enemy's own position otherwise. The result is published to working memory as the last player
 * position.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using RAIN.Minds;


[RAINAction]
public class FreezeSaviour : RAINAction
{
    private EnemyDataScript eds;
    
    public FreezeSaviour()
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
        // A zero vector here means no point has been sensed yet.
        if(eds.lastPointSensed != Vector3.zero)
        {
            eds.targetChasePlayer = eds.lastPointSensed;
        }
        else
        {
            eds.targetChasePlayer = eds.transform.position;
        }
        ai.WorkingMemory.SetItem<Vector3>("lastPlayerPos", eds.targetChasePlayer);
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
