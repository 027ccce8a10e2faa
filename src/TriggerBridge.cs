/*
 * A bridge that lowers when the local player holds the interact button inside its zone. Entering
 * adds an interact prompt to the interaction bar, and leaving removes it. While the player is
 * inside, a press starts a hold coroutine whose success calls ActivateBridge. ActivateBridge runs
 * DoActivateBridge locally and, in multiplayer, as an RPC on the other clients, so every client
 * plays the animation, rope scroll and sounds and later drops closedCollider. TriggerReset puts
 * the collider and the animator back.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class TriggerBridge : SafeTrigger
{
    public GameObject bridge;

    public GameObject closedCollider;

    public Material rope;

    private PhotonView pView;

    private GameManager gm;

    public float animationDuration = 20f;

    public override void Start()
    {
        base.Start();
        gm = MonoSingleton<GameManager>.instance;
        // Set after base.Start, so in multiplayer a player passes IsMyTarget only if it is the
        // local one.
        typeTrigger = TRIGGER_TARGET.MINE;
        if (gm.GetIsMultiplayer())
        {
            // The view is needed only for the RPC in ActivateBridge; single player never uses it.
            pView = GetComponent<PhotonView>();
            if (pView == null)
            {
                Debug.LogError("No PhotonView found in TriggerBridge");
            }
        }
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);

        if (hasTriggered)
        {
            return;
        }

        gm.GetInteractionBar().AddAction(
            gm.playerInput.Interact.Name,
            UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT,
            true,
            gameObject
        );
    }

    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, true);
    }

    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);
        if (hasTriggered)
        {
            return;
        }
        // Only a Player-tagged object whose PlayerController can interact may start the hold, and
        // only on the frame the button goes down.
        if (!c.gameObject.CompareTag("Player"))
        {
            return;
        }
        if (!c.GetComponent<PlayerController>().CanInteract())
        {
            return;
        }
        if (gm.playerInput.Interact.WasPressed)
        {
            // The condition keeps the hold going only while the player can still interact and the
            // prompt is still on the bar; success calls ActivateBridge, failure calls HoldFail,
            // and progress goes to UpdateHolding.
            StartCoroutine(GARRINO.HoldingButton(gm.playerInput.Interact, () => c.GetComponent<PlayerController>().CanInteract() && gm.GetInteractionBar().ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true), new Action(ActivateBridge), new Action(HoldFail), new Action<float>(UpdateHolding), 0.5f));
        }
    }

    private void ActivateBridge()
    {
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, true);
        DoActivateBridge();
        if (gm.GetIsMultiplayer())
        {
            pView.RPC("DoActivateBridge", PhotonTargets.Others, new object[0]);
        }
    }

    [PunRPC]
    public void DoActivateBridge()
    {
        MonoSingleton<ObjectiveManager>.instance.ClearObjective();
        // Setting hasTriggered stops SafeTrigger.Update from dispatching further enter, stay or
        // exit calls, so the prompt logic ends here.
        hasTriggered = true;
        MoveRope();
        ReseteableTriggered();
        bridge.GetComponent<Animator>().SetTrigger("Activate");
        // closedCollider stays active until animationDuration seconds (20 by default) after
        // activation; any reset cancels this pending call.
        Invoke("DisableCollider", animationDuration);
        MonoSingleton<aiBlackboard>.instance.Noise(bridge.transform.position, 20f);
        MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/ForestBridge/Handle", gameObject);
        MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/ForestBridge/DrawBridge", bridge.gameObject);
    }

    /// <summary>
    /// Skips the base version, because DoActivateBridge itself marks the trigger and registers it.
    /// </summary>
    public override void TriggerStart()
    {
        DoActivateBridge();
    }

    private void MoveRope()
    {
        if (rope != null)
        {
            // Both offsets jump back to zero instantly before scrolling to (4, 4) over 20 seconds,
            // so a repeated activation starts from the same point.
            rope.DOOffset(Vector2.zero, "_MainTex", 0f);
            rope.DOOffset(Vector2.zero, "_SpecGlossMap", 0f);
            var vector = new Vector2(4f, 4f);
            rope.DOOffset(vector, "_MainTex", 20f).SetEase(Ease.InOutCubic);
            rope.DOOffset(vector, "_SpecGlossMap", 20f).SetEase(Ease.InOutCubic);
        }
    }

    private void UpdateHolding(float x)
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, x, true, true);
    }

    private void HoldFail()
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, 0f, true, true);
    }

    public void DisableCollider()
    {
        closedCollider.SetActive(false);
    }

    /// <summary>
    /// base.TriggerReset clears state only when resetteable is set, but the collider, the pending
    /// DisableCollider and the animator are reset either way. The CancelInvoke keeps an earlier
    /// DisableCollider from hiding the collider that was just restored.
    /// </summary>
    public override void TriggerReset()
    {
        base.TriggerReset();
        closedCollider.SetActive(true);
        CancelInvoke();
        bridge.GetComponent<Animator>().SetTrigger("Reset");
    }
}
