/*
 * Stages the transition into the final boss fight. After placing Yami and the player, Yami leaps
 * (not on a multiplayer non-master) and the player leaps. SetBossFight then rebuilds the arena
 * state directly: it kills all tweens, repositions characters, removes cinematic props along with
 * Final3b's clones and title, and drops the bow and the old sword at fixed spots. It also makes
 * Ryo's sword the player's sheathed sword, respawns at checkpoint 1, starts the fight and shows
 * the chapter title. Step3 calls it even while skipping, so a skipped cinematic still ends in the
 * same fight setup.
 */
using UnityEngine;

public class CinematicScript_Final3c : CinematicScript
{
	public GameObject yami;

	public GameObject yamiLeapLocation;

	public GameObject aragamiLeapLocation;

	public GameObject yamiko;

	public GameObject sora;

	public GameObject raven;

	public GameObject ryoSword;

	public GameObject aragamiSword;

	public GameObject bow;

	public GameObject[] talismans;

	public GameObject blackHole;

	public GameObject lightSeal;

	public CinematicScript_Final3b cinematicScript_Final3b;

	public GameObject ryoSwordPrefab;

	public override void Start()
	{
		base.Start();
		// Caches the player's current sword before SetBossFight replaces the player's sword
		// reference, so the old one can still be dropped afterwards.
		aragamiSword = pController.sword.gameObject;
	}

	public override void ExecuteScript()
	{
		if (!executed)
		{
			executed = true;
			AddCinematicStep(Step0);
			AddCinematicStep(Step1);
			AddCinematicStep(Step2);
			AddCinematicStep(Step3);
			// Unlike Final3b, this starts the first step immediately after queuing.
			Step();
		}
	}

	private void Step0()
	{
		if (!skipping)
		{
			TransformCharacter(yami, new Vector3(0.04300835f, 0f, 5.445861f), Quaternion.Euler(0f, 180f, 0f));
			TransformCharacter(player, new Vector3(0.1643886f, 0f, -1.106932f), Quaternion.Euler(0f, 0f, 0f));
		}
	}

	private void Step1()
	{
		if (!skipping && !gm.MultiAndNonMaster())
		{
			yami.GetComponent<YamiController>().Leap(yamiLeapLocation.transform.position);
		}
	}

	private void Step2()
	{
		if (!skipping)
		{
			player.GetComponent<ShadowSystemsController>().LeapCinematic(aragamiLeapLocation.transform.position, aragamiLeapLocation.transform.rotation.eulerAngles, 0.8f);
		}
	}

	private void Step3()
	{
		SetBossFight();
	}

	public void SetBossFight()
	{
		// Stops every running tween in the game, including looping ones from other scripts, so
		// none can overwrite the positions and values set below.
		DG.Tweening.DOTween.KillAll();
		LevelState.instance.ResetTemporaryFolder();
		TransformCharacter(yami, yamiLeapLocation.transform.position, yamiLeapLocation.transform.rotation);
		yami.transform.FindChild("Model").gameObject.SetActive(value: true);
		yami.transform.FindChild("Effects").gameObject.SetActive(value: true);
		TransformCharacter(sora, new Vector3(1.389f, 0f, 1.574f), Quaternion.Euler(0f, 92.8614f, 0f));
		sora.GetComponent<Animator>().SetTrigger("SetBossFight");
		sora.GetComponent<SoraFX>().SetShine(0f);
		yamiko.SetActive(value: false);
		raven.SetActive(value: false);
		Object.Destroy(blackHole);
		Object.Destroy(lightSeal);
		GameObject[] allTalismans = talismans;
		foreach (GameObject talisman in allTalismans)
		{
			Object.Destroy(talisman);
		}
		cinematicScript_Final3b.DestroyClones();
		if ((bool)cinematicScript_Final3b.yamiTitle)
		{
			cinematicScript_Final3b.yamiTitle.SetActive(value: false);
		}
		// Unparenting first lets the world position and rotation that follow take effect
		// regardless of the previous parent.
		bow.transform.parent = null;
		bow.transform.position = new Vector3(-7.83f, 0.02f, 4.45f);
		bow.transform.rotation = Quaternion.Euler(359.9036f, 101.3414f, 179.9807f);
		aragamiSword.transform.parent = null;
		aragamiSword.transform.position = new Vector3(6.29f, 0.05f, -0.72f);
		aragamiSword.transform.rotation = Quaternion.Euler(359.9228f, 231.7217f, 0.06097879f);
		ryoSword.SetActive(value: true);
		RyoSwordController ryoSwordController = ryoSword.GetComponent<RyoSwordController>();
		ryoSwordController.DeactivateAura();
		PlayerController playerController = MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<PlayerController>();
		playerController.sword = ryoSword.transform;
		// Both the stored swordLocal* fields and the live transform get the same values so the two
		// stay in agreement.
		playerController.sword.SetParent(playerController.boneSheathe);
		playerController.swordLocalRotation = Quaternion.Euler(0f, 2.664436f, 0f);
		playerController.sword.transform.localRotation = Quaternion.Euler(0f, 2.664436f, 0f);
		playerController.swordLocalPosition = new Vector3(-0.0006f, 0f, -0.0318f);
		playerController.sword.transform.localPosition = new Vector3(-0.0006f, 0f, -0.0318f);
		playerController.swordLocalScale = Vector3.one * 0.8332338f;
		playerController.sword.transform.localScale = Vector3.one * 0.8332338f;
		// The Contains checks keep the extra materials list free of duplicates if SetBossFight
		// runs more than once.
		foreach (Material swordMaterial in ryoSwordController.swordRenderer.materials)
		{
			if (!playerController.extraMaterials.Contains(swordMaterial))
			{
				playerController.extraMaterials.Add(swordMaterial);
			}
		}
		foreach (Material clothMaterial in ryoSwordController.clothRenderer.materials)
		{
			if (!playerController.extraMaterials.Contains(clothMaterial))
			{
				playerController.extraMaterials.Add(clothMaterial);
			}
		}
		// false: the checkpoint is taken without saving the game. The scene is not reset, so the staging above is kept.
		LevelState.instance.RespawnAtCheckpoint(1, false);
		// Runs after the respawn, so the fight begins from the checkpoint state.
		YamiBossFight.instance.StartBossFight();
		gm.GetChapterTitleUI().TriggerTitle(LevelState.instance.currentSceneData.GetTranslatedTitle());
	}
}
