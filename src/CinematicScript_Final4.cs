/*
 * Plays ten queued steps that hand Ryo's sword to the player. Start caches the Raven component and
 * makes Yami visible 2.1 s later. The steps place the player, Yami and raven, swap the player's
 * sword and cancel any dissolve, and make Yami leap. They then lay the sword on the ground, show
 * the raven and aura, flash the flare on and off, fly the raven along its path, fake-leap the
 * player, light the sword aura, and finally restore normal time and hide the raven.
 */
using DG.Tweening;
using UnityEngine;

public class CinematicScript_Final4 : CinematicScript
{
	public GameObject yami;

	public Transform ryoSword;

	public GameObject raven;

	public GameObject kiboAura;

	public GameObject flare;

	private Raven ravenScript;

	public SpiritPath ravenPath;

	public override void Start()
	{
		base.Start();
		ravenScript = raven.GetComponent<Raven>();
		// Invoke finds the method by its name string, so renaming SetYamiStateToVisible stops this
		// call without a compile error.
		Invoke("SetYamiStateToVisible", 2.1f);
	}

	private void SetYamiStateToVisible()
	{
		yami.GetComponent<YamiController>().SetStateToVisible();
	}

	public override void ExecuteScript()
	{
		if (executed)
		{
			return;
		}
		executed = true;
		AddCinematicStep(Step0);
		AddCinematicStep(Step00);
		AddCinematicStep(Step1);
		AddCinematicStep(Step11);
		AddCinematicStep(Step11b);
		AddCinematicStep(Step11c);
		AddCinematicStep(Step12);
		AddCinematicStep(Step2);
		AddCinematicStep(Step3);
		AddCinematicStep(Step4);
		Step();
	}

	private void Step0()
	{
		if (!skipping)
		{
			raven.SetActive(value: false);
			TransformCharacter(player, new Vector3(0f, 0f, 18.5f), Quaternion.Euler(0f, 180f, 0f));
			TransformCharacter(yami, new Vector3(0f, 0f, 18.5f), Quaternion.Euler(0f, 180f, 0f));
			TransformCharacter(raven, new Vector3(0f, 4.651f, 17.3f), Quaternion.Euler(0f, 0f, 0f));
			// The old sword is hidden before the reference is replaced; afterwards this script has
			// no handle left to it.
			player.GetComponent<PlayerController>().sword.gameObject.SetActive(value: false);
			player.GetComponent<PlayerController>().sword = ryoSword;
			player.GetComponent<Aragami_FX_controller>().RyoSwordJoint = ryoSword.gameObject;
			player.GetComponent<PlayerController>().ChangeToHand();
			ryoSword.gameObject.SetActive(value: true);
			// Kills any tween with the id AragamiDissolve first, so a running tween cannot
			// overwrite the dissolve value of 0 set next.
			DOTween.Kill("AragamiDissolve");
			player.GetComponent<PlayerController>().SetShaderDissolve(0f);
			YamiController component = yami.GetComponent<YamiController>();
			component.SetStateToVisible();
			component.StopAllCoroutines();
			MonoSingleton<AudioManager>.instance.StopEvent("Misc/YamiHeartbeat");
		}
	}

	private void Step00()
	{
		if (!skipping)
		{
			yami.GetComponent<YamiController>().LeapCinematic(0.1f);
		}
	}

	private void Step1()
	{
		if (!skipping)
		{
			// Requires an active object named Cinematics in the scene; Find returns null otherwise
			// and the line throws.
			ryoSword.transform.parent = GameObject.Find("Cinematics").transform;
			ryoSword.transform.position = new Vector3(0.3386446f, 0.06774434f, 3.851979f);
			ryoSword.transform.rotation = Quaternion.Euler(4.121411f, 77.3689f, 162.2188f);
		}
	}

	private void Step11()
	{
		if (!skipping)
		{
			raven.SetActive(value: true);
			kiboAura.SetActive(value: true);
		}
	}

	private void Step11b()
	{
		if (!skipping)
		{
			flare.SetActive(value: true);
		}
	}

	private void Step11c()
	{
		if (!skipping)
		{
			flare.SetActive(value: false);
		}
	}

	private void Step12()
	{
		if (!skipping)
		{
			ravenScript.LinkFly(ravenPath);
		}
	}

	private void Step2()
	{
		if (!skipping)
		{
			player.GetComponent<ShadowSystemsController>().LeapFake(new Vector3(0f, 0f, 4f));
		}
	}

	private void Step3()
	{
		if (!skipping)
		{
			player.GetComponent<PlayerController>().ChangeToHand();
			ryoSword.gameObject.GetComponent<RyoSwordController>().ActivateAuraquick(1f);
		}
	}

	private void Step4()
	{
		if (!skipping)
		{
			// Puts time back at normal speed for whatever comes after this cinematic.
			MonoSingleton<GameManager>.instance.SetTimeScale(1f);
			raven.SetActive(value: false);
		}
	}
}
