/*
 * Moves Yami into cover at her current nav point and waits for her to settle. It succeeds only
 * when she is not leaping, is covered and the animator's Crouch value is exactly 1; until then it
 * stays RUNNING.
 */
using RAIN.Core;
using RAIN.Action;
using UnityEngine;
using DG.Tweening;
using static Constants;
[RAINAction()]
public class Y_TakeCover : RAINAction
{

    private YamiController yc;

    public Y_TakeCover()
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
        if (!yc.leaping && yc.covered && yc.eds.animator.GetFloat("Crouch") == 1)
        {
            return RAINAction.ActionResult.SUCCESS;
        }

        // The move starts only when Crouch is exactly 0. Pathing stops, any running "YamiRotation"
        // tween is killed, and half-second tweens move and rotate her onto the nav point before
        // she crouches and hides. Values between 0 and 1 just wait.
        if (yc.eds.animator.GetFloat("Crouch") == 0) //leapFirst
        {
            yc.eds.AbortPathfindAndMovement();
            DOTween.Kill("YamiRotation");
            yc.transform.DOMove(yc.GetCurrentNavPoint().transform.position, 0.5f).SetId("YamiLeap");
            yc.transform.DORotate(yc.GetCurrentNavPoint().GetYamiRot().eulerAngles, 0.5f).SetId("YamiRotation");
            yc.SetIdleCrouch();
            yc.SetStateToHidden();
        }

        return RAINAction.ActionResult.RUNNING;
    }

    public override void Stop(RAIN.Core.AI ai)
    {
        base.Stop(ai);
    }
}
