/*
 * Does nothing and always succeeds, filling any behaviour tree slot that needs an action without
 * side effects.
 */
using RAIN.Core;
using RAIN.Action;

[RAINAction()]
public class Void : RAINAction
{
    public Void()
    {
    }

    public override void Start(RAIN.Core.AI ai)
    {
        base.Start(ai);

    }
    public override RAINAction.ActionResult Execute(RAIN.Core.AI ai)
    {
        return RAINAction.ActionResult.SUCCESS;
    }   

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
