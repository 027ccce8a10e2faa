/*
 * Triggers the light slash on the body's controller and always succeeds. The controller component
 * is looked up on the AI body only on the first start.
 */
using RAIN.Action;
using RAIN.Core;

[RAINAction]
public class H_LightSlash : RAINAction
{
    private HikaruController hikaruController;

    public H_LightSlash()
    {
    }

    public override void Start(AI ai)
    {
        if (!hikaruController)
        {
            hikaruController = ai.Body.GetComponent<HikaruController>();
        }
        base.Start(ai);
    }

    public override ActionResult Execute(AI ai)
    {
        hikaruController.LightSlash();
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
