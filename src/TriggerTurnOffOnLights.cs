/*
 * On entry, after delay seconds, turns every assigned light off or on through its
 * PointLightScript, depending on modeTurnOff, with 1 as the first argument. With disableOnTrigger
 * cleared, every entry repeats this.
 */
using UnityEngine;
using System.Collections;

public class TriggerTurnOffOnLights : SafeTrigger
{

    public Light[] lights;
    public float delay = 0f;
    public bool modeTurnOff = true;
    public bool disableOnTrigger = true;

    protected override void DoTriggerEnter(Collider c)
    {
        // DoTrigger is public, so calling it directly runs the sequence without this check.
        if (disableOnTrigger && hasTriggered)
        {
            return;
        }
        DoTrigger();
    }

    public void DoTrigger()
    {
        hasTriggered = true;
        ReseteableTriggered();
        StartCoroutine(DoTriggerStart());
    }

    public IEnumerator DoTriggerStart()
    {
        yield return new WaitForSeconds(delay);
        if (modeTurnOff)
        {
            foreach (Light l in lights)
            {
                // Null entries are skipped; each light needs a PointLightScript component.
                if(l != null)
                {
                    l.GetComponent<PointLightScript>().TurnOff(1f, false);
                }
            }
        }
        else
        {
            foreach (Light l in lights)
            {
                if (l != null)
                {
                    l.GetComponent<PointLightScript>().TurnOn(1f, false);
                }
            }
        }
    }
    
}
