/*
 * Runs a checkpoint shrine that the local player opens by holding the interact input inside its
 * trigger. A completed hold calls TriggerStart, which opens the shrine: the prompt is removed, the
 * player's Ki reset, the Open animation, sound and light tween played, and its ObjectiveManager
 * marker removed. Start and TriggerReset close it again, darken the lights and re-add the marker.
 * While hasTriggered is set, enter, stay and exit return early.
 */
using DG.Tweening;
using Photon;
using System.Collections.Generic;
using UnityEngine;

public class Shrine : SafeTrigger
{
    public List<Light> lights;

    private GameManager gm;
    private Animator anim;

    public override void Awake()
    {
        base.Awake();

        gm = MonoSingleton<GameManager>.instance;
        anim = GetComponent<Animator>();
    }

    public override void Start()
    {
        base.Start();

        // Sets the trigger target to MINE and closes the shrine, so every shrine begins closed and
        // with a marker.
        typeTrigger = TRIGGER_TARGET.MINE;
        ResetShrine();
    }

    public override void TriggerStart()
    {
        base.TriggerStart();
        ActivateShrine();
    }

    public override void TriggerReset()
    {
        base.TriggerReset();
        ResetShrine();
    }

    /// <summary>
    /// Offers the interact prompt only to the local player, and only if that player can interact
    /// when entering.
    /// </summary>
    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);

        if (hasTriggered)
            return;

        if (!c.GetComponent<PlayerController>().isMine)
            return;

        if (!c.GetComponent<PlayerController>().CanInteract())
            return;

        gm.GetInteractionBar().AddAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, gameObject);
    }

    /// <summary>
    /// Removes the prompt when the local player leaves, unless the shrine has already triggered.
    /// </summary>
    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);

        if (hasTriggered)
            return;

        if (!c.GetComponent<PlayerController>().isMine)
            return;

        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, true);
    }

    /// <summary>
    /// A press starts the hold coroutine, whose condition requires the player to be able to
    /// interact and the prompt to still be on the bar, so leaving the trigger removes the prompt
    /// and fails it. TriggerStart is the success callback, HoldFail zeroes the bar and
    /// UpdateHolding feeds it progress.
    /// </summary>
    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);

        if (hasTriggered)
            return;

        if (gm.playerInput.Interact.WasPressed)
            StartCoroutine(GARRINO.HoldingButton(gm.playerInput.Interact
                , () => { return c.GetComponent<PlayerController>().CanInteract() && gm.GetInteractionBar().ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true); }
                , TriggerStart
                , HoldFail
                , UpdateHolding
                , 0.5f));
    }

    /// <summary>
    /// Lights are cut instantly rather than tweened as in Close; AddShrineUI ignores the call when
    /// the marker already exists.
    /// </summary>
    public void ResetShrine()
    {
        anim.SetTrigger("Close");

        foreach (var l in lights)
        {
            l.intensity = 0.0f;
        }

        MonoSingleton<ObjectiveManager>.instance.AddShrineUI(transform);
    }

    void UpdateHolding(float x)
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, x, true, true);
    }

    void HoldFail()
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, 0.0f, true, true);
    }

    /// <summary>
    /// The null checks let activation proceed when there is no interaction bar or no player.
    /// </summary>
    public void ActivateShrine()
    {
        if (gm.GetInteractionBar() != null)
        {
            gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, true);
        }

        if (gm.GetPlayer() != null)
        {
            gm.GetPlayer().GetComponent<ShadowSystemsController>().ResetKi();
        }

        Open();

        MonoSingleton<ObjectiveManager>.instance.RemoveShrineUI(transform);

        if (!gm.GetIsMultiplayer())
            return;

        if (gm.GetNumPlayersAlive() == PhotonNetwork.room.playerCount)
            return;
    }

    void Open()
    {
        anim.SetTrigger("Open");

        MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/Shrine/Checkpoint", gameObject);

        foreach (Light l in lights)
        {
            l.DOIntensity(1.5f, 1.0f);
        }
    }

    public void Close()
    {
        anim.SetTrigger("Close");

        foreach (Light l in lights)
        {
            l.DOIntensity(0.0f, 1.0f);
        }
    }
}
