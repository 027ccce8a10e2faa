/*
 * Writes the string stored in working memory under "message" to the Unity console, then succeeds.
 */
using RAIN.Action;
using UnityEngine;
using RAIN.Core;

[RAINAction]
public class PrintMessage : RAINAction
{

    public PrintMessage()
    {
    }

    public override void Start(AI ai)
    {
        base.Start(ai);

    }

    public override ActionResult Execute(AI ai)
    {
        Debug.Log(ai.WorkingMemory.GetItem<string>("message"));

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);

    }
}
