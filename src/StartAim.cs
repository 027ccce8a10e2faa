/*
 * Starts the archer's bow draw once the archer has come to rest, using the ArcherController
 * reached through the EnemyDataScript.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class StartAim : RAINAction
{
    private EnemyDataScript eds;
    private ArcherController ac;

    public StartAim()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
        if (!ac)
        {
            // The as-cast gives null when the enemy controller is not an ArcherController.
            ac = eds.enemyController as ArcherController;
        }

    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        // While desired speed is 0 but the archer is still moving, the action stays RUNNING.
        // Drawing starts once the current speed reaches 0, or at once if a nonzero speed is
        // desired.
        if ((ac.desiredSpeed == 0)  && (ac.currentSpeed != 0) )
        {
            return RAINAction.ActionResult.RUNNING;
        }
        ac.StartDrawing();
        return RAINAction.ActionResult.SUCCESS;        
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
