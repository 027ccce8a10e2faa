/*
 * Chooses where an archer aims an alert signal by casting up to five rays from 1.5 units above the
 * enemy. The first direction is the enemy's forward, rotated 70 degrees about the X axis. Each
 * later pass rotates the current direction by a further 50 degrees about that axis. The first ray
 * that hits nothing within 20 units ends the search at once. Its direction is used for
 * "ArcherTarget", placed 5 units from the origin.
 */
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class SetAlertSignalTarget : RAINAction
{
    EnemyDataScript eds;

    public SetAlertSignalTarget()
    {}

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds) { eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds"); }
    }

    public override ActionResult Execute(AI ai)
    {
        float angle = 70.0f;
        Vector3 dir = eds.transform.forward;
        Quaternion rotation = Quaternion.Euler(new Vector3(angle, 0, 0));
        dir = rotation * dir;

        float biggestDist = 0.0f;
        RaycastHit hit;
        Vector3 rayOrigin = eds.transform.position + Vector3.up * 1.5f;
        float thisDist = -1.0f;
        for (int i = 0; i < 5; i++)
        {
            if (!Physics.Raycast(rayOrigin, dir, out hit, 20.0f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION)))
            {
                ai.WorkingMemory.SetItem<Vector3>("ArcherTarget", rayOrigin + dir * 5.0f);

                return ActionResult.SUCCESS;
            }
            else
            {
                // When every ray hits, the target follows the ray whose hit is farthest away. It
                // still sits 5 units out along that ray, whatever the hit distance.
                thisDist = Vector3.Distance(rayOrigin, hit.point);
                if (thisDist > biggestDist)
                {
                    biggestDist = thisDist;
                    ai.WorkingMemory.SetItem<Vector3>("ArcherTarget", rayOrigin + dir * 5.0f);
                }
            }

            rotation = Quaternion.Euler(new Vector3(angle - 20.0f, 0, 0));
            dir = rotation * dir;
        }

        // If no ray is chosen, "ArcherTarget" keeps whatever value it held before this node ran.
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
