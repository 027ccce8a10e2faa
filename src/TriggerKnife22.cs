/*
 * Interaction trigger for the local player: entering adds an interact prompt to the interaction
 * bar, and pressing interact while inside starts a hold. A completed hold removes the prompt and
 * runs DoActivateKnife locally and, in multiplayer, on the other clients through a Photon RPC.
 * Activation marks the trigger used, plays an unlock sound, clears the objective and launches the
 * configured dialog. Through TriggerStart it also deactivates this object and the forbidden
 * collider and enables the cinematic, and a reset reverses those three changes.
 */
using UnityEngine;

public class TriggerKnife22 : SafeTrigger
{

    public GameObject colliderForbidden;

    public GameObject cinematic223;

    private GameManager gm;

    public string subtitleID;

    private PhotonView pView;

    public override void Start()
    {
        base.Start();
        gm = GameManager.instance;
        typeTrigger = TRIGGER_TARGET.MINE;
        // The PhotonView is fetched only in multiplayer, the only case in which Activate sends the
        // RPC.
        if (gm.GetIsMultiplayer())
        {
            pView = GetComponent<PhotonView>();
            if(pView == null)
            {
                Debug.LogError("No PhotonView found in TriggerKnife22");
            }
        }
    }

    public override void TriggerReset()
    {
        base.TriggerReset();
        // Nothing is restored unless the trigger is marked resettable.
        if(!resetteable)
        {
            return;
        }
        ForceReset();
    }

    public void ForceReset()
    {
        // Reactivates this object, which TriggerStart deactivated.
        gameObject.SetActive(true);
        if (colliderForbidden)
        {
            colliderForbidden.SetActive(true);
        }
        cinematic223.GetComponent<GARRINO_Cinematic2>().enabled = false;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        if (hasTriggered)
        {
            return;
        }
        // Only the owning client's player gets a prompt; remote players entering are ignored.
        if(!c.GetComponent<PlayerController>().isMine)
        {
            return;
        }  
        gm.GetInteractionBar().AddAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, this.gameObject);     
    }

    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);
        if (!c.GetComponent<PlayerController>().isMine)
        {
            return;
        }
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, true);
    }

    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);
        if(hasTriggered)
        {
            return;
        }
        if (!c.GetComponent<PlayerController>().CanInteract())
        {
            return;
        }
        if (gm.playerInput.Interact.WasPressed)
        {
            // The hold receives a condition that requires the local player to be able to interact
            // and the prompt to still be on the bar, plus success, failure and progress callbacks
            // and a 0.5 argument; failure resets the bar's progress to 0.
            StartCoroutine(GARRINO.HoldingButton(gm.playerInput.Interact, () => gm.GetPlayer().GetComponent<PlayerController>().CanInteract() && gm.GetInteractionBar().ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true), () => Activate(), () => HoldFail(), (x) => UpdateHolding(x), 0.5f));
        }
    }

    void Activate()
    {
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, true);
        DoActivateKnife();
        if (gm.GetIsMultiplayer())
        {
            pView.RPC("DoActivateKnife", PhotonTargets.Others);
        }
    }

    public override void TriggerStart()
    {
        base.TriggerStart();
        // Registered with the level state once so a later level reset can reach TriggerReset; the
        // Contains check avoids duplicate entries.
        if (!LevelState.instance.resetteableList.Contains(this))
        {
            LevelState.instance.AddReseteable(this);
        }
        gameObject.SetActive(false);
        if (colliderForbidden)
        {
            colliderForbidden.SetActive(false);
        }
        cinematic223.GetComponent<GARRINO_Cinematic2>().enabled = true;
    }

    [PunRPC]
    public void DoActivateKnife()
    {
        // Runs on every client that receives it, so each one marks the trigger used and disables
        // it locally.
        hasTriggered = true;
        ReseteableTriggered();
        AudioManager.instance.PostEvent("UI/SkillTree/Unlock");
        ConversationData cd = GameManager.instance.conversationsDatabase.GetConversationData(subtitleID);
        ObjectiveManager.instance.ClearObjective();
        GameManager.instance.LaunchDialog(cd, SubtitleScript.subPriority.YAMIKO_COMMENT, true);
        TriggerStart();
    }

    void UpdateHolding(float x)
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, x, true, true);
    }
    void HoldFail()
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, 0f, true, true);
    }
}
