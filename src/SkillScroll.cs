/*
 * Places a collectible skill scroll that the local player picks up by holding interact. Start
 * looks up the scroll's skill tree entry by scrollID and registers the scroll once in LevelState.
 * An obtained scroll is shown already dissolved; any other gets a scroll marker and a looping
 * rim-color pulse. A completed hold calls GetScroll, which records the scroll in the skill tree,
 * stops the pulse and dissolves the mesh, and when the tree reports success, announces the
 * available points and removes the marker.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class SkillScroll : SafeTrigger
{
    public int scrollID = -1;
    public SkillTree.SC_Data scData;
    public Color interactColor = Color.cyan;
    public float speed = 1.0f;
    public ParticleSystem particlesAshes;

    private GameManager gm;
    private Material myMaterial;

    public bool IsTriggered() { return hasTriggered; }

    public override void Start()
    {
        base.Start();

        gm = MonoSingleton<GameManager>.instance;

        scData = gm.data.gameSkillTree.GetSkillScroll(scrollID);

        typeTrigger = TRIGGER_TARGET.MINE;
        myMaterial = GetComponent<MeshRenderer>().material;

        myMaterial.SetColor("_RimColor2", interactColor);

        // Removing before adding keeps a single entry for this scroll even if Start runs again.
        if (MonoSingleton<LevelState>.instance.levelScrolls.Contains(this))
        {
            MonoSingleton<LevelState>.instance.levelScrolls.Remove(this);
        }
        MonoSingleton<LevelState>.instance.levelScrolls.Add(this);

        // hasTriggered mirrors the saved obtained flag, so a collected scroll ignores the trigger
        // callbacks.
        hasTriggered = scData.obtained;
        if (hasTriggered)
        {
            myMaterial.SetFloat("_SliceAmount", 1.0f);
        }
        else
        {
            MonoSingleton<ObjectiveManager>.instance.AddScrollUI(transform);

            // Endless yoyo between interactColor and black; the id built from scrollID lets
            // GetScroll kill this tween by name.
            myMaterial.DOColor(Color.black, "_RimColor2", speed).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetId("ScrollRim" + scrollID);
        }
    }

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
    /// Unlike Shrine, the prompt is offered on every stay frame in which the player can interact,
    /// not once on entry.
    /// </summary>
    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);

        if (hasTriggered)
            return;

        if (!c.GetComponent<PlayerController>().isMine)
            return;

        if (c.GetComponent<PlayerController>().CanInteract())
            gm.GetInteractionBar().AddAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, gameObject);

        // Same hold setup as Shrine, with GetScroll as the success callback.
        if (gm.playerInput.Interact.WasPressed)
            StartCoroutine(GARRINO.HoldingButton(gm.playerInput.Interact
                , () => { return c.GetComponent<PlayerController>().CanInteract() && gm.GetInteractionBar().ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true); }
                , GetScroll					    
                , HoldFail				    
                , UpdateHolding				    
                , 0.5f));
    }

    /// <summary>
    /// hasTriggered is set first so the trigger callbacks stop offering the prompt while the scroll
    /// dissolves.
    /// </summary>
    public void GetScroll()
    {
        hasTriggered = true;
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true, true);

        bool ability = gm.data.gameSkillTree.ObtainScroll(scrollID, true);

        particlesAshes.Play();
        DOTween.Kill("ScrollRim" + scrollID);
        myMaterial.DOFloat(1.0f, "_SliceAmount", 2.0f);

        // The marker is removed only when ObtainScroll returns true; otherwise the scroll still
        // dissolves but its marker stays.
        if (ability)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/SkillScroll/Get", gameObject);
            string mes = LocalizationManager.GetTranslation("UI/", "SKILL_POINTS_AVAILABLE", string.Empty);
            // The $ placeholder receives the available count, so with scrollsAvailable at 3 the
            // message shows 3.
            mes = mes.Replace("$", gm.data.gameSkillTree.scrollsAvailable.ToString());
            gm.GetEventMessageUI().TriggerMessage(UIEventMessage.EVENT_POSITION.TOP_RIGHT, mes, 4.0f);

            MonoSingleton<ObjectiveManager>.instance.RemoveScrollUI(transform);
        }
    }

    void UpdateHolding(float x)
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, x, true, true);
    }

    void HoldFail()
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, 0.0f, true, true);
    }
}
