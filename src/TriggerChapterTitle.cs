/*
 * Shows the current scene's translated chapter title once, delay seconds after the local player
 * enters.
 */
using UnityEngine;
using System.Collections;

public class TriggerChapterTitle : SafeTrigger
{
    public float delay;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.MINE;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        if (hasTriggered)
        {
            return;
        }
        hasTriggered = true;

        StartCoroutine(TriggerTitle());
    }

    public IEnumerator TriggerTitle()
    {
        float x = 0;
        // Counts scaled frame time. With a delay of 0 the loop is skipped, and the title shows
        // during the StartCoroutine call.
        while (x < delay)
        {
            x += Time.deltaTime;
            yield return null;
        }
        MonoSingleton<GameManager>.instance.GetChapterTitleUI().TriggerTitle(MonoSingleton<LevelState>.instance.currentSceneData.GetTranslatedTitle(), -1, 0);
    }

    

}
