/*
 * Plays a three-step clone cinematic around the player. At start, eight Yamiko clones are made,
 * parked far off and set fully dissolved, and Yami's model and effects are hidden. Step1 brings
 * the clones in one by one in a ring facing the player. Step2 dissolves them, hides the real
 * Yamiko and reveals Yami. Step3 shows the title and destroys the clones. ExecuteScript only
 * queues the steps, and each step does nothing while skipping.
 */
using DG.Tweening;
using UnityEngine;

public class CinematicScript_Final3b : CinematicScript
{
	/// <summary>
	/// Sets both the pool size and, with the 45-degree step below, the ring: 8 × 45 = 360, so the
	/// clones close a full circle.
	/// </summary>
	private int numClones = 8;

	public GameObject yami;

	public GameObject yamiko;

	public GameObject YamikoDissolveFx;

	public GameObject YamikoAppearFx;

	public GameObject yamiTitle;

	public RuntimeAnimatorController yamikoCloneAnimator;

	private GameObject[] clones;

	public override void Start()
	{
		base.Start();
		clones = new GameObject[numClones];
		yamiko.GetComponent<Yamiko>().Disappear(1f);
		for (int i = 0; i < numClones; i++)
		{
			Vector3 position = new Vector3(-1000f, -1000f, -1000f);
			GameObject gameObject = Object.Instantiate(yamiko, position, Quaternion.identity) as GameObject;
			// Appends the index so every clone gets a distinct name.
			gameObject.name += i;
			gameObject.tag = "Untagged";
			gameObject.SetActive(value: true);
			Yamiko component = gameObject.GetComponent<Yamiko>();
			float endValue = 0f;
			// A zero-length tween from 0 to 1 drives the dissolve straight to 1, the dissolved end
			// that Step1 tweens away from, so clones start invisible.
			DOTween.To(component.SetShaderDissolve, endValue, 1f, 0f);
			clones.SetValue(gameObject, i);
		}
		yami.SetActive(value: true);
		yami.transform.FindChild("Model").gameObject.SetActive(value: false);
		yami.transform.FindChild("Effects").gameObject.SetActive(value: false);
	}

	public override void ExecuteScript()
	{
		if (!executed)
		{
			executed = true;
			AddCinematicStep(Step1);
			AddCinematicStep(Step2);
			AddCinematicStep(Step3);
		}
	}

	private void Step1()
	{
		if (!skipping)
		{
			StartCoroutine(CloneYamikos());
		}
	}

	private System.Collections.IEnumerator CloneYamikos()
	{
		for (int i = 0; i < numClones; i++)
		{
			GameObject clone = clones[i];
			// Each clone is put 2 units in front of the player, then swung around the player by
			// 45·i degrees (i = 2 gives 90°) and turned to face the player.
			TransformCharacter(clone, player.transform.TransformPoint(new Vector3(0f, 0f, 2f)), Quaternion.identity);
			clone.transform.RotateAround(player.transform.position, Vector3.up, 45 * i);
			Vector3 relativePos = player.transform.position - clone.transform.position;
			Quaternion rotation = Quaternion.LookRotation(relativePos);
			clone.transform.transform.rotation = rotation;
			float dissolveAmount = 1f;
			DOTween.To(clone.GetComponent<Yamiko>().SetShaderDissolve, dissolveAmount, 0f, 0.5f);
			GameObject yamifx = Object.Instantiate(YamikoAppearFx, clone.transform.position, clone.transform.rotation) as GameObject;
			yamifx.tag = "Temp";
			clone.GetComponent<Animator>().runtimeAnimatorController = yamikoCloneAnimator;
			// i % 5 yields selectors 0 to 4, so clones 5 to 7 reuse selectors 0 to 2.
			clone.GetComponent<Animator>().SetInteger("Selector", i % 5);
			// With 0.2 s between clones, all eight are in place after about 1.6 s.
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void Step2()
	{
		if (!skipping)
		{
			for (int i = 0; i < numClones; i++)
			{
				Yamiko component = clones[i].GetComponent<Yamiko>();
				float endValue = 0f;
				DOTween.To(component.SetShaderDissolve, endValue, 1f, 0.5f);
				Object.Instantiate(YamikoDissolveFx, clones[i].transform.position, clones[i].transform.rotation);
			}
			yamiko.SetActive(value: false);
			yami.transform.FindChild("Model").gameObject.SetActive(value: true);
			yami.transform.FindChild("Effects").gameObject.SetActive(value: true);
		}
	}

	private void Step3()
	{
		if (!skipping)
		{
			yamiTitle.SetActive(value: true);
			DestroyClones();
		}
	}

	/// <summary>
	/// Also called from CinematicScript_Final3c.SetBossFight. The bool cast is false for destroyed
	/// objects, so a second call skips clones that are already gone.
	/// </summary>
	public void DestroyClones()
	{
		for (int i = 0; i < numClones; i++)
		{
			if ((bool)clones[i])
			{
				Object.Destroy(clones[i]);
			}
		}
	}
}
