/*
 * Plays the closing scene, queued as Step0, Step4, Step5, Step6, Step7 and Step8; Step3 is never
 * queued. Step0 mounts Ryo's sword on swordTransform with an identity local transform, swaps the
 * hidden and shown groups, and replaces the column, podium, cloud and skybox materials. The
 * following steps fade in from white, fade out the outer godrays, slide the inner godrays to their
 * targets, add the credits to the global canvas and load the next level.
 */
using DG.Tweening;
using UnityEngine;

public class CinematicScript_Final6 : CinematicScript
{
	public Transform ryoSword;

	public Transform swordTransform;

	public GameObject toHide;

	public GameObject toUnhide;

	public MeshRenderer podium;

	public Material podiumMaterial;

	public MeshRenderer[] columns;

	public Material columnMaterial;

	public MeshRenderer[] godraysIn;

	public MeshRenderer[] godraysOut;

	public Transform[] godraysTransforms;

	public MeshRenderer clouds;

	public Material cloudsMaterial;

	public Material skyboxMaterial;

	public GameObject creditsPrefab;

	public override void Start()
	{
		base.Start();
	}

	public override void ExecuteScript()
	{
		if (!executed)
		{
			executed = true;
			AddCinematicStep(Step0);
			AddCinematicStep(Step4);
			AddCinematicStep(Step5);
			AddCinematicStep(Step6);
			AddCinematicStep(Step7);
			AddCinematicStep(Step8);
			Step();
		}
	}

	private void Step0()
	{
		ryoSword.transform.SetParent(swordTransform);
		ryoSword.transform.localRotation = Quaternion.identity;
		ryoSword.transform.localPosition = Vector3.zero;
		ryoSword.transform.localScale = Vector3.one;
		toHide.SetActive(value: false);
		toUnhide.SetActive(value: true);
		MeshRenderer[] array = columns;
		foreach (MeshRenderer meshRenderer in array)
		{
			meshRenderer.material = columnMaterial;
		}
		podium.material = podiumMaterial;
		clouds.material = cloudsMaterial;
		RenderSettings.skybox = skyboxMaterial;
		// Recomputes environment lighting from the new skybox; without it ambient light would
		// still come from the old one.
		DynamicGI.UpdateEnvironment();
	}

	private void Step3()
	{
		gm.CameraFadeToBlack(0f, 1f, ignoreTimeScale: false, Ease.InCubic);
	}

	private void Step4()
	{
		gm.CameraFadeToWhite(0f, 1f, ignoreTimeScale: false, Ease.InCubic);
	}

	private void Step5()
	{
		MeshRenderer[] array = godraysOut;
		foreach (MeshRenderer meshRenderer in array)
		{
			// Tweens _InvFade on each outer godray material to 0 over 5 s with an OutExpo ease.
			meshRenderer.material.DOFloat(0f, "_InvFade", 5f).SetEase(Ease.OutExpo);
		}
	}

	private void Step6()
	{
		// godraysIn and godraysTransforms are paired by index, so godraysTransforms must be at
		// least as long as godraysIn.
		for (int i = 0; i < godraysIn.Length; i++)
		{
			godraysIn[i].transform.DOMove(godraysTransforms[i].position, 3f, snapping: false).SetEase(Ease.OutCubic);
		}
	}

	private void Step7()
	{
		GameObject gameObject = Object.Instantiate(creditsPrefab);
		gameObject.transform.SetParent(gm.GetCanvasGlobal().transform);
		// Zero offsets make the credits rect match its anchors exactly inside the canvas.
		gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
		gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
	}

	private void Step8()
	{
		NextLevel();
	}
}
