/*
 * Shows a list of credit lines one at a time, each at a random message position, once per trigger.
 * typeTrigger keeps its inspector value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerCredits : SafeTrigger
{
    public List<string> credits;
    public List<int> posiblePositions = new List<int>();
    public float startDelay = 2.5f;
    public float inbetweenDelay = 2.5f;
    public float creditDuration = 5;



    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);

        if (hasTriggered)
            return;
        if (!isEnabled)
            return;

        // An empty position list falls back to positions 0 to 3.
        if(posiblePositions.Count == 0)
        {
            posiblePositions.Add(0);
            posiblePositions.Add(1);
            posiblePositions.Add(2);
            posiblePositions.Add(3);
        }

        hasTriggered = true;
        StartCoroutine(DoCredits());
    }

    public IEnumerator DoCredits()
    {
        int pos = -1;
        int prev = -1;
        float n = 0;
        while(n < startDelay)
        {
            n += Time.deltaTime;
            yield return null;
        }
        // Each credit shows for creditDuration, and the next one starts inbetweenDelay +
        // creditDuration later; with the defaults, that is 2.5 s to the first credit and then one
        // every 7.5 s. Example: with positions {0,1,2,3} and a previous pick of 2, the draw
        // repeats until it is not 2. With the single position {3}, later credits reuse 3, because
        // the loop runs only when i is 0.
        for(int i = 0; i < credits.Count; i++)
        {
            string s = credits[i];
            // Picks a position that differs from the previous credit's, when more than one is set.
            while(pos == prev && (i == 0 || posiblePositions.Count > 1))
            {
                pos = posiblePositions[Random.Range(0, posiblePositions.Count)];
            }
            prev = pos;
            MonoSingleton<GameManager>.instance.GetEventMessageUI().TriggerMessage((UIEventMessage.EVENT_POSITION)pos, s, creditDuration);
            n = 0;
            while (n < inbetweenDelay + creditDuration)
            {
                n += Time.deltaTime;
                yield return null;
            }
        }
        yield return null;
    }
}
