/*
 * Lets the player wire triggers to actions in a level editor by aiming from the centre of the main
 * camera's screen. ChangePadState picks a mode, and UpdateManually, which the owner must call each
 * frame, runs that mode's handler. The pointer methods each raycast against one layer mask and
 * overwrite the shared hit field. The handlers and UpdateLineRenderer then read hit to place the
 * 3D cursor and the preview line. The Add…Action methods place a RelationManager gizmo above
 * SelectedObject and register its trigger in triggers, the list that Init, TriggerReset and
 * GetAllActions walk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VR_RelationsManager : MonoBehaviour, IReseteable
{
    /// <summary>
    /// Preview line from the selected action or trigger to the pointer. It must carry a
    /// VRLineRenderer, because ChangePadState and UpdateLineRenderer call SetPoints on that
    /// component without a null check.
    /// </summary>
    [SerializeField]
    private GameObject lineRenderer;

    /// <summary>
    /// ChangePadState(int) casts raw ints to this enum, so UI callers depend on these numeric
    /// values.
    /// </summary>
    private enum RELATION_STATE
    {
        NONE = 0,
        ACTION = 1,
        TRIGGER = 2,
        SUBTITLE = 3,
    }

    /// <summary>
    /// Starts at NONE (0), so UpdateManually does nothing until ChangePadState is called.
    /// </summary>
    private RELATION_STATE state;

    /// <summary>
    /// Instantiated once for every action created here, and its RelationManager component is
    /// fetched right after, so the prefab must carry one.
    /// </summary>
    public GameObject relationManagerPrefab;

    /// <summary>
    /// Only given to spawn actions created in TRIGGER state that have no particles yet.
    /// </summary>
    public GameObject spawnObjectParticlesPrefab;

    public InputField subtitleInput;

    private GameManager gm;

    public VRAreaManager areaManager;

    /// <summary>
    /// Mask for props, used by TileInfoPointer and UpdateLineRenderer; set in Awake.
    /// </summary>
    private int layer;

    private int relationManagerLayer;

    private int lineRendererLayer;

    private VRManager vr;

    /// <summary>
    /// Action being edited in ACTION state. UpdateActionState dereferences it every frame, so it
    /// must be set before entering that state, and NONE clears it.
    /// </summary>
    private RelationManager currentRMAction;

    /// <summary>
    /// Trigger being edited in TRIGGER state. SetCurrentTrigger sets it, UpdateTriggerState
    /// requires it, and NONE clears it.
    /// </summary>
    private VRTrigger currentTrigger;

    private VRAction actionSelected;

    private int reseteableID;

    /// <summary>
    /// Object that the Add…Action methods and SetCurrentTrigger work on; it is assigned from
    /// outside.
    /// </summary>
    public GameObject SelectedObject;

    /// <summary>
    /// Last raycast result, shared between methods. Each pointer call replaces it, so its meaning
    /// depends on which cast ran last.
    /// </summary>
    private RaycastHit hit;

    public List<VRTrigger> triggers;

    /// <summary>
    /// Caches the VRManager singleton on first use. If it is still null it logs an error and
    /// returns null anyway.
    /// </summary>
    private VRManager GetVR()
    {
        if (vr == null)
        {
            vr = MonoSingleton<VRManager>.instance;
        }

        if (vr == null)
        {
            Debug.LogError("VRManager is NULL!");
        }

        return vr;
    }

    public void SetReseteableID(int id)
    {
        reseteableID = id;
    }

    public int GetReseteableID()
    {
        return reseteableID;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Destroys only this component; the GameObject stays.
    /// </summary>
    public void DestroyThis()
    {
        Destroy(this);
    }

    public virtual void TriggerStart()
    {
    }

    /// <summary>
    /// Awake fetches the singletons and the masks before any pointer or update method can use them.
    /// </summary>
    public void Awake()
    {
        vr = GetVR();

        gm = MonoSingleton<GameManager>.instance;

        layer = 269529089;

        relationManagerLayer = 1 << 21; // 2²¹ = 2097152

        lineRendererLayer = 1 << 4; // 2⁴ = 16

        // Keeps a list that was filled in the inspector and only creates an empty one when none
        // exists.
        if (triggers == null)
        {
            triggers = new List<VRTrigger>();
        }

        areaManager = transform.GetOrAddComponent<VRAreaManager>();
    }

    /// <summary>
    /// Re-fetches or re-adds the component if the cached reference was lost, such as after the
    /// component was destroyed.
    /// </summary>
    public VRAreaManager GetAreaManager()
    {

        if (areaManager == null)
        {
            areaManager = transform.GetOrAddComponent<VRAreaManager>();
        }

        if (areaManager == null)
        {
            Debug.LogError("Error! areaManager() es null!");
        }

        return areaManager;
    }

    /// <summary>
    /// Initialises all triggers first, then every action of every trigger. An action linked to
    /// several triggers sits in each trigger's list, so it is initialised once per trigger. Unlike
    /// ResetTriggers, this does not guard against a null list.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < triggers.Count; i++)
        {
            triggers[i].Init();
        }

        for (int j = 0; j < triggers.Count; j++)
        {
            for (int k = 0; k < triggers[j].vrActions.Count; k++)
            {
                triggers[j].vrActions[k].Init();
            }
        }
    }

    public void ResetTriggers()
    {
        if (triggers == null)
        {
            return;
        }

        for (int i = 0; i < triggers.Count; i++)
        {
            triggers[i].Reset();
        }
    }

    /// <summary>
    /// Resets before initialising, so actions start again from freshly reset triggers.
    /// </summary>
    public void TriggerReset()
    {
        ResetTriggers();

        Init();
    }

    /// <summary>
    /// Registers this object with LevelState so it takes part in the level's reset cycle.
    /// </summary>
    public void ReseteableTriggered()
    {
        MonoSingleton<LevelState>.instance.AddReseteable(this);
    }

    /// <summary>
    /// Casts from the screen centre against the prop mask. It returns the tile only when the hit
    /// prop's item has at least one action type and a trigger type. The update methods ignore the
    /// return value and call it only to refresh hit.
    /// </summary>
    public VRManager.TILE_INFO TileInfoPointer()
    {
        VRManager.TILE_INFO result = null;

        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));

        ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));

        // On a miss the result is null and hit carries no collider.
        if (!Physics.Raycast(ray, out hit, 1000f, layer))
        {
            return result;
        }

        if (hit.collider != null)
        {
            GARRINO.DebugPos(hit.point, Color.red);
        }
        else
        {
            return result;
        }

        // Casts the same ray again, so hit ends up holding this second result.
        if (Physics.Raycast(ray, out hit, 1000f, layer))
        {
            VRPropInfoContainer component = hit.collider.GetComponent<VRPropInfoContainer>();

            if (component != null)
            {
                result = GetVR().GetTile(component.GetTile_V3());

                // A prop whose item has triggerType NONE, or an empty actionTypes list, counts as
                // nothing aimed at.
                if (result.vrItem.actionTypes.Count == 0 || result.vrItem.triggerType == VRItem.TRIGGER_TYPE.NONE)
                {
                    result = null;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Hits only layer 21, where the gizmos live. It returns null if the collider hit has no
    /// RelationManager.
    /// </summary>
    public RelationManager RelationManagerPointer()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));

        ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));

        RelationManager result = null;

        if (Physics.Raycast(ray, out hit, 1000f, relationManagerLayer))
        {
            result = hit.collider.transform.GetComponent<RelationManager>();

            GARRINO.DebugPos(hit.point, Color.red);
        }

        return result;
    }

    /// <summary>
    /// Hits only layer 4, where the link lines live.
    /// </summary>
    public VRLineRenderer LineRendererPointer()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));

        ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));

        VRLineRenderer result = null;

        if (Physics.Raycast(ray, out hit, 1000f, lineRendererLayer))
        {
            result = hit.collider.transform.GetComponent<VRLineRenderer>();

            GARRINO.DebugPos(hit.point, Color.red);
        }

        return result;
    }

    /// <summary>
    /// Re-casts with the prop mask and puts the 3D cursor 0.25 units off the surface along its
    /// normal. For example, a hit at (0,1,0) with normal up gives (0,1.25,0). This replaces any
    /// cursor position set earlier in the frame. If both an action and a trigger are selected, the
    /// trigger's line is written last and wins.
    /// </summary>
    public void UpdateLineRenderer()
    {
        this.TileInfoPointer();

        vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
        var lineRendererCurrent = lineRenderer.GetComponent<VRLineRenderer>();
        if (currentRMAction != null)
        {
            lineRendererCurrent.SetPoints(
            currentRMAction.transform.position, hit.point);
        }

        if (currentTrigger != null)
        {
            lineRenderer.GetComponent<VRLineRenderer>().SetPoints(
            currentTrigger.transform.position, hit.point);
        }
    }

    /// <summary>
    /// Not a Unity Update, so nothing runs unless the owner calls this each frame. Unknown state
    /// values match no case and do nothing.
    /// </summary>
    public void UpdateManually()
    {
        switch (state)
        {
            case RELATION_STATE.NONE:
                break;
            case RELATION_STATE.ACTION:
                this.UpdateActionState();
                break;
            case RELATION_STATE.TRIGGER:
                this.UpdateTriggerState();
                break;
            case RELATION_STATE.SUBTITLE:
                this.UpdateSubtitleState();
                break;
        }
    }

    public void ChangePadState(int state)
    {
        this.ChangePadState((RELATION_STATE)state);
    }

    /// <summary>
    /// On every change the line is turned on and collapsed to zero length, so no stale segment
    /// shows for a frame. Going to NONE drops both selections, hides the subtitle input, returns
    /// the VR pad to its default state and hides the line again. The state is assigned last.
    /// </summary>
    private void ChangePadState(RELATION_STATE newState)
    {
        lineRenderer.SetActive(true);
        var lineRendererComponent = lineRenderer.GetComponent<VRLineRenderer>();
        lineRendererComponent.SetPoints(Vector3.zero, Vector3.zero);

        if (newState == RELATION_STATE.NONE)
        {
            currentTrigger = null;
            currentRMAction = null;
            subtitleInput.gameObject.SetActive(false);
            vr.changePADState(VRManager.INPUT_PAD_STATE.Default_State);
            lineRenderer.SetActive(false);
        }

        state = newState;
    }

    /// <summary>
    /// Enters ACTION state only when a gizmo was hit, so currentRMAction is never null in that
    /// state through this path.
    /// </summary>
    public bool TryToSelectActionState(RelationManager rm)
    {
        if (rm != null)
        {
            currentRMAction = rm;
            this.ChangePadState(RELATION_STATE.ACTION);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Merges the other gizmo's action into main when both have the same action type and skill id.
    /// Each trigger of the other action is linked both ways to main's action, then the other action
    /// and its gizmo are deleted without the spawn check. Spawn and subtitle actions are never
    /// merged. For example, two GIVE_POWER actions with skill 3 on triggers A and B become one
    /// action fired by both.
    /// </summary>
    private void JoinRelationManagers(RelationManager main, RelationManager otherRelationManager)
    {
        if (main == otherRelationManager)
        {
            return;
        }

        if (otherRelationManager.action.GetActionType() == VRAction.ACTION_TYPE.SPAWN_OBJECT)
        {
            return;
        }

        if (otherRelationManager.action.GetActionType() == VRAction.ACTION_TYPE.SUBTITLE)
        {
            return;
        }

        if (otherRelationManager.action.GetActionType() == main.action.GetActionType() && otherRelationManager.action.GetSkillId() == main.action.GetSkillId())
        {
            // This local list shadows the field of the same name.
            var triggers = otherRelationManager.action.vrTriggers;
            for (int i = 0; i < triggers.Count; i++)
            {
                var trg = triggers[i];
                main.action.AddTrigger(trg, true);
                trg.AddAction(main.action);
            }

            this.TryDeleteAction(otherRelationManager, false);
        }
    }

    /// <summary>
    /// Targets are checked in priority order: a gizmo first, then a prop, then a link line. The
    /// cursor stays white on empty space, turns blue on a valid gizmo or prop, and red on a line.
    /// Joining and linking happen when Accept is released, and deleting a line happens when
    /// Assassinate is pressed.
    /// </summary>
    private void UpdateActionState()
    {
        if (gm.playerInput.MenuCancel.WasPressed)
        {
            ChangePadState(RELATION_STATE.NONE);
            return;
        }

        vr.Set3DVisualsColor(Color.white);
        RelationManager rmPointer = RelationManagerPointer();
        if (rmPointer != null)
        {
            vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
            vr.Set3DVisualsColor(Color.blue);
            if (gm.playerInput.MenuAccept.WasReleased)
            {
                this.JoinRelationManagers(currentRMAction, rmPointer);
            }
        }
        else
        {
            this.TileInfoPointer();
            // After a miss hit.collider is null, so the collider is checked before its components
            // are read.
            var prop = hit.collider != null ? hit.collider.transform.GetComponent<VRPropInfoContainer>() : null;
            vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
            if (prop != null)
            {
                vr.Set3DVisualsColor(Color.blue);
                int itemId = prop.VRItemId;
                // Only items whose database entry has a trigger type can receive the action.
                bool canTrigger = vr.database.GetItem(itemId).triggerType != VRItem.TRIGGER_TYPE.NONE;

                if (gm.playerInput.MenuAccept.WasReleased && canTrigger)
                {
                    VRTrigger trigger = hit.collider.transform.GetComponent<VRTrigger>();
                    if (trigger != null)
                    {
                        VRAction currentAction = currentRMAction.action;
                        // Skips the link if the trigger already holds this action, then
                        // re-initialises the trigger so it picks up the new action.
                        if (!trigger.ActionAdded(currentAction))
                        {
                            trigger.AddAction(currentRMAction.action);
                            trigger.Init();
                        }
                    }
                    else
                    {
                        Debug.LogError("Error, objeto que puede ser triggereado sin trigger!");
                    }
                }
            }
            else
            {
                var lineRenderer = LineRendererPointer();
                if (lineRenderer != null)
                {
                    vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
                    vr.Set3DVisualsColor(Color.red);

                    if (gm.playerInput.Assassinate.WasPressed)
                    {
                        this.TryDeleteLineRenderer(lineRenderer);
                    }
                }
            }
        }

        // Editor-only debug line; it needs currentRMAction to be set.
        Debug.DrawLine(currentRMAction.transform.position, hit.point, Color.red);

        UpdateLineRenderer();
    }

    /// <summary>
    /// Works from the trigger side. Pressing Accept on a gizmo links that action to currentTrigger,
    /// and Assassinate on a gizmo deletes the action through TryDeleteAction. Aiming at a prop
    /// whose item supports SPAWN_OBJECT shows a blue cursor, otherwise red. Accept then adds a new
    /// spawn action component to that prop. Unlike ACTION state, these react when the button is
    /// pressed, not released.
    /// </summary>
    private void UpdateTriggerState()
    {
        if (gm.playerInput.MenuCancel.WasPressed)
        {
            ChangePadState(RELATION_STATE.NONE);
            return;
        }
        vr.Set3DVisualsColor(Color.red);

        // Comprueba si te apuntas a un componente:
        RelationManager rmPointer = RelationManagerPointer();
        if (rmPointer != null)
        {
            vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
            vr.Set3DVisualsColor(Color.blue);
            if (gm.playerInput.MenuAccept.WasPressed)
            {
                currentTrigger.AddAction(rmPointer.action);
                currentTrigger.Init();
            }

            if (gm.playerInput.Assassinate.WasPressed)
            {
                this.TryDeleteAction(rmPointer);
            }
        }
        else
        {
            this.TileInfoPointer();

            var prop = hit.collider != null ? hit.collider.transform.GetComponent<VRPropInfoContainer>() : null;

            if (prop != null)
            {
                int itemId = prop.VRItemId;
                vr.Set3DVisualsColor(Color.blue);
                bool hasAction = vr.database.GetItem(itemId).actionTypes.Contains(VRAction.ACTION_TYPE.SPAWN_OBJECT);

                if (hasAction)
                {
                    vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
                    vr.Set3DVisualsColor(Color.blue);
                }
                else
                {
                    vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
                    vr.Set3DVisualsColor(Color.red);
                }

                if (gm.playerInput.MenuAccept.WasPressed)
                {
                    if (hasAction)
                    {
                        var action = hit.collider.transform.gameObject.AddComponent<VRAction_SpawnObject>();
                        currentTrigger.AddAction(action);
                        currentTrigger.Init();
                        // Defaults are filled in only after the action is linked and the trigger
                        // initialised, and only where the component has nothing assigned yet.
                        if (action.relationManager == null)
                        {
                            action.SetRelationManager(relationManagerPrefab);
                        }
                        if (action.spawnParticles == null)
                        {
                            action.spawnParticles = spawnObjectParticlesPrefab;
                        }
                    }
                }
            }
            else
            {
                var lineRenderer = LineRendererPointer();
                if (lineRenderer != null)
                {
                    vr.Set3DVisualsPositoin(hit.point + (hit.normal * 0.25f));
                    vr.Set3DVisualsColor(Color.red);

                    if (gm.playerInput.Assassinate.WasPressed)
                    {
                        this.TryDeleteLineRenderer(lineRenderer);
                    }
                }
            }
        }

        Debug.DrawLine(currentTrigger.transform.position, hit.point, Color.red);

        UpdateLineRenderer();
    }

    /// <summary>
    /// No per-frame work; subtitle text is edited through subtitleInput.
    /// </summary>
    private void UpdateSubtitleState()
    {
    }

    /// <summary>
    /// Ignores null and triggers already in the list, so the list holds each trigger once.
    /// </summary>
    public void AddTrigger(VRTrigger trigger)
    {
        if (trigger == null)
        {
            return;
        }

        if (!triggers.Contains(trigger))
        {
            triggers.Add(trigger);
        }
    }

    // CUIDADO: Borra completamente la accion (todos los Actions)
    public void TryDeleteAction(RelationManager rm, bool checkIsSpawnObject = true)
    {
        // With the check on, a spawn action is deleted outright along with its gizmo. For any
        // other type, the action is recreated as a new component on the first trigger whose
        // GameObject has no VRAction of the same type. The new component takes over the trigger
        // list and the gizmo, and the old action is notified as removed. If every trigger already
        // has one, nothing changes.
        if (rm != null)
        {
            if (checkIsSpawnObject)
            {
                if (rm.action.GetActionType() == VRAction.ACTION_TYPE.SPAWN_OBJECT)
                {
                    this.DeleteAction(rm.action);
                }
                else
                {
                    // Any trigger GameObject already carrying a component of this type is skipped.
                    for (int i = 0; i < rm.action.vrTriggers.Count; i++)
                    {
                        bool hasAction = false;
                        var componentActions = rm.action.vrTriggers[i].transform.GetComponents<VRAction>();
                        for (int j = 0; j < componentActions.Length; j++)
                        {
                            if (componentActions[j].GetActionType() == rm.action.GetActionType())
                            {
                                hasAction = true;
                                Debug.LogError("Error, esto no deberia ocurrir.");
                            }
                        }

                        if (hasAction)
                        {
                            continue;
                        }
                        var trg = rm.action.vrTriggers[i];

                        VRAction vrAction = null;
                        switch (rm.action.GetActionType())
                        {
                            case VRAction.ACTION_TYPE.NONE:

                                break;
                            case VRAction.ACTION_TYPE.GIVE_POWER:
                                vrAction = trg.gameObject.AddComponent<VRAction_GivePower>();
                                vrAction.SetPowerId(rm.action.GetSkillId());
                                break;
                            case VRAction.ACTION_TYPE.KILL_PLAYER:
                                vrAction = trg.gameObject.AddComponent<VRAction_KillPlayer>();
                                break;
                            case VRAction.ACTION_TYPE.SPAWN_OBJECT:

                                break;
                            case VRAction.ACTION_TYPE.SUBTITLE:
                                vrAction = trg.gameObject.AddComponent<VRAction_Subtitle>();
                                vrAction.SetTextString(rm.action.GetTextString());
                                break;
                            case VRAction.ACTION_TYPE.END_LEVEL:
                                vrAction = trg.gameObject.AddComponent<VRAction_EndLevel>();
                                break;
                            default:
                                break;
                        }
                        // The new action gets the same list object, not a copy, so both actions
                        // see later changes to it.
                        vrAction.vrTriggers = rm.action.vrTriggers;
                        vrAction.relationManager = rm;
                        rm.action.NotifyRemoved();
                        rm.action = vrAction;

                        var VrTriggers = vrAction.vrTriggers;
                        for (int j = 0; j < VrTriggers.Count; j++)
                        {
                            VrTriggers[j].AddAction(vrAction);
                        }
                        // Stops after the first relocation, so only one new component is created.
                        break;
                    }
                }
            }
            else
            {
                this.DeleteAction(rm.action);
            }
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so NotifyRemoved still runs on a live
    /// component.
    /// </summary>
    public void DeleteAction(VRAction action)
    {
        if (action.relationManager != null)
        {
            Destroy(action.relationManager.gameObject);
        }
        Destroy(action);
        action.NotifyRemoved();
    }

    /// <summary>
    /// A line joins lr.trigger to lr.rm. If the action component sits on the trigger's own
    /// GameObject, the link is cut both ways, that component is destroyed, TryDeleteAction moves
    /// the action to another trigger, and the line is removed from the gizmo. Otherwise only the
    /// two-way link is cut. A line with no trigger is ignored.
    /// </summary>
    public void TryDeleteLineRenderer(VRLineRenderer lr)
    {
        VRTrigger trigger = lr.trigger;

        RelationManager rm = lr.rm;

        if (trigger != null)
        {
            GameObject go = trigger.gameObject;
            var componentActions = go.GetComponents<VRAction>();
            for (int i = 0; i < componentActions.Length; i++)
            {
                if (componentActions[i] == rm.action)
                {
                    trigger.RemoveAction(rm.action);
                    rm.action.RemoveTrigger(trigger);
                    Destroy(rm.action);
                    this.TryDeleteAction(lr.rm);
                    rm.RemoveLineRenderer(lr.gameObject);
                    return;
                }
            }

            trigger.RemoveAction(rm.action);
            rm.action.RemoveTrigger(trigger);
        }
    }

    /// <summary>
    /// Returns early if the selected object's trigger already has a kill-player action. Otherwise
    /// it places a new gizmo 2.5 units above the object, for example (1,0,1) becomes (1,2.5,1),
    /// binds the action to the trigger and registers the trigger.
    /// </summary>
    public void AddKillPlayerAction()
    {
        VRTrigger trigger = null;
        if (SelectedObject != null)
        {
            trigger = SelectedObject.transform.GetOrAddComponent<VRTrigger>();
            if (trigger.ActionAdded(VRAction.ACTION_TYPE.KILL_PLAYER))
            {
                return;
            }
        }
        GameObject go = Instantiate(relationManagerPrefab);
        go.GetComponent<RelationManager>().SetPosition(SelectedObject.transform.position + Vector3.up * 2.5f);
        go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.KILL_PLAYER, trigger);

        this.AddTrigger(trigger);
    }

    /// <summary>
    /// Duplicates are judged by type and skill id, so one object can give several different powers.
    /// The action also gets a gizmo in relative-position mode and the skill id as an int.
    /// </summary>
    public void AddGivePowerAction(SkillData.SkillID id)
    {
        VRTrigger trigger = null;
        if (SelectedObject != null)
        {
            trigger = SelectedObject.transform.GetOrAddComponent<VRTrigger>();
            if (trigger.ActionAdded(VRAction.ACTION_TYPE.GIVE_POWER, id))
            {
                return;
            }
        }
        GameObject go = Instantiate(relationManagerPrefab);
        go.GetComponent<RelationManager>().SetPosition(SelectedObject.transform.position + Vector3.up * 2.5f);
        var action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.GIVE_POWER, trigger);
        this.AddTrigger(trigger);

        action.SetRelationManager(relationManagerPrefab, true);
        action.SetPowerId((int)id);

    }

    /// <summary>
    /// Same flow as AddKillPlayerAction, for the end-level action type.
    /// </summary>
    public void AddEndLevelAction()
    {
        VRTrigger trigger = null;
        if (SelectedObject != null)
        {
            trigger = SelectedObject.transform.GetOrAddComponent<VRTrigger>();
            if (trigger.ActionAdded(VRAction.ACTION_TYPE.END_LEVEL))
            {
                return;
            }
        }
        GameObject go = Instantiate(relationManagerPrefab);
        go.GetComponent<RelationManager>().SetPosition(SelectedObject.transform.position + Vector3.up * 2.5f);
        go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.END_LEVEL, trigger);
        this.AddTrigger(trigger);
    }

    /// <summary>
    /// Duplicates are judged by type only, so a second subtitle on the same object is refused
    /// whatever its text. The input field is hidden once the action is created.
    /// </summary>
    public void AddSubtitleAction(string text)
    {
        VRTrigger trigger = null;
        if (SelectedObject != null)
        {
            trigger = SelectedObject.transform.GetOrAddComponent<VRTrigger>();
            if (trigger.ActionAdded(VRAction.ACTION_TYPE.SUBTITLE))
            {
                return;
            }
        }
        GameObject go = Instantiate(relationManagerPrefab);
        go.GetComponent<RelationManager>().SetPosition(SelectedObject.transform.position + Vector3.up * 2.5f);
        var action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.SUBTITLE, trigger);
        action.SetTextString(text);
        this.AddTrigger(trigger);

        subtitleInput.gameObject.SetActive(false);
    }

    public void AddSpawnObjectActoin(GameObject spawnObject)
    {
        GameObject go = Instantiate(relationManagerPrefab);
        go.GetComponent<RelationManager>().SetPosition(SelectedObject.transform.position + Vector3.up * 2.5f);
        go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.SUBTITLE, null);

    }

    public void SetRelationManager(VRAction action, bool isRelativePosition = false)
    {
        action.SetRelationManager(relationManagerPrefab, isRelativePosition);
    }

    /// <summary>
    /// Adds a VRTrigger to the selected object if it has none, then enters TRIGGER state with it as
    /// the source.
    /// </summary>
    public void SetCurrentTrigger()
    {
        currentTrigger = SelectedObject.transform.GetOrAddComponent<VRTrigger>();
        ChangePadState(RELATION_STATE.TRIGGER);
    }

    /// <summary>
    /// Moves the VR pad to its relations state, shows and focuses the input, then enters SUBTITLE
    /// state. If the selected object already has a subtitle action, its text is shown so the user
    /// can edit it.
    /// </summary>
    public void SetSubtitleState()
    {
        vr.changePADState(VRManager.INPUT_PAD_STATE.Relations_State, false);
        subtitleInput.gameObject.SetActive(true);
        subtitleInput.Select();
        ChangePadState(RELATION_STATE.SUBTITLE);
        var action = SelectedObject.GetComponent<VRAction_Subtitle>();
        if (action != null)
        {
            subtitleInput.text = action.text;
        }
    }

    /// <summary>
    /// Returns the first trigger whose name matches exactly under string.Compare, which is
    /// case-sensitive and culture-aware, or null if none matches.
    /// </summary>
    public VRTrigger GetTriggerByName(string name)
    {
        for (int i = 0; i < triggers.Count; i++)
        {
            if (string.Compare(name, triggers[i].name) == 0)
            {
                return triggers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every action linked to any registered trigger, once each, in the order first met.
    /// An action shared by several triggers appears only once.
    /// </summary>
    public List<VRAction> GetAllActions()
    {
        List<VRAction> actions = new List<VRAction>();
        for (int i = 0; i < triggers.Count; i++)
        {
            VRTrigger currentTrigger = triggers[i];
            for (int j = 0; j < currentTrigger.vrActions.Count; j++)
            {
                VRAction currentAction = currentTrigger.vrActions[j];
                if (!actions.Contains(currentAction))
                {
                    actions.Add(currentAction);
                }
            }
        }

        return actions;
    }
}
