/*
 * Points the enemy's head at the IKPoint position from working memory for the lookPointTime
 * duration, at suspect priority, and succeeds at once. Both values are read from memory on every
 * run.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;


[RAINAction]
public class LookIKPoint : RAINAction
{
    private EnemyDataScript eds;
    
    public LookIKPoint()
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
        eds.enemyHeadController.SetLookTarget(ai.WorkingMemory.GetItem<Vector3>("IKPoint"), false, ai.WorkingMemory.GetItem<float>("lookPointTime"), true, EnemyHeadController.LOOK_TARGET_PRIORITY.SUSPECT, false, true);
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
