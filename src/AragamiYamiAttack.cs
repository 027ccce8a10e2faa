/*
 * Runs a slow-motion quick-time window. StartQTMode starts a coroutine that eases the time scale
 * toward near zero over 2.2 seconds while checking each frame for the Assassinate input. Pressing
 * it, or the slowdown tween finishing, calls DeflectAttack, which asks GameManager to ramp back to
 * normal speed almost at once.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AragamiYamiAttack : MonoBehaviour {

    public GameObject YamiAttack;
    public GameObject DestroyParticles;

    private float duration = 2.2f;
    

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void DestroyYamiAttack()
    {
        YamiAttack.gameObject.GetComponent<DestroySmallAttack>().DestroySmallKame();
    }

    void StartQTMode()
    {
        StartCoroutine(CatchQTEvent());
    }

    public void AnimateTimeScaleCustom(float from, float to, float time, Ease easeType, bool ignoreTimeScale = true, float delay = 0f)
    {
        // Any running tween with the shared "TimeScale" id is killed first, so two time-scale
        // tweens never drive the scale at once.
        DOTween.Kill("TimeScale", false);
        DOTween.To(MonoSingleton<GameManager>.instance.SetTimeScale, from, to, time)
        .SetEase(easeType)
        .SetDelay(delay)
        .SetUpdate(ignoreTimeScale)
        .OnComplete(DeflectAttack)
        .SetId("TimeScale");
    }

    public void DeflectAttack()
    {
        MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, 1f, 0.002f, Ease.OutCubic);
    }

    IEnumerator CatchQTEvent()
    {

        bool catched = false;
        AnimateTimeScaleCustom(Time.timeScale, 0.00001f, duration, Ease.OutExpo);

        // The loop runs until the input is pressed, even after the slowdown tween has finished and
        // restored normal speed.
        while(!catched)
        {
            if (MonoSingleton<GameManager>.instance.playerInput.Assassinate.IsPressed)
            {
                catched = true;
                DeflectAttack();

            }

            yield return null;
        }
    }



}
