/*
 * On the local player's entry, turns the main camera toward lookAtTarget after delay seconds
 * through CameraController, and can cancel the look on exit. CancelTrigger can stop the coroutine
 * while it is still waiting, and either path may switch the trigger off through isEnabled.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class TriggerCameraLookAt : SafeTrigger
{
    public Transform lookAtTarget;

    public float delay = 0;
    public float duration = 1.5f;

    public bool disableOnExit = true;
    public bool disableUI = true;
    public bool followPlayer = true;
    public bool disableComponentOnTrigger = true;
    public bool disableComponentOnExit = true;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.MINE;
    }


    protected override void DoTriggerEnter(Collider c)
    {
        if (hasTriggered && disableComponentOnTrigger) return;

        // Without a CameraController on the main camera, nothing starts and the trigger stays
        // unfired.
        CameraController camController = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<CameraController>();
        if (camController == null)
        {
            return;
        }
        // Started by name because StopCoroutine("DoTrigger") only stops coroutines started with
        // the string overload.
        StartCoroutine("DoTrigger");
        hasTriggered = true;
    }

    protected override void DoTriggerExit(Collider c)
    {
        if (!disableOnExit)
            return;
        CancelTrigger();
    }

    public IEnumerator DoTrigger()
    {
        yield return new WaitForSeconds(delay);
        CameraController camController = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<CameraController>();

        camController.SetLookAtTarget(lookAtTarget.position, disableUI, duration, followPlayer, -1, 0, Ease.InQuad, Ease.OutQuad);
        if (disableComponentOnTrigger)
            isEnabled = false;
    }

    public void CancelTrigger()
    {
        // Stopping the coroutine first means that a look still waiting on its delay never starts.
        StopCoroutine("DoTrigger");
        CameraController camController = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<CameraController>();
        if (camController == null)
        {
            return;
        }
        camController.CancelLookAtTarget();
        if (disableComponentOnExit)
            isEnabled = false;
    }


}
