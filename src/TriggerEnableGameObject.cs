/*
 * Switches target on or off delay seconds after the first entry, having put it in the opposite
 * state at Start and on every reset. A null target is ignored throughout.
 */
using UnityEngine;

public class TriggerEnableGameObject : SafeTrigger
{
    public enum ENABLE_TYPE
    {
        ENABLE,
        DISABLE,
    }

    public GameObject target;
    public ENABLE_TYPE enableType;

    public float delay;

    public override void Start()
    {
        base.Start();
        if (enableType == ENABLE_TYPE.ENABLE)
            DisableTarget();
        else
            ActivateTarget();
        typeTrigger = TRIGGER_TARGET.ANY;
    }

    public override void TriggerReset()
    {
        // base.TriggerReset cancels a pending switch only when resetteable is set, but the target
        // is returned to its starting state either way.
        base.TriggerReset();

        if (enableType == ENABLE_TYPE.ENABLE)
            DisableTarget();
        else
            ActivateTarget();
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        if (hasTriggered)
            return;
        hasTriggered = true;
        ReseteableTriggered();

        EnableOrDisable();
    }

    void EnableOrDisable()
    {
        if (enableType == ENABLE_TYPE.ENABLE)
            Invoke("ActivateTarget", delay);
        else
            Invoke("DisableTarget", delay);
    }

    /// <summary>
    /// Lets the same switch run without an entering collider: the base call marks and registers the
    /// trigger, then the delayed switch is scheduled.
    /// </summary>
    public override void TriggerStart()
    {
        base.TriggerStart();
        EnableOrDisable();
    }

    public void ActivateTarget()
    {
        if (target == null)
            return;

        target.SetActive(true);
    }

    public void DisableTarget()
    {
        if (target == null)
            return;

        target.SetActive(false);
    }
}
