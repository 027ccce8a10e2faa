/*
 * Steps an archer's aim through eds.searchPoints one point per completed aim, using
 * eds.CurrentSearchPointId as the shared cursor. When the cursor passes the end, it is reset to 0
 * and working memory "done" is set true. A sequence can loop on this node until "done" is set. An
 * aim that is still in progress keeps the node RUNNING.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class SearchAim : RAINAction
{
    EnemyDataScript eds;
    ArcherController ac;

    public SearchAim()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
        if (!ac) { ac = eds.enemyController as ArcherController; }
    }

    public override ActionResult Execute(AI ai)
    {
        // This guards an empty list, or a cursor left past the end by another node, before any
        // indexing happens.
        if (eds.CurrentSearchPointId >= eds.searchPoints.Count)
        {
            eds.CurrentSearchPointId = 0;
            ai.WorkingMemory.SetItem<bool>("done", true);
            return ActionResult.SUCCESS;
        }
        
        var result = ac.AimPointUpdate_3(eds.searchPoints[eds.CurrentSearchPointId]);
        
        // OUT_OF_SCOPE succeeds without advancing, so the same point is aimed at again on the next run.
        if (result == ArcherController.AIM_STATUS.OUT_OF_SCOPE)
        {
            return ActionResult.SUCCESS;
        }

        if (result == ArcherController.AIM_STATUS.AIMING)
        {
            return ActionResult.RUNNING;
        }

        // READY and any other status not handled above count as finished, so the cursor moves on
        // to the next point.
        eds.CurrentSearchPointId++;
        if (eds.CurrentSearchPointId >= eds.searchPoints.Count)
        {
            eds.CurrentSearchPointId = 0;
            ai.WorkingMemory.SetItem<bool>("done", true);
        }

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
