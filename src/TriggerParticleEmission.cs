/*
 * Starts or stops a list of particle systems when something enters. With enableEmission set, the
 * targets are stopped at start and played delay seconds after entry; otherwise disableEmission
 * stops them on entry. disableOnExit stops them on leaving, and a reset stops them again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerParticleEmission : SafeTrigger
{
    public List<ParticleSystem> targets;
    public bool enableEmission = true;
    public bool disableOnExit = false;
    public float delay = 0f;
    public bool disableEmission = false;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
        // Stopped up front so emission begins only once the trigger is entered.
        if(enableEmission)
        {
            DisableTargets();
        }
    }

    public override void TriggerReset()
    {
        base.TriggerReset();      
        DisableTargets();
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        if (hasTriggered)
        {
            return;
        }
        if (enableEmission)
        {
            // Invoke looks the method up by name, so renaming EnableTargets would silently stop
            // the delayed start.
            Invoke("EnableTargets", delay);
        }
        else if (disableEmission)
        {
            DisableTargets();
        }
    }

    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);
        if (targets == null || targets.Count == 0)
        {
            return;
        }
        if (disableOnExit)
        {
            DisableTargets();
        }
    }

    void EnableTargets()
    {
        if (targets == null || targets.Count == 0)
        {
            return;
        }
        for (int i = 0; i < targets.Count; i++)
        {
            // Null list entries are skipped.
            if (targets[i] != null)
            {
                targets[i].Play();
            }
        }
    }

    private void DisableTargets()
    {
        if (targets == null || targets.Count == 0)
        {
            return;
        }
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null)
            {
                targets[i].Stop();
            }
        }
    }
}
