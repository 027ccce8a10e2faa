/*
 * Ends the archer's bow draw by calling StopDrawing on the ArcherController taken from the
 * EnemyDataScript, and always succeeds.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class StopAim : RAINAction
{
    private EnemyDataScript eds;
    private ArcherController ac;

    public StopAim()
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
            // Cached once; a controller that is not an ArcherController leaves this null through
            // the as-cast.
            ac = eds.enemyController as ArcherController;
        }       
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        ac.StopDrawing();
        return RAINAction.ActionResult.SUCCESS;
    }    

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
