/*
 * Sends the light sphere closest to the last sensed point toward that point, raised 1.5 units,
 * with a value of 3 passed alongside. It fails only when no sphere is found.
 */
using RAIN.Action;
using RAIN.Core;
using UnityEngine;
using RAIN.Minds;


[RAINAction]
public class H_SendLightSphere : RAINAction
{
    private EnemyDataScript eds;
    private HikaruController hc;

    public H_SendLightSphere()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!eds)
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");

        if (!hc)
            hc = ai.Body.GetComponent<HikaruController>();
    }

    public override ActionResult Execute(AI ai)
    {
        Vector3 target = ai.WorkingMemory.GetItem<Vector3>("lastPointSensed");
        // A zero point means nothing has been sensed, so the action succeeds without sending
        // anything and the tree is not stopped here.
        if (target == Vector3.zero)
        {
            return ActionResult.SUCCESS;
        }

        LightSphereInstantiator lightSphereController = hc.GetClosestLightSphere(target);
        if (lightSphereController != null)
        {
            lightSphereController.SetLightTarget(ai.WorkingMemory.GetItem<Vector3>("lastPointSensed") + Vector3.up * 1.5f, 3f);
            return ActionResult.SUCCESS;
        }

        return ActionResult.FAILURE;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
