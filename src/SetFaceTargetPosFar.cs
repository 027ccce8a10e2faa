/*
 * Aims a warrior or archer ahead of the closest seen player by leading their chest along their
 * movement. The lead scales with how far away the player is relative to eds.w_midRangeDist. When
 * no player is seen, or the player is leaping, "targetPos" is left as it was, and the node still
 * succeeds.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;


[RAINAction]
public class SetFaceTargetPosFar : RAINAction
{
    EnemyDataScript eds;

    public SetFaceTargetPosFar()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {
        if (eds.closestPlayerSeen != null)
        {
            if (!eds.closestPlayerSeen.pController.leaping)
            {
                Vector3 dir = eds.closestPlayerSeen.pController.direction;
                float speed = eds.closestPlayerSeen.pController.speed;
                // For example, a distance of 20 with w_midRangeDist 10 gives mult 2. At speed 4,
                // the lead is 4 * 0.25 * 2 = 2 units along the player's direction.
                float mult = eds.closestPlayerSeen.distanceToPlayer / eds.w_midRangeDist;

                Vector3 target = eds.closestPlayerSeen.pController.boneChest.position + dir * speed * 0.25f * mult;

                ai.WorkingMemory.SetItem<Vector3>("targetPos", target);
            }
        }

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
