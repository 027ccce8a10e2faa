/*
 * Queues one step and guards it so it runs once per instance. In multiplayer the step moves the
 * player to the level's first checkpoint. It then kills any running fade tweens by id and sets the
 * camera fade to 1.
 */
using UnityEngine;
using DG.Tweening;

public class CinematicScript_111 : CinematicScript
{
    public override void ExecuteScript()
    {
        if(executed == true)
        {
            return;
        }
        executed = true;

        AddCinematicStep(Step1);     

        Step();
    }

    void Step1()
    {
        if(gm.GetIsMultiplayer())
        {
            gm.GetPlayer().transform.position = MonoSingleton<LevelState>.instance.checkpoints[0].transform.position;
            gm.GetPlayer().transform.rotation = MonoSingleton<LevelState>.instance.checkpoints[0].transform.rotation;
        }

		// Both fade tweens are killed first so that neither keeps animating the fade after it is
		// set below.
		if (DG.Tweening.DOTween.IsTweening ("FadeToWhite")) {
			DG.Tweening.DOTween.Kill ("FadeToWhite");
		}
		if (DG.Tweening.DOTween.IsTweening ("FadeToBlack")) {
			DG.Tweening.DOTween.Kill ("FadeToBlack");
		}
        MonoSingleton<GameManager>.instance.SetCameraFade(1.0f);
    }
}
