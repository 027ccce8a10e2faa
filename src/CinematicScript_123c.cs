/*
 * Queues a single closing step. That step starts a delayed switch of Yamiko to invisible in the
 * Idle pose and swaps both characters' animators to the gameplay controllers. ExecuteScript only
 * queues StepFinish; it does not call Step itself.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_123c : CinematicScript
{
    GameObject yamiko;
    public RuntimeAnimatorController aragamiGameplayAnimator;
    public RuntimeAnimatorController yamikoGameplayAnimator;

    public override void Start()
    {
        base.Start();
        // After base.Start, player is reassigned from the game manager.
        player = gm.GetPlayer();
        yamiko = gm.GetYamiko();
    }

    public override void ExecuteScript()
    {
        if (executed)
            return;
        executed = true;
        
        AddCinematicStep(StepFinish);
    }

    void StepFinish()
    {
        // The state change runs as a coroutine on this component. The animator swaps below
        // therefore happen right away, while the state change waits out its delay argument of 1.
        StartCoroutine(yamiko.GetComponent<Yamiko>().SetStateWithDelay(Yamiko.YAMIKO_STATE.INVISIBLE, 1, Yamiko.YAMIKO_POSE.Idle));
        player.GetComponent<Animator>().runtimeAnimatorController = aragamiGameplayAnimator;
        yamiko.GetComponent<Yamiko>().yamikoAnimator.runtimeAnimatorController = yamikoGameplayAnimator;
    }
}
