/*
 * Queues two steps without starting them. Step4 re-enables the player's CharacterController and
 * triggers Yami's Final animation. Step10 swaps the player's cinematic effects and enables
 * cinematic5; it ignores skipping, so that handoff happens either way.
 */
using UnityEngine;

public class CinematicScript_Final4c : CinematicScript
{
	public GameObject yami;

	public GARRINO_Cinematic2 cinematic5;

	public override void Start()
	{
		base.Start();
	}

	public override void ExecuteScript()
	{
		if (!executed)
		{
			executed = true;
			AddCinematicStep(Step4);
			AddCinematicStep(Step10);
		}
	}

	private void Step4()
	{
		if (!skipping)
		{
			player.GetComponent<CharacterController>().enabled = true;
			yami.GetComponent<Animator>().SetTrigger("Final");
		}
	}

	private void Step10()
	{
		Aragami_Cinematic_FX component = player.GetComponent<Aragami_Cinematic_FX>();
		// Entries 0 to 6 are turned off and 7 to 11 on, so FXList needs at least 12 slots; empty
		// or destroyed slots are skipped by the bool checks.
		for (int i = 0; i < 7; i++)
		{
			GameObject gameObject = component.FXList[i];
			if ((bool)gameObject)
			{
				gameObject.SetActive(value: false);
			}
		}
		for (int j = 7; j < 12; j++)
		{
			GameObject gameObject = component.FXList[j];
			if ((bool)gameObject)
			{
				gameObject.SetActive(value: true);
			}
		}
		cinematic5.enabled = true;
	}
}
