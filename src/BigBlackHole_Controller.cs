/*
 * Drives a staged black-hole effect, where each public stage is a separate call. BH_absorb shows
 * the absorb effects, spins the distortion and starts a looping shake. BH_Explode fades the
 * distortion and hole materials, swaps the camera shake, mutes each particle system under
 * AbsorbRoot and hides its parent two seconds later. BH_Dissolve closes the eyes, winds the ground
 * smoke down and stops the shake. In Debugmode the keypad keys 0, 1, 2, 7 and 8 fire these stages
 * by hand.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BigBlackHole_Controller : MonoBehaviour
{
	public Camera TSCamera;

	public GameObject AbsorbRoot;

	public GameObject ExplodeRoot;

	public GameObject SmokeRoot;

	public GameObject YamiEyes;

	public GameObject Distort;

	public GameObject Distortroot;

	public GameObject MainHole;

	public GameObject FloatingEyes;

	public ParticleSystem PinkSmoke;

	public ParticleSystem Smokeground;

	public ParticleSystem SlowPartis;

	public float shakepower = 0.2f;

	public int shakevibrato = 10;

	public float newRotateSpeed = 400f;

	/// <summary>
	/// Filled by BH_Explode. GetComponentsInChildren without includeInactive skips inactive
	/// objects, so if AbsorbRoot is still inactive (absorb never ran) the array is empty and
	/// nothing is muted or hidden.
	/// </summary>
	private ParticleSystem[] AbsList;

	public bool Debugmode;

	private void Start()
	{
	}

	private void Update()
	{
		if (!Debugmode)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Keypad0))
		{
			BH_absorb();
		}
		if (Input.GetKeyDown(KeyCode.Keypad1))
		{
			BH_Explode();
		}
		if (Input.GetKeyDown(KeyCode.Keypad2))
		{
			BH_Dissolve(2f);
		}
		if (Input.GetKeyDown(KeyCode.Keypad7))
		{
			EyesAppear(1f);
		}
		if (Input.GetKeyDown(KeyCode.Keypad8))
		{
			Eyesout(1f);
		}
	}

	public void BH_absorb()
	{
		if (Debugmode)
		{
			Debug.Log("absorb");
		}
		AbsorbRoot.SetActive(value: true);
		Distortroot.GetComponent<RotateOnUpdate>().velocity = new Vector3(0f, 0f, newRotateSpeed);
		TSCamera.GetComponent<CameraSettings>().ShakeCamera2(0.01f, 0f, 3f);
		// SetLoops(-1) repeats the 5-second shake without end, so it keeps running through later
		// stages.
		Distort.transform.DOShakePosition(5f, shakepower, shakevibrato).SetLoops(-1);
	}

	/// <summary>
	/// Renderer.material hands out a per-renderer material instance that is not freed with the
	/// object, so the two instances touched by the fades are destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		Object.DestroyImmediate(Distort.transform.GetComponent<Renderer>().material);
		Object.DestroyImmediate(MainHole.transform.GetComponent<Renderer>().material);
	}

	public void BH_Explode()
	{
		if (Debugmode)
		{
			Debug.Log("Explode");
		}
		ExplodeRoot.SetActive(value: true);
		Distort.transform.GetComponent<Renderer>().material.DOFade(0f, "_Color", 2f);
		Distort.transform.GetComponent<Renderer>().material.DOFloat(0f, "_BumpAmt", 2f);
		MainHole.transform.DOScale(0f, 1f);
		MainHole.transform.GetComponent<Renderer>().material.DOFloat(0f, "_SliceAmount", 1f);
		PinkSmoke.SetEmissionRate(0f);
		SlowPartis.SetEmissionRate(0f);
		AbsList = AbsorbRoot.GetComponentsInChildren<ParticleSystem>();
		TSCamera.GetComponent<CameraSettings>().ShakeCameraStop();
		// The stop comes first so the old light shake (0.01) does not run alongside the new one
		// (0.1).
		TSCamera.GetComponent<CameraSettings>().ShakeCamera2(0.1f, 2f, 3f);
		for (int i = 0; i < AbsList.Length; i++)
		{
			if (Debugmode)
			{
				Debug.Log(i);
				Debug.Log(AbsList.Length);
				Debug.Log(AbsList[i]);
			}
			AbsList[i].SetEmissionRate(0f);
			// The 2-second delay matches the 2-second material fades above.
			StartCoroutine(KillGO(AbsList[i], 2f));
		}
	}

	public void BH_Dissolve(float duration)
	{
		if (Debugmode)
		{
			Debug.Log("Dissolve");
		}
		Eyesout(1f);
		// Tweens the emission rate from its current value down to 0, reading it through the
		// getter; the keypad path uses a duration of 2 seconds.
		DOTween.To(() => Smokeground.GetEmissionRate(), delegate(float x)
		{
			Smokeground.SetEmissionRate(x);
		}, 0f, duration);
		TSCamera.GetComponent<CameraSettings>().ShakeCameraStop();
	}

	private IEnumerator KillGO(ParticleSystem victim, float delay)
	{
		yield return new WaitForSeconds(delay);
		// The parent is deactivated, not the particle system itself, so any siblings under that
		// parent go too.
		victim.transform.parent.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// EyesAppear tweens blend shape 0 toward 0 and Eyesout toward 100, each starting from the
	/// current weight. Both activate SmokeRoot first.
	/// </summary>
	public void EyesAppear(float durationshape)
	{
		SmokeRoot.SetActive(value: true);
		DOTween.To(() => FloatingEyes.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0), delegate(float x)
		{
			FloatingEyes.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, x);
		}, 0f, durationshape);
	}

	public void Eyesout(float durationshape)
	{
		SmokeRoot.SetActive(value: true);
		DOTween.To(() => FloatingEyes.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0), delegate(float x)
		{
			FloatingEyes.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, x);
		}, 100f, durationshape);
	}
}
