/*
 * Fades a tutorial message in when something enters and out when the summon raven input is pressed
 * while inside; leaving changes nothing.
 */
using UnityEngine;

public class TriggerTutorialObjective : SafeTrigger
{
    public CanvasGroupTools canvasGroupToolsTutorialMsg;

    protected override void DoTriggerEnter(Collider c)
    {
        canvasGroupToolsTutorialMsg.SetDesiredAlpha(1f);
    }

    protected override void DoTriggerExit(Collider c)
    {
      
    }

    protected override void DoTriggerStay(Collider c)
    {
        if (GameManager.instance.playerInput.SummonRaven.WasPressed)
        {
            canvasGroupToolsTutorialMsg.SetDesiredAlpha(0f);
        }
    }
}
