/*
 * Puts Yami into her idle state through SetIdle and always succeeds; the controller is read once
 * from working memory under "yc" and cached.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;

[RAINAction()]
public class Y_Stand : RAINAction
{
    private YamiController yc;

    public Y_Stand()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);
        if (!yc)
        {
            yc = ai.WorkingMemory.GetItem<YamiController>("yc");
        }
    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        yc.SetIdle();
        return RAINAction.ActionResult.SUCCESS;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
