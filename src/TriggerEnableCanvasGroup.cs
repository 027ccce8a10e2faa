/*
 * Fades a CanvasGroupTools target between disabledAlpha and enabledAlpha. The target starts hidden
 * and is shown delay seconds after something stays inside. It is hidden again on reset and, when
 * disableOnExit is set, on exit.
 */
using UnityEngine;
using DG.Tweening;

public class TriggerEnableCanvasGroup : SafeTrigger
{

    public GameObject target;

    public bool disableOnExit;

    public float disabledAlpha;
    public float enabledAlpha = 1;

    public float delay;

    CanvasGroupTools canvas;

    public override void Start()
    {
        base.Start();
        // Without a target, the component removes itself.
        if (target == null)
        {
            Destroy(this);
            return;
        }
        typeTrigger = TRIGGER_TARGET.ANY;

        canvas = target.GetComponent<CanvasGroupTools>();
        canvas.SetDesiredAlpha(disabledAlpha);
    }

    public override void TriggerReset()
    {
        base.TriggerReset();

        if(canvas != null)
        {
            canvas.SetDesiredAlpha(disabledAlpha);
        }
    }

    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);
        if (hasTriggered)
            return;

        // hasTriggered is never set here, so each stay frame queues one more Trigger call; they
        // all set the same alpha.
        Invoke("Trigger", delay);
    }

    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);
        if (disableOnExit)
        {
            // The shows still queued by the stay frames are dropped, or they bring the group back.
            CancelInvoke("Trigger");
            canvas.SetDesiredAlpha(disabledAlpha);
        }
    }

    void Trigger()
    {
        canvas.SetDesiredAlpha(enabledAlpha);
    }

}
