/*
 * Condition action that succeeds while the agent has a chase target position and fails when
 * targetChasePlayer equals Vector3.zero, which serves as the "no target" value.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngineInternal;
using UnityEngine;

[RAINAction()]
public class CheckChasePlayer : RAINAction
{
    private EnemyDataScript eds;

    public CheckChasePlayer()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        // The EnemyDataScript is fetched only while the cached field is empty.
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }

    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        if (eds.targetChasePlayer != Vector3.zero)
        {
            return RAINAction.ActionResult.SUCCESS;
        }
        else
        {
            return RAINAction.ActionResult.FAILURE;
        }
        
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
