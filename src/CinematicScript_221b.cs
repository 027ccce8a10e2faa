using UnityEngine;
using DG.Tweening;

/// <summary>
/// Queues one closing step without calling Step. That step starts a delayed switch of Yamiko to
/// invisible and puts the gameplay animator controllers on both characters.
/// </summary>
public class CinematicScript_221b : CinematicScript
{
    GameObject yamiko;
    public RuntimeAnimatorController aragamiGameplayAnimator;
    public RuntimeAnimatorController yamikoGameplayAnimator;

    public override void Start()
    {
        base.Start();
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
        // Run as a coroutine, the invisibility change waits out its delay argument of 1, while the
        // two controller swaps below take effect at once.
        StartCoroutine(yamiko.GetComponent<Yamiko>().SetStateWithDelay(Yamiko.YAMIKO_STATE.INVISIBLE, 1, Yamiko.YAMIKO_POSE.Idle));
        player.GetComponent<Animator>().runtimeAnimatorController = aragamiGameplayAnimator;
        yamiko.GetComponent<Yamiko>().yamikoAnimator.runtimeAnimatorController = yamikoGameplayAnimator;
    }
}
