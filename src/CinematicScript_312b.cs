/*
 * Queues one step that hands the player and yamiko back to their gameplay animators. ExecuteScript
 * makes no Step() call here.
 */
using UnityEngine;

public class CinematicScript_312b : CinematicScript
{
    GameObject yamiko;
    public RuntimeAnimatorController aragamiGameplayAnimator;
    public RuntimeAnimatorController yamikoGameplayAnimator;

    public override void Start()
    {
        base.Start();
        yamiko = GameManager.instance.GetYamiko();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;

        executed = true;

        /******************************/
        /*         STEP 5             */
        /******************************/
        AddCinematicStep(StepFinish);
    }

    void StepFinish()
    {
        // The coroutine runs on this script, so yamiko becomes INVISIBLE about 1 second later, as
        // long as this object stays active.
        StartCoroutine(yamiko.GetComponent<Yamiko>().SetStateWithDelay(Yamiko.YAMIKO_STATE.INVISIBLE, 1.0f, Yamiko.YAMIKO_POSE.Idle));

        // The controllers are swapped before the animators are enabled, so the animators start
        // with the gameplay controllers.
        player.GetComponent<Animator>().runtimeAnimatorController = aragamiGameplayAnimator;
        yamiko.GetComponent<Yamiko>().yamikoAnimator.runtimeAnimatorController = yamikoGameplayAnimator;

        player.GetComponent<Animator>().enabled = true;
        yamiko.GetComponent<Yamiko>().yamikoAnimator.enabled = true;
    }
}
