using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The radial pad menu of the relations editor. Its four buttons are up, right, down and left
/// (VRManager presses them with the d-pad in that order, clockwise). Each *Selected method fills
/// the buttons with the choices for what was picked and shows the pad; a choice does its work and
/// leaves the PAD_Selector state, which calls Init and hides the pad again.
/// </summary>
public class VRPadSelector : MonoBehaviour
{
    #region PUBLIC VAR
    /// <summary>
    /// Up, right, down, left.
    /// </summary>
    public List<Button> buttons;

    /// <summary>
    /// Optional caption of each button, in the same order.
    /// </summary>
    public List<Text> labels;
    #endregion

    #region PRIVATE VAR
    private UnityAction[] options = new UnityAction[4];
    private bool listening = false;

    /// <summary>
    /// The powers a trigger can give, three to a page; the fourth button turns the page.
    /// </summary>
    private static readonly SkillData.SkillID[] powers =
    {
        SkillData.SkillID.KUNAI,
        SkillData.SkillID.SAKKAKU,
        SkillData.SkillID.SHINEN,
        SkillData.SkillID.VISION,
        SkillData.SkillID.KAGE,
        SkillData.SkillID.KUROSUNA,
    };
    #endregion

    #region BUTTONS
    public Button GetButton(int index)
    {
        Listen();
        return buttons[index];
    }

    /// <summary>
    /// Clears every choice and hides the pad.
    /// </summary>
    public void Init()
    {
        Listen();
        for (int i = 0; i < options.Length; i++)
        {
            options[i] = null;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each button runs whatever choice its place holds at the moment it is pressed, so the
    /// listeners are added once.
    /// </summary>
    private void Listen()
    {
        if (listening)
        {
            return;
        }
        listening = true;
        for (int i = 0; i < buttons.Count; i++)
        {
            int index = i;
            buttons[i].onClick.AddListener(() => Choose(index));
        }
    }

    private void Choose(int index)
    {
        UnityAction option = options[index];
        if (option != null)
        {
            option();
        }
    }

    /// <summary>
    /// Shows the pad with these choices; a button without a choice is hidden.
    /// </summary>
    private void SetOptions(string up, UnityAction upAction, string right, UnityAction rightAction,
        string down, UnityAction downAction, string left, UnityAction leftAction)
    {
        Listen();
        gameObject.SetActive(true);
        string[] captions = { up, right, down, left };
        options[0] = upAction;
        options[1] = rightAction;
        options[2] = downAction;
        options[3] = leftAction;
        for (int i = 0; i < buttons.Count && i < options.Length; i++)
        {
            buttons[i].gameObject.SetActive(options[i] != null);
            if (labels != null && i < labels.Count && labels[i] != null)
            {
                labels[i].text = captions[i];
            }
        }
    }
    #endregion

    #region HELPERS
    private VRManager GetVR()
    {
        return MonoSingleton<VRManager>.instance;
    }

    private VR_RelationsManager_2 GetRelations()
    {
        return GetVR().relationsManager;
    }

    /// <summary>
    /// Ends the pad and the relation being edited, back to the editor's default state.
    /// </summary>
    private void Finish()
    {
        GetRelations().ChangeRelationState(VR_RelationsManager_2.RELATION_STATE.NONE);
        GetVR().changePADState(VRManager.INPUT_PAD_STATE.Default_State, true);
    }

    private void LinkCurrent()
    {
        GetVR().ToRelationState(VR_RelationsManager_2.RELATION_STATE.ACTION_STATE);
    }

    private void DeleteCurrent()
    {
        GetRelations().DeleteCurrentRelationManager();
        Finish();
    }

    private void LockCurrent()
    {
        GetRelations().currentRelationManager.InvertLock();
        Finish();
    }
    #endregion

    #region SELECTIONS
    /// <summary>
    /// A subtitle action: edit its text, link it, delete it or lock its marker.
    /// </summary>
    public void SubtitleSelected()
    {
        SetOptions(
            "Edit", () => GetRelations().SetSubtitleState(true),
            "Link", LinkCurrent,
            "Delete", DeleteCurrent,
            "Lock", LockCurrent);
    }

    /// <summary>
    /// A timer action: set its time, link it, delete it or switch between running and cancelling
    /// the actions that follow it.
    /// </summary>
    public void TimerSelected()
    {
        SetOptions(
            "Time", () => GetRelations().SetTimerState(),
            "Link", LinkCurrent,
            "Delete", DeleteCurrent,
            "Run/Cancel", () =>
            {
                GetRelations().currentRelationManager.action.InvertTimerType();
                Finish();
            });
    }

    /// <summary>
    /// Any other action: link it, lock its marker, delete it or change it into another action,
    /// which keeps its links and position.
    /// </summary>
    public void RelationManagerSelected()
    {
        SetOptions(
            "Link", LinkCurrent,
            "Lock", LockCurrent,
            "Delete", DeleteCurrent,
            "Change", () =>
            {
                GetRelations().changeAction = true;
                GetVR().ToCreateNewAction();
            });
    }

    /// <summary>
    /// A new action for the current trigger (if any): a subtitle, the end of the level, the
    /// player's death or a timer.
    /// </summary>
    public void CreateNewAction()
    {
        SetOptions(
            "Subtitle", () => GetRelations().SetSubtitleState(false),
            "End level", () =>
            {
                GetRelations().AddEndLevelAction();
                Finish();
            },
            "Kill player", () =>
            {
                GetRelations().AddKillPlayerAction();
                Finish();
            },
            "Timer", () =>
            {
                GetRelations().AddTimerAction(0);
                Finish();
            });
    }

    /// <summary>
    /// An enemy picked as trigger (it fires when the enemy dies): a new action, enemies to spawn,
    /// or its patrol.
    /// </summary>
    public void WarriorSpecialSelected(VRManager.TILE_INFO tile)
    {
        SetOptions(
            "Action", () => GetVR().ToCreateNewAction(),
            "Spawn", () => GetRelations().ToSpawnObject(),
            "Patrol", () =>
            {
                GameObject enemy = tile.gObject;
                GetRelations().ChangeRelationState(VR_RelationsManager_2.RELATION_STATE.NONE);
                GetVR().changePADState(VRManager.INPUT_PAD_STATE.Enemies_State);
                GetVR().enemiesManager.SetNewWaypointState(enemy);
            },
            null, null);
    }

    /// <summary>
    /// A prop the player picks up: the power it gives.
    /// </summary>
    public void ScrollSpecialSelected()
    {
        PowersPage(0);
    }

    /// <summary>
    /// A trigger area: a new action, objects to spawn, a power, or deleting the area.
    /// </summary>
    public void AreaSpecialSelected()
    {
        VRTrigger_Area area = GetRelations().currentTrigger as VRTrigger_Area;
        SetOptions(
            "Action", () => GetVR().ToCreateNewAction(),
            "Spawn", () => GetRelations().ToSpawnObject(),
            "Delete", () =>
            {
                if (area != null)
                {
                    GetRelations().areaManager.DeleteTriggerArea(area.id);
                }
                Finish();
            },
            "Power", () => PowersPage(0));
    }

    /// <summary>
    /// A prop clicked while linking a spawn action: it either becomes a trigger of the action or
    /// one of the objects the action shows.
    /// </summary>
    public void SelectRelationOnSpawnObject()
    {
        SetOptions(
            "Trigger", () =>
            {
                GetRelations().JoinCurrentActionAndTrigger();
                BackToRelations();
            },
            "Spawn", () =>
            {
                GetRelations().AddReferenceToCurrentAction();
                BackToRelations();
            },
            null, null,
            null, null);
    }

    private void BackToRelations()
    {
        GetVR().changePADState(VRManager.INPUT_PAD_STATE.Relations_State);
        GetVR().PauseEditorInteraction(false);
    }

    private void PowersPage(int page)
    {
        int first = page * 3;
        int next = (first + 3 < powers.Length) ? page + 1 : 0;
        SetOptions(
            PowerName(first), PowerOption(first),
            PowerName(first + 1), PowerOption(first + 1),
            PowerName(first + 2), PowerOption(first + 2),
            "More", () => PowersPage(next));
    }

    private string PowerName(int index)
    {
        return index < powers.Length ? powers[index].ToString() : string.Empty;
    }

    private UnityAction PowerOption(int index)
    {
        if (index >= powers.Length)
        {
            return null;
        }
        SkillData.SkillID power = powers[index];
        return () =>
        {
            GetRelations().AddGivePowerAction(power);
            Finish();
        };
    }
    #endregion
}
