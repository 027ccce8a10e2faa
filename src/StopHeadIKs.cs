/*
 * Puts the agent's head controller back to idle via SetIdle and always succeeds; the
 * EnemyDataScript is read from working memory only while the cached field is empty.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;
using RAIN.Navigation.Waypoints;


[RAINAction()]
public class StopHeadIKs : RAINAction
{
    private EnemyDataScript eds;

    public StopHeadIKs()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        eds.enemyHeadController.SetIdle();
        return RAINAction.ActionResult.SUCCESS;
    }    

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
