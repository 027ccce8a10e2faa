/*
 * Switches Yami to idle levitation via SetIdleLevitate and always succeeds.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class Y_Levitate : RAINAction
{
    private YamiController yc;

    public Y_Levitate()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        // The controller is read from working memory under "yc" only while the cached field is
        // empty.
        if (!yc)
        {
            yc = ai.WorkingMemory.GetItem<YamiController>("yc");
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        yc.SetIdleLevitate();
        return RAINAction.ActionResult.SUCCESS;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
