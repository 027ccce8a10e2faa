/*
 * Has the warrior controller on the AI body perform a light slash and reports success at once. The
 * component is fetched only on the first start.
 */
using RAIN.Action;
using RAIN.Core;

[RAINAction]
public class LightSlash : RAINAction
{
    private WarriorController wc;

    public LightSlash()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        if (!wc)
        {
            wc = ai.Body.GetComponent<WarriorController>();
        }
    }

    public override ActionResult Execute(AI ai)
    {
        wc.LightSlash();
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
