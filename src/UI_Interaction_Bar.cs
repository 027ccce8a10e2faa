/*
 * Vertical stack of button prompts shown during play, rebuilt every frame from the player's
 * targets and selected shadow power. Update hides the bar when the scene is not a game scene, no
 * player is found, or the player cannot interact; otherwise it calls AddAction or RemoveAction for
 * each kill and power prompt. Prompts live in two dictionaries, one for tap prompts and one for
 * hold prompts, each keyed by the input action's name, so each key holds at most one prompt of
 * each kind. AddAction spawns a slot from the prefab as a child, RemoveAction destroys it, and
 * UpdateVisuals stacks the children around the bar's centre.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using InControl;

public class UI_Interaction_Bar : MonoBehaviour
{
    /// <summary>
    /// Each entry maps an input action name to the prompt's action type and its spawned slot.
    /// interactions holds tap prompts and interactionsHoldable holds hold prompts.
    /// </summary>
    public Dictionary<string, KeyValuePair<INTERACTIVE_ACTION, GameObject>> interactions;
    public Dictionary<string, KeyValuePair<INTERACTIVE_ACTION, GameObject>> interactionsHoldable;
    /// <summary>
    /// Scratch reference that each lookup method points at one of the two dictionaries; Awake
    /// creates no dictionary for it.
    /// </summary>
    public Dictionary<string, KeyValuePair<INTERACTIVE_ACTION, GameObject>> interactionsTemp;

    public GameObject interactionSlotPrefab;
    public Sprite missingKey;
    public Sprite sprKillG, sprKillL, sprKillA, sprSteal, sprBreak, sprSkill, sprKunai, sprShinen, sprKurosuna, sprInteract, sprKillShadow, sprHideCorpse, sprBanmoku, sprKage, sprSakkaku;


    GameManager gm;
    CanvasGroupTools canvasGroupTools;
    GameObject player;
    PlayerController playerController;
    ShadowSystemsController ssc;
    AssassinationSystemsController playerAI;



    /// <summary>
    /// The dictionaries are created in Awake, which runs before any Start, so AddAction calls made
    /// from other components' Start find them ready.
    /// </summary>
    void Awake()
    {
        interactions = new Dictionary<string, KeyValuePair<INTERACTIVE_ACTION, GameObject>>();
        interactionsHoldable = new Dictionary<string, KeyValuePair<INTERACTIVE_ACTION, GameObject>>();
        canvasGroupTools = GetComponent<CanvasGroupTools>();
    }

    void Start()
    {
        gm = GameManager.instance;
    }

    /// <summary>
    /// Returns true at once when all three cached references exist; otherwise it refetches the
    /// player from GameManager along with its components. ssc is refreshed only on a refetch, and
    /// the result reflects only whether a player was found.
    /// </summary>
    bool GetPlayer()
    {
        if (player != null && playerController != null && playerAI != null)
            return true;

       
        player = gm.GetPlayer();

        if (player != null)
        {
            playerController = player.GetComponent<PlayerController>();
            playerAI = player.GetComponent<AssassinationSystemsController>();
            ssc = player.GetComponent<ShadowSystemsController>();
        }

        return player != null;
    }

    void Update()
    {
        // Each hiding path returns before any AddAction or RemoveAction, so prompts already
        // spawned keep their dictionary entries while the bar is faded out.
        if(!gm.levelState.currentSceneData.isGameScene)
        {
            canvasGroupTools.SetDesiredAlpha(0f);
            return;
        }

        if (!GetPlayer())
        {
            canvasGroupTools.SetDesiredAlpha(0f);
            return;
        }

        if (!playerController.CanInteract())
        {
            canvasGroupTools.SetDesiredAlpha(0f);
            return;
        }

        // With UI disabled, the bar fades but the prompt checks still run. RemoveAction does
        // nothing in that state, so prompts can be added but are not removed until the flag is set
        // again.
        if(!gm.data.global.enableUI)
        {
            canvasGroupTools.SetDesiredAlpha(0f);
        }
        else
        {
           canvasGroupTools.SetDesiredAlpha(1f);
        }


        // targetEnemies[0] drives the leap kill and targetEnemies[1] the ground, orbit and aerial
        // kills. Each prompt is shown only while the victim's EnemyDataScript reports
        // isVulnerable.
        if (playerAI.targetEnemies[0].victim != null && playerAI.targetEnemies[0].victim.GetComponent<EnemyDataScript>().isVulnerable)
        {
            AddAction(gm.playerInput.Leap.Name, INTERACTIVE_ACTION.KILL_LEAP, false, playerAI.targetEnemies[0].victim);
        }
        else
        {
            RemoveAction(gm.playerInput.Leap.Name, INTERACTIVE_ACTION.KILL_LEAP, false);
        }




        if (playerAI.targetEnemies[1].victim != null && (playerAI.targetEnemies[1].killType == Constants.KillTypes.Ground || playerAI.targetEnemies[1].killType == Constants.KillTypes.Orbit) && playerAI.targetEnemies[1].victim.GetComponent<EnemyDataScript>().isVulnerable)
        {
            // A ground or orbit kill adds a tap prompt on the Assassinate key. When SHADOW_KILL is
            // unlocked and the victim is not a boss, it also adds a hold prompt on the same key,
            // and the two coexist because they sit in different dictionaries.
            AddAction(gm.playerInput.Assassinate.Name, INTERACTIVE_ACTION.KILL_GROUND, false, playerAI.targetEnemies[1].victim);

            if (gm.data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHADOW_KILL) && !playerAI.targetEnemies[1].victim.GetComponent<EnemyDataScript>().IsBoss())
                AddAction(gm.playerInput.Assassinate.Name, INTERACTIVE_ACTION.KILL_SHADOW, true, playerAI.targetEnemies[1].victim);
        }

        else
        {
            // With onlyIfSame left true, these removals leave the key alone when it holds another
            // action. Example: if the tap slot holds KILL_AERIAL, removing KILL_GROUND does
            // nothing, so the aerial check below keeps control of that slot.
            RemoveAction(gm.playerInput.Assassinate.Name, INTERACTIVE_ACTION.KILL_GROUND, false);
            RemoveAction(gm.playerInput.Assassinate.Name, INTERACTIVE_ACTION.KILL_SHADOW, true);
        }




        if (playerAI.targetEnemies[1].victim != null && playerAI.targetEnemies[1].killType == Constants.KillTypes.Aerial && playerAI.targetEnemies[1].victim.GetComponent<EnemyDataScript>().isVulnerable)
        {
            AddAction(gm.playerInput.Assassinate.Name, INTERACTIVE_ACTION.KILL_AERIAL, false, playerAI.targetEnemies[1].victim);
        }
        else
        {
            RemoveAction(gm.playerInput.Assassinate.Name, INTERACTIVE_ACTION.KILL_AERIAL, false);
        }




        // The three power prompts share the Power key in the tap dictionary, and each needs its
        // own technique selected. Kunai and Kurosuna also need remaining uses and at least one
        // technique victim, and Kunai needs an aimed enemy. Shinen needs a victim or a spawned
        // trigger and does not check uses.
        if (ssc.selectedShadowTechnique != null && ssc.selectedShadowTechnique.GetPowerID() == SkillData.ShadowPowerID.Kunai && ssc.selectedShadowTechnique.HasUses() && ssc.techniqueVictims.Count > 0 && playerAI.aimedEnemy != null)
        {
            gm.GetInteractionBar().AddAction(gm.playerInput.Power.Name, INTERACTIVE_ACTION.KUNAI, false, playerAI.aimedEnemy.gameObject);
        }
        else
        {
            gm.GetInteractionBar().RemoveAction(gm.playerInput.Power.Name, INTERACTIVE_ACTION.KUNAI, false);
        }




        if (ssc.selectedShadowTechnique != null && ssc.selectedShadowTechnique.GetPowerID() == SkillData.ShadowPowerID.Kurosuna && ssc.selectedShadowTechnique.HasUses() && ssc.techniqueVictims.Count > 0)
        {
            gm.GetInteractionBar().AddAction(gm.playerInput.Power.Name, INTERACTIVE_ACTION.KUROSUNA, false, null);
        }
        else
        {
            gm.GetInteractionBar().RemoveAction(gm.playerInput.Power.Name, INTERACTIVE_ACTION.KUROSUNA, false);
        }





        if(ssc.selectedShadowTechnique != null && ssc.selectedShadowTechnique.GetPowerID() == SkillData.ShadowPowerID.Shinen &&
            ((ssc.techniqueVictims.Count > 0) || (ssc.shinenTriggerSpawned != null) ))
        {
            gm.GetInteractionBar().AddAction(gm.playerInput.Power.Name, INTERACTIVE_ACTION.SHINEN, false, null);
        }
        else
        {
            gm.GetInteractionBar().RemoveAction(gm.playerInput.Power.Name, INTERACTIVE_ACTION.SHINEN, false);
        }




        // Update elements's position
        UpdateVisuals();
    }

    /// <summary>
    /// Each child gets a fixed 128-unit band, stacked downward from half the total height. Example:
    /// 3 children give totalHeight 384 and halfHeight 192, so the centres are 128, 0 and -128, each
    /// band spanning 64 above and below. Destroy is deferred to the end of the frame, so a slot
    /// removed this frame still takes a band until then.
    /// </summary>
    void UpdateVisuals()
    {
        float margin_h = 0;
        float margin_v = 0;
        float currentheight = 0;

        int elementHeight = 128;
        int numInteractions = transform.childCount;
        int index = 0;
        int totalHeight = numInteractions * elementHeight;
        int halfHeight = totalHeight/2;

        if (numInteractions % 2 != 0)
        {
            foreach (Transform child in transform)
            {
                RectTransform rec = child.GetComponent<RectTransform>();

                currentheight = halfHeight - (elementHeight * index) - (elementHeight/2f);
                // offsetMin sets the lower-left corner and offsetMax the upper-right corner
                // relative to the anchors. Both margins are zero.
                rec.offsetMin = new Vector2(margin_h, currentheight - elementHeight / 2);
                rec.offsetMax = new Vector3(-margin_v, currentheight + elementHeight / 2);

                index++;
            }
        }

        else
        {
            foreach (Transform child in transform)
            {
                RectTransform rec = child.GetComponent<RectTransform>();

                currentheight = halfHeight - (elementHeight * index) - (elementHeight / 2f); 
                rec.offsetMin = new Vector2(margin_h, currentheight -elementHeight/2);
                rec.offsetMax = new Vector3(-margin_v, currentheight + elementHeight/2);

                index++;
            }
        }
    }

    /// <summary>
    /// Sets the gauge fill of an existing prompt and does nothing if the key has no prompt in the
    /// chosen dictionary. actionType and onlyIfSame are not checked, so whichever prompt owns the
    /// key receives the value.
    /// </summary>
    public void UpdateAction(string keyString, INTERACTIVE_ACTION actionType, float x, bool holdable, bool onlyIfSame = true)
    {
        if (holdable)
        {
            interactionsTemp = interactionsHoldable;
        }
        else
        {
            interactionsTemp = interactions;
        }

        if (!interactionsTemp.ContainsKey(keyString))
        {
            return;
        }


        interactionsTemp[keyString].Value.GetComponent<UI_Interaction>().SetHoldValue(x);
    }

    /// <summary>
    /// A key already present is left as it is, even when it holds a different action type, so the
    /// old prompt must be removed first. Update does this by removing KILL_GROUND before adding
    /// KILL_AERIAL on the Assassinate key.
    /// </summary>
    public void AddAction(string keyString, INTERACTIVE_ACTION actionType, bool holdable, GameObject target)
    {

        if (holdable)
        {
            interactionsTemp = interactionsHoldable;
        }
        else
        {
            interactionsTemp = interactions;
        }

        if (interactionsTemp.ContainsKey(keyString))
        {
            return;
        }
            
        GameObject newInteraction = (GameObject)Instantiate(interactionSlotPrefab);
        newInteraction.transform.SetParent(transform);
        // The name uses the count before insertion, so names can repeat after removals. Lookups go
        // through the dictionary key, not the name.
        newInteraction.name = "ACTION_" + interactionsTemp.Count;

        UI_Interaction ui = newInteraction.GetComponent<UI_Interaction>();
        ui.actionType = actionType;
        ui.targetGameObjectName = target;

        // The slot's own holdable flag comes from its action type here, not from the holdable
        // argument that picked the dictionary.
        PopulateInteractionAssets(ui);

        interactionsTemp.Add(keyString, new KeyValuePair<INTERACTIVE_ACTION, GameObject>(actionType, newInteraction));       
    }

    /// <summary>
    /// Each action type picks the slot's icon, whether it shows a hold gauge, and which input
    /// action supplies its glyphs. Keyboard, PlayStation and Xbox glyphs and the keyboard key text
    /// are then looked up and applied at once, so the slot is correct on its first frame.
    /// </summary>
    void PopulateInteractionAssets(UI_Interaction interaction)
    {
        PlayerAction a = gm.playerInput.Assassinate;

        if (interaction.actionType == INTERACTIVE_ACTION.KILL_GROUND)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprKillG;
            a = gm.playerInput.Assassinate;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.KILL_SHADOW)
        {
            interaction.holdable = true;
            interaction.imgAction.sprite = sprKillShadow;
            a = gm.playerInput.Assassinate;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.KILL_AERIAL)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprKillG;
            a = gm.playerInput.Assassinate;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.KILL_LEAP)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprKillG;
            a = gm.playerInput.Leap;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.BREAK)
        {
            interaction.holdable = true;
            interaction.imgAction.sprite = sprBreak;
            a = gm.playerInput.Interact;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.INTERACT)
        {
            interaction.holdable = true;
            interaction.imgAction.sprite = sprInteract;
            a = gm.playerInput.Interact;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.HIDE_CORPSE)
        {
            interaction.holdable = true;
            interaction.imgAction.sprite = sprHideCorpse;
            a = gm.playerInput.Interact;
        }

        else if(interaction.actionType == INTERACTIVE_ACTION.KUNAI)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprKunai;
            a = gm.playerInput.Power;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.SHINEN)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprShinen;
            a = gm.playerInput.Power;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.KUROSUNA)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprKurosuna;
            a = gm.playerInput.Power;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.BANMOKU)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprBanmoku;
            a = gm.playerInput.Power;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.KAGE)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprKage;
            a = gm.playerInput.Power;
        }

        else if (interaction.actionType == INTERACTIVE_ACTION.SAKKAKU)
        {
            interaction.holdable = false;
            interaction.imgAction.sprite = sprSakkaku;
            a = gm.playerInput.Power;
        }

 

        interaction.sprKeyBoard = gm.GetSpriteForInput(a, GameManager.CONTROLLER_TYPE.KEYBOARD);
        interaction.strKey = gm.GetStringForInput(a, GameManager.CONTROLLER_TYPE.KEYBOARD);
        interaction.sprPlaystation = gm.GetSpriteForInput(a, GameManager.CONTROLLER_TYPE.PS);
        interaction.sprXbox = gm.GetSpriteForInput(a, GameManager.CONTROLLER_TYPE.XBOX);
        interaction.ApplyAssets();
    }


    /// <summary>
    /// Does nothing while the global enableUI flag is off. With onlyIfSame true, the prompt is
    /// removed only if its stored action type matches. The dictionary entry goes at once, while
    /// Destroy finishes at the end of the frame, so the key can be added again in the same frame.
    /// </summary>
    public void RemoveAction(string keyString, INTERACTIVE_ACTION actionType, bool holdable, bool onlyIfSame = true)
    {
        if (!GameManager.instance.data.global.enableUI)
            return;
 
        if (holdable)
        {
            interactionsTemp = interactionsHoldable;
        }
        else
        {
            interactionsTemp = interactions;
        }

        if (!interactionsTemp.ContainsKey(keyString))
        {
            return;
        }

        if (onlyIfSame && !CheckIfKeyIsSameInteraction(keyString, actionType, holdable))
        {
            return;
        }

        GameObject o = interactionsTemp[keyString].Value;
        Destroy(o);
        interactionsTemp.Remove(keyString);
    }

    /// <summary>
    /// Looks in the dictionary chosen by holdable and returns true only when the key exists and
    /// stores this action type; ActionActive makes the same check.
    /// </summary>
    public bool CheckIfKeyIsSameInteraction(string keyString, INTERACTIVE_ACTION actionType, bool holdable)
    {
        if (holdable)
        {
            interactionsTemp = interactionsHoldable;
        }
        else
        {
            interactionsTemp = interactions;
        }

        if (!interactionsTemp.ContainsKey(keyString))
        {
            return false;
        }

        else
        return interactionsTemp[keyString].Key == actionType;
    }





    /// <summary>
    /// Destroys every slot in both dictionaries, then empties them so later AddAction calls spawn
    /// fresh slots.
    /// </summary>
    public void Clear()
    {
        foreach (KeyValuePair<string, KeyValuePair<INTERACTIVE_ACTION, GameObject>> i in interactions)
        {
            Destroy(i.Value.Value);
        }

        interactions.Clear();

        foreach (KeyValuePair<string, KeyValuePair<INTERACTIVE_ACTION, GameObject>> i in interactionsHoldable)
        {
            Destroy(i.Value.Value);
        }

        interactionsHoldable.Clear();
    }

    public bool ActionActive(string keyString, INTERACTIVE_ACTION actionType, bool holdable = false)
    {
        if (holdable)
        {
            interactionsTemp = interactionsHoldable;
        }
        else
        {
            interactionsTemp = interactions;
        }

        if (!interactionsTemp.ContainsKey(keyString))
        {
            return false;
        }

        if (interactionsTemp[keyString].Key != actionType)
        {
            return false;
        }
        else return true;
    }


    /// <summary>
    /// Each value has a branch in PopulateInteractionAssets that fixes its icon, hold mode and
    /// input action; a new value needs a branch there too.
    /// </summary>
    public enum INTERACTIVE_ACTION
    {
        KILL_GROUND, KILL_LEAP, KILL_AERIAL, KILL_SHADOW, HIDE_CORPSE,
        BREAK, KUNAI, SHINEN, KUROSUNA, INTERACT,
        KAGE, BANMOKU, SAKKAKU
    }
}
