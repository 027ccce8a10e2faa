/*
 * Succeeds when the controller's light sphere count check returns false and fails when it returns
 * true, so the tree can branch on it.
 */
using RAIN.Action;
using RAIN.Core;
using RAIN.Minds;


[RAINAction]
public class H_CheckLightSpheres : RAINAction
{
    private HikaruController hc;
    public H_CheckLightSpheres()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

        if (!hc)
        {
            // The controller is read from working memory under the key "hc".
            hc = ai.WorkingMemory.GetItem<HikaruController>("hc");
        }
    }

    public override ActionResult Execute(AI ai)
    {
        if (!hc.CheckNumOfCurrentLightSpheres())
        {
            return ActionResult.SUCCESS;
        }

        return ActionResult.FAILURE;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
