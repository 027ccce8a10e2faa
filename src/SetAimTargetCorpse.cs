/*
 * Stores the chest bone position of the last corpse the enemy saw as "ArcherTarget", then
 * succeeds. It requires eds.lastCorpseSeen and its controller's chest bone to be set.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class SetAimTargetCorpse : RAINAction
{
    EnemyDataScript eds;

    public SetAimTargetCorpse()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {
        ai.WorkingMemory.SetItem<Vector3>("ArcherTarget", eds.lastCorpseSeen.enemyController.boneChest.position);

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
