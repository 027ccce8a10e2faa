/*
 * Fires one light arrow per run and advances eds.CurrentSearchPointId through the search points.
 * It marks "done" and rewinds the cursor to 0 once every point has been used. No aim is checked
 * here, so it shoots wherever the archer currently points.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction]
public class SearchShoot : RAINAction
{
    EnemyDataScript eds;
    ArcherController ac;

    public SearchShoot()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
        if (!ac) { ac = eds.enemyController as ArcherController; }
    }

    public override ActionResult Execute(AI ai)
    {
        if (eds.CurrentSearchPointId >= eds.searchPoints.Count)
        {
            eds.CurrentSearchPointId = 0;
            ai.WorkingMemory.SetItem<bool>("done", true);
            return ActionResult.SUCCESS;
        }

        ac.ShootLightArrow();

        // With three points, runs fire at indexes 0, 1 and 2; the third run wraps the cursor to 0
        // and sets "done".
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
