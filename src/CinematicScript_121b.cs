/*
 * Queues one finishing step, once per instance, that swaps the player's and yamiko's animators to
 * the inspector-set gameplay controllers and re-enables both animators. ExecuteScript only queues
 * this step and does not call Step.
 */
using UnityEngine;

public class CinematicScript_121b : CinematicScript
{
    GameObject yamiko;
    public RuntimeAnimatorController aragamiGameplayAnimator;
    public RuntimeAnimatorController yamikoGameplayAnimator;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        player = gm.GetPlayer();
        yamiko = gm.GetYamiko();
    }

    public override void ExecuteScript()
    {
        if (executed == true)
        {
            return;
        }
        executed = true;

        AddCinematicStep(StepFinish);
    }

    void StepFinish()
    {
        // The controllers are swapped before the animators are enabled, so each animator starts on
        // its gameplay controller.
        player.GetComponent<Animator>().runtimeAnimatorController = aragamiGameplayAnimator;
        yamiko.GetComponent<Yamiko>().yamikoAnimator.runtimeAnimatorController = yamikoGameplayAnimator;

        player.GetComponent<Animator>().enabled = true;
        yamiko.GetComponent<Yamiko>().yamikoAnimator.enabled = true;
    }
}
