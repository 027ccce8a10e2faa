/*
 * Plays the final strike and hands off to the next cinematic. Start adds AragamiYamiAttack to the
 * player and points its FX controller at Ryo's sword. The queue order, not the step names, sets
 * the sequence: Step0, Step3, Step4, Step2, Step5, Step6. That sequence arms the sword, places the
 * characters and marks Yami dead, then fades to black in slow motion, fades to white at normal
 * speed and zeroes the player's collider radius. Finally it fades the overlay to white, then hides
 * everyone, blacks the overlay and enables the next cinematic. No step checks skipping.
 */
using DG.Tweening;
using UnityEngine;

public class CinematicScript_Final5 : CinematicScript
{
	public GameObject yami;

	public GameObject sora;

	public Transform ryoSword;

	public GARRINO_Cinematic2 cinematicScript_Final6;

	public override void Start()
	{
		base.Start();
		MonoSingleton<GameManager>.instance.GetPlayer().AddComponent<AragamiYamiAttack>();
		player.GetComponent<Aragami_FX_controller>().RyoSwordJoint = ryoSword.gameObject;
	}

	public override void ExecuteScript()
	{
		if (!executed)
		{
			executed = true;
			AddCinematicStep(Step0);
			AddCinematicStep(Step3);
			AddCinematicStep(Step4);
			AddCinematicStep(Step2);
			AddCinematicStep(Step5);
			AddCinematicStep(Step6);
			Step();
		}
	}

	private void Step0()
	{
		player.GetComponent<PlayerController>().sword = ryoSword;
		player.GetComponent<PlayerController>().ChangeToHand();
		ryoSword.gameObject.SetActive(value: true);
		ryoSword.GetComponent<RyoSwordController>().ActivateAura();
		TransformCharacter(player, new Vector3(0f, 2.15f, 20.55f), Quaternion.Euler(0f, 0f, 0f));
		TransformCharacter(yami, new Vector3(0f, 2.929625f, 41.85f), Quaternion.Euler(0f, 180f, 0f));
		yami.GetComponent<EnemyDataScript>().isDead = true;
		yami.GetComponent<CharacterController>().enabled = false;
		yami.GetComponent<YamiController>().DestroyShield();
	}

	private void Step2()
	{
		player.GetComponent<CharacterController>().radius = 0f;
	}

	private void Step3()
	{
		MonoSingleton<AudioManager>.instance.AddPreset("Cinematic");
		gm.CameraFadeToBlack(0f, 0f, ignoreTimeScale: false, Ease.InCubic);
		// Takes the time scale from its current value to 0.05 in 0.001 s of unscaled time, so the
		// slowdown to 5% is almost instant.
		MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, 0.05f, 0.001f, Ease.OutCubic, ignoreTimeScale: true);
	}

	private void Step4()
	{
		gm.CameraFadeToWhite(0f, 0f, ignoreTimeScale: false, Ease.InCubic);
		// Restores the time scale to 1 the same near-instant way.
		MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, 1f, 0.001f, Ease.OutCubic, ignoreTimeScale: true);
	}

	private void Step5()
	{
		// The overlay is first set to transparent white, so the 1.5 s fade goes from clear to full
		// white.
		MonoSingleton<GameManager>.instance.GetFadeUI().color = new Color(1f, 1f, 1f, 0f);
		// SetUpdate(false) runs this fade on scaled time, so a changed time scale would change its
		// speed.
		MonoSingleton<GameManager>.instance.GetFadeUI().DOFade(1f, 1.5f).SetUpdate(isIndependentUpdate: false)
			.SetEase(Ease.InQuint);
	}

	private void Step6()
	{
		// Cancels pending Invoke calls on PlayerController so none fire during the handoff.
		player.GetComponent<PlayerController>().CancelInvoke();
		player.SetActive(value: false);
		yami.SetActive(value: false);
		sora.SetActive(value: false);
		ryoSword.GetComponent<RyoSwordController>().DeactivateAura();
		// Leaves the screen opaque black when the next cinematic is enabled.
		MonoSingleton<GameManager>.instance.GetFadeUI().color = new Color(0f, 0f, 0f, 1f);
		cinematicScript_Final6.enabled = true;
	}
}
