/*
 * Links editor triggers to actions. It raycasts from the screen centre (pad) or the mouse into
 * three layer masks to pick relation managers, trigger props or line renderers. A state machine,
 * stepped by UpdateManually, runs the per-frame work for the state set by ChangeRelationState. The
 * Add*Action methods instantiate the relation manager prefab, give it an action type and register
 * its trigger. When changeAction is set, they move the links of currentRelationManager onto the
 * new manager and delete the old one. The raycast methods all overwrite the shared hitInfo, so
 * callers read it right after the matching Hit or Select call.
 */
using UnityEngine;
using System.Collections.Generic;
using L = GARRINOGameObjectExtensions;

using UnityEngine.UI;

public class VR_RelationsManager_2 : MonoBehaviour
{
    /// <summary>
    /// Bitmasks built in Awake: propLayer is used by TriggerHit, relationManagerLayer by
    /// RelationManagerHit and lineRendererLayer by LineRendererHit.
    /// </summary>
    LayerMask propLayer;
    LayerMask relationManagerLayer;
    LayerMask lineRendererLayer;

    /// <summary>
    /// Cached in Awake through GetVR, which falls back to the VRManager singleton.
    /// </summary>
    VRManager vr;
    GameManager gm;

    // all the triggers && actions that we have in the game
    public List<VRTrigger> triggers;
    /// <summary>
    /// Searched by GetActionByID; DeleteRelationManager removes a deleted manager's action from it.
    /// </summary>
    public List<VRAction> actions;

    // to calculate the position of the RM directly when its clicked, and by the time its moveing move it
    [HideInInspector]
    public RelationManager currentRelationManager;
    /// <summary>
    /// Set by SelectRelationManager and cleared by ChangeRelationState(NONE). Subtitle editing, the
    /// timer state and MoveCurrentRelationManager dereference it, so it must be set before those
    /// paths run.
    /// </summary>
    [HideInInspector]
    public VRTrigger currentTrigger;
    /// <summary>
    /// Set by SelectTrigger. It is the source trigger for new actions and the start point of the
    /// preview line in the trigger state.
    /// </summary>
    [HideInInspector]
    public VRLineRenderer currentLineRenderer;
    [HideInInspector]
    public VRAction.ACTION_TYPE currentActionType;

    // this are for making the actions  that require source positonn like spwanObject
    public GameObject relationManagerPrefab;

    /// <summary>
    /// Fetched or added on this same GameObject in Awake.
    /// </summary>
    public VRAreaManager areaManager;

    // used when typing the spawn object subtitle
    public InputField subtitleInput;
    /// <summary>
    /// When true, confirming the subtitle rewrites the text of the current manager's action; when
    /// false it creates a new subtitle action.
    /// </summary>
    public bool subtitleEdit = false;
    /// <summary>
    /// Preview line, shown on entering ACTION_STATE or TRIGGER_STATE and hidden on NONE.
    /// </summary>
    public VRLineRenderer lineRenderer;

    /// <summary>
    /// Shared result of the latest raycast; each Hit method overwrites it, so a later raycast
    /// changes what earlier code read.
    /// </summary>
    RaycastHit hitInfo;

    // for setting the position of the current RM
    float cameraDistance;
    /// <summary>
    /// While true, LateUpdate repositions the current manager every frame and SelectRelationManager
    /// skips its raycast.
    /// </summary>
    public bool actualizeCurrentRelationManagerPos = false;

    // pad vr help
    public enum RELATION_STATE
    {
        NONE,
        ACTION_STATE,
        TRIGGER_STATE,
        SUBTITLE_STATE,
        TIEMR_STATE,
    }
    [HideInInspector]
    public RELATION_STATE relationState;

    // for moving spawn objects
    public GameObject spawnObjectParticlesPrefab;

    // to allow the delete when moving
    public float actualizeRMPosBlocker = 0.75f;

    // for keeping the new Action cretead pretty close to the source Action
    public Vector3 newActionPosition = Vector3.zero;

    /// <summary>
    /// When true, the next Add*Action call replaces currentRelationManager instead of adding a
    /// separate one. Each Add*Action resets it to false, as does ChangeRelationState(NONE).
    /// </summary>
    public bool changeAction = false;

    void Awake()
    {

        // Only the field is filled here; GetVR logs an error if the singleton is missing.
        vr = GetVR();

        if (triggers == null)
        {
            triggers = new List<VRTrigger>();
        }
        if (actions == null)
        {
            actions = new List<VRAction>();
        }

        if (gm == null)
        {
            gm = MonoSingleton<GameManager>.instance;
        }

        // Ensures there is exactly one area manager on this object, reusing an existing component.
        areaManager = transform.GetOrAddComponent<VRAreaManager>();

        // Each shifted 1 selects one layer index, so a trigger raycast can hit a collider on any
        // of these six layers.
        propLayer = (1 << 28) | (1 << 20) | (1 << 15) | (1 << 13) | (1 << 12) | (1 << 0);
        relationManagerLayer = 1 << 21;
        lineRendererLayer = 1 << 4;                                 // Water layer

    }

    /// <summary>
    /// Initialises all triggers first, then the actions of each trigger. An action linked to two
    /// triggers is therefore initialised twice.
    /// </summary>
    public void Init()
    {

        for (int i = 0; i < triggers.Count; i++)
        {
            triggers[i].Init();
        }
        for (int i = 0; i < triggers.Count; i++)
        {
            for (int x = 0; x< triggers[i].vrActions.Count; x++)
            {
                triggers[i].vrActions[x].Init();
            }
        }

    }
    
    public void ResetTriggers()
    {
        // Null-safe, so it can run before Awake has created the list.
        if(triggers == null)
        {
            return;
        }
        for (int i = 0; i < triggers.Count; i++)
        {
            triggers[i].Reset();
        }
    }

    // Raycast to check if a RM is hit

    public bool RelationManagerHit()
    {
        Ray ray;
        if (vr.usingPad)
        {
            // Pad users aim with the view centre; pixelWidth / 2 is integer division, so a
            // 1921-pixel-wide view aims at column 960.
            ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2));
        }
        else
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        }

        // The ray reaches at most 1000 units. The debug line and marker only show in the scene
        // view.
        if (Physics.Raycast(ray, out hitInfo, 1000, relationManagerLayer))
        {
            Debug.DrawLine(ray.origin, hitInfo.point, Color.red);
            hitInfo.point.DebugPos(Color.red);

            return true;
        }
        return false;
    }
    public bool SelectRelationManager()
    {
        // While a manager is being dragged, no raycast is made, so the held manager stays selected
        // even if the ray passes over another.
        if (actualizeCurrentRelationManagerPos)
        {
            if (currentRelationManager)
                return true;
            else
                return false;
        }

        if (RelationManagerHit())
        {
            // if the trigger has a object rm:

            currentRelationManager = (hitInfo.collider.GetComponent<RelationManager>() as RelationManager);
            if (currentRelationManager == null)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    // to select LineRenderers
    public bool TriggerHit()
    {
        Ray ray;
        if (vr.usingPad)
        {
            ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2));
        }
        else
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        }

        if (Physics.Raycast(ray, out hitInfo, 1000, propLayer))
        {
            Debug.DrawLine(ray.origin, hitInfo.point, Color.red);
            hitInfo.point.DebugPos(Color.red);

            return true;
        }
        return false;
    }
    public bool SelectTrigger()
    {
        if (TriggerHit())
        {
            // if the trigger has a object rm:

            currentTrigger = (hitInfo.collider.GetComponent<VRTrigger>() as VRTrigger);
            if (currentTrigger == null)
            {
                return false;
            }
            return true;
        }
        return false;
    }


    // to select LineRenderers
    public bool LineRendererHit()
    {
        Ray ray;
        if (vr.usingPad)
        {
            ray = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2));
        }
        else
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        }

        if (Physics.Raycast(ray, out hitInfo, 1000, lineRendererLayer))
        {
            Debug.DrawLine(ray.origin, hitInfo.point, Color.red);
            hitInfo.point.DebugPos(Color.red);

            return true;
        }
        return false;

    }
    public bool SelectLineRenderer()
    {
        if (LineRendererHit())
        {
            // if the trigger has a object rm:
            currentLineRenderer = (hitInfo.collider.GetComponent<VRLineRenderer>() as VRLineRenderer);
            if (currentLineRenderer == null)
            {
                return false;
            }
            return true;
        }
        return false;
    }


    /////////////

    public void ChangeRelationState(RELATION_STATE newState)
    {
        if (newState == RELATION_STATE.NONE)
        {
            currentRelationManager = null;
            currentTrigger = null;
            currentLineRenderer = null;
            currentActionType = VRAction.ACTION_TYPE.NONE;

            subtitleInput.text = "";
            subtitleInput.gameObject.SetActive(false);

            vr.PauseEditorInteraction(false);

            lineRenderer.gameObject.SetActive(false);
            subtitleEdit = false;
            changeAction = false;
        }
        if (newState == RELATION_STATE.ACTION_STATE)
        {
            lineRenderer.gameObject.SetActive(true);
        }
        if (newState == RELATION_STATE.TRIGGER_STATE)
        {
            lineRenderer.gameObject.SetActive(true);
        }

        relationState = newState;

    }

    /// <summary>
    /// Switches the pad, pauses editor interaction and focuses the subtitle box, prefilling it when
    /// the current action already has text. The state change comes last, so the box is active
    /// before UpdateSubtitleState first runs.
    /// </summary>
    public void SetSubtitleState(bool _subtitleEdit = false)
    {
        subtitleEdit = _subtitleEdit;
        vr.changePADState(VRManager.INPUT_PAD_STATE.Relations_State,false);
        vr.PauseEditorInteraction(true);
        subtitleInput.gameObject.SetActive(true);
        subtitleInput.Select();

        if (currentRelationManager != null && !string.IsNullOrEmpty(currentRelationManager.action.GetTextString()))
        {
            subtitleInput.text = currentRelationManager.action.GetTextString();
        }

        ChangeRelationState(RELATION_STATE.SUBTITLE_STATE);
    }
    public void SetTimerState()
    {
        vr.changePADState(VRManager.INPUT_PAD_STATE.Relations_State,false);
        vr.PauseEditorInteraction(true);
        ChangeRelationState(RELATION_STATE.TIEMR_STATE);
    }

    /// <summary>
    /// Runs one step of the current state per call; NONE and unknown values do nothing.
    /// </summary>
    public void UpdateManually()
    {
        switch (relationState)
        {
            case RELATION_STATE.NONE:
                break;
            case RELATION_STATE.ACTION_STATE:
                UpdateActionState();
                break;
            case RELATION_STATE.TRIGGER_STATE:
                UpdateTriggerState();
                break;
            case RELATION_STATE.SUBTITLE_STATE:
                UpdateSubtitleState();
                break;
            case RELATION_STATE.TIEMR_STATE:
                UpdateTimerState();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Draws the preview from currentTrigger to the aimed prop. A click on a manager then links it
    /// both ways with the trigger; a click on a prop may create a spawn action. Managers are tested
    /// before props.
    /// </summary>
    public void UpdateTriggerState()
    {

        //if we hit a trigger OR no
        if (TriggerHit())
        {
            // The end point sits 0.25 along the surface normal: a hit at (1,0,2) with normal
            // (0,1,0) gives (1,0.25,2).
            lineRenderer.SetPoints(currentTrigger.transform.position, hitInfo.point + hitInfo.normal*0.25f);
            vr.Set3DVisualsColor(Color.white);
            vr.Set3DVisualsPositoin(hitInfo.point + hitInfo.normal * 0.25f);
        }

      if(SelectRelationManager())
        {
            // Linking is two-sided: the trigger records the action and the action records the
            // trigger.
            if (vr._inputDown && vr._inputM0)
            {
                currentTrigger.AddAction(currentRelationManager.action);
                currentRelationManager.action.AddTrigger(currentTrigger);
            }
        }
        else if (TriggerHit())
        {

            if (vr._inputDown && vr._inputM0)
            {
                GameObject go = hitInfo.collider.gameObject;
                VRPropInfoContainer info = go.GetComponent<VRPropInfoContainer>();
                if (info != null)
                {
                    int itemId = info.VRItemId;
                    // The database entry for the prop's item id decides whether the chosen action
                    // type applies. Only SPAWN_OBJECT creates anything.
                    bool allowed = vr.database.GetItem(itemId).actionTypes.Contains(currentActionType);
                    if(allowed)
                    {
                        switch (currentActionType)
                        {
                            case VRAction.ACTION_TYPE.SPAWN_OBJECT:
                                AddSpawnObjectAction(go);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// Draws the preview from the current manager. Clicking then acts on whatever is aimed at, in
    /// priority order: a manager (M0 joins, M1 deletes), a trigger prop (M0 links), or a line
    /// renderer (M1 deletes).
    /// </summary>
    public void UpdateActionState()
    {

        //if we hit a trigger OR no
        if (TriggerHit())
        {
            if (currentRelationManager != null)
            {
                lineRenderer.SetPoints(currentRelationManager.transform.position, hitInfo.point + hitInfo.normal * 0.25f);
            }
            vr.Set3DVisualsColor(Color.white);
            vr.Set3DVisualsPositoin(hitInfo.point + hitInfo.normal * 0.25f);
        }


        if (RelationManagerHit())
        {
            RelationManager rm = hitInfo.collider.GetComponent<RelationManager>();
            vr.Set3DVisualsColor(Color.blue);
            vr.Set3DVisualsPositoin(hitInfo.point + hitInfo.normal * 0.25f);
            if (vr._inputDown && vr._inputM0)
            {
                // Joining a manager with itself returns without change inside
                // JoinRelationManagers.
                JoinRelationManagers(currentRelationManager, rm);
            }
            if (vr._inputDown && vr._inputM1)
            {
                DeleteRelationManager(rm);
            }
        }
        else if (SelectTrigger())
        {

            if (vr._inputDown && vr._inputM0)
            {
                // Spawn-object actions are not linked here; the pad selector is opened to choose
                // the relation instead.
                if (currentRelationManager.action.GetActionType_Enum() == VRAction.ACTION_TYPE.SPAWN_OBJECT)
                {
                    GetVR().PauseEditorInteraction(true);
                    GetVR().changePADState(VRManager.INPUT_PAD_STATE.PAD_Selector, false);
                    GetVR().padSelector.SelectRelationOnSpawnObject();
                }
                else
                    JoinCurrentActionAndTrigger();
            }
        }
        else if (SelectLineRenderer())
        {
            if (vr._inputDown && vr._inputM1)
            {
                DeleteCurrentLineRenderer();
            }
        }
    }

    void UpdateSubtitleState()
    {
        // Refocuses the box every frame so typed input keeps reaching it.
        if (!subtitleInput.isFocused)
        {
            subtitleInput.Select();
        }
        if (vr._inputOK)
        {
            // subtitleEdit picks between creating a new subtitle action and rewriting the existing
            // one.
            if (!subtitleEdit)
                AddSubtitleAction(subtitleInput.text);
            else
            {
                currentRelationManager.action.SetTextString(subtitleInput.text);
            }

            subtitleInput.text = "";
            subtitleInput.gameObject.SetActive(false);
            vr.changePADState(VRManager.INPUT_PAD_STATE.Default_State);
            vr.PauseEditorInteraction(false);
        }
    }
    /// <summary>
    /// Holding Leap adds two seconds per second held and Crouch removes the same, so holding both
    /// cancels out. At 60 fps each frame changes the time by about 0.033.
    /// </summary>
    void UpdateTimerState()
    {
        if (gm.playerInput.Leap)
        {
            currentRelationManager.action.SetTime(currentRelationManager.action.GetTime() + Time.deltaTime * 2);
        }
        if (gm.playerInput.Crouch)
        {
            currentRelationManager.action.SetTime(currentRelationManager.action.GetTime() - Time.deltaTime * 2);
        }
        if (vr._inputOK)
        {
            vr.changePADState(VRManager.INPUT_PAD_STATE.Default_State);
            vr.PauseEditorInteraction(false);
        }
    }



    // for the current action
    public void AddReferenceToCurrentAction()
    {
        GameObject go = hitInfo.collider.gameObject;
        if (!currentTrigger.CheckAction(currentRelationManager.action) && !currentRelationManager.action.CheckIfObjectIsReferenced(go))
            currentRelationManager.action.AddSpawnObject(go);
    }


    // for a RM and a trigger
    public void JoinActionAndTrigger(RelationManager rm, VRTrigger trigger)
    {
        // we get the hitInfo gameobject
        GameObject go = hitInfo.collider.gameObject;
        // The object under the last raycast is the guard: when the action already references it,
        // no link is made in either direction.
        if (!rm.action.CheckIfObjectIsReferenced(go))
        {
            rm.action.AddTrigger(trigger);
            trigger.AddAction(rm.action);
        }
    }
    public void JoinCurrentActionAndTrigger()
    {
        JoinActionAndTrigger(currentRelationManager, currentTrigger);
    }

    // copy all data from otherRelationManager in the main, move all the triggers to the main reference

    void JoinRelationManagers(RelationManager main, RelationManager otherRelationManager)
    {

        if (main == otherRelationManager)
        {
            return;
        }
        //run the relation managers copy
        if (main.action.CompareActionType(otherRelationManager.action))
        {

            if (main.action.GetActionType_Enum()==VRAction.ACTION_TYPE.SPAWN_OBJECT)
            {
                return;
            }

            if (main.action.IsEmpty() || otherRelationManager.action.IsEmpty())
            {
                return;
            }
            // The XOR is true only when exactly one side has a single trigger. For example, main
            // with 1 trigger and other with 3 passes; if they share a trigger, both shake and
            // nothing merges. With both at 1, the check is skipped.
            if (main.action.vrTriggers.Count == 1 ^ otherRelationManager.action.vrTriggers.Count == 1)
            {
                for (int i = 0; i < main.action.vrTriggers.Count; i++)
                {
                    if (otherRelationManager.action.vrTriggers.Contains(main.action.vrTriggers[i]))
                    {
                        main.DoShake();
                        otherRelationManager.DoShake();
                        return;
                    }
                }
            }
            // A locked other manager passes its place to main, unless main is already locked, and
            // leaves main locked.
            if (otherRelationManager.locked)
            {
                if (!main.locked)
                {
                    main.transform.position = otherRelationManager.transform.position;
                }
                main.LockPosition(true);
            }

            // we copy all the data and move everything to one single RM
            DoRelationManagerCopy(main, otherRelationManager);

            DeleteRelationManager(otherRelationManager);
        }
        else
        {
            ConcatenateAction(main, otherRelationManager);
        }


    }

    /// <summary>
    /// Makes otherAction follow currentAction. A direct link in either direction already present
    /// makes both shake and stops. If neither side is a timer, a zero-time locked timer is placed
    /// at the midpoint and the two are chained through it. Both inner calls involve the timer, so
    /// the recursion ends after one level. Otherwise the link is recorded on both objects.
    /// </summary>
    public void ConcatenateAction(RelationManager currentAction, RelationManager otherAction, bool recalculatepos = true, bool doShake = true)
    {

        // causes self referencing error
        // also comparing the both, shoul only be one comparison since one action is in the other, its nested
        if (currentAction.action.relatedActions.Contains(otherAction.action) || otherAction.action.relatedActions.Contains(currentAction.action))
        {
            if (doShake)
            {
                currentAction.DoShake();
                otherAction.DoShake();
            }
            return;
        }

        if (!(currentAction.action.GetActionType_Enum() == VRAction.ACTION_TYPE.TIMER || otherAction.action.GetActionType_Enum() == VRAction.ACTION_TYPE.TIMER))
        {
            VRAction timeAction = AddTimerAction(0);
            // Midpoint example: managers at (0,0,0) and (4,2,0) put the timer at (2,1,0).
            timeAction.relationManager.transform.position = (currentAction.transform.position + otherAction.transform.position) / 2;
            timeAction.relationManager.LockPosition(true);

            // The inner calls pass false so the timer keeps its midpoint; the outer call can still
            // move otherAction afterwards.
            ConcatenateAction(currentAction, timeAction.relationManager, false);
            ConcatenateAction(timeAction.relationManager, otherAction, false);

        }
        else
        {
            // add the reference
            VRReference_Related newRef = otherAction.gameObject.AddComponent<VRReference_Related>();
            newRef.relatedManager = currentAction;

            // add the action
            currentAction.action.relatedActions.Add(otherAction.action);
            currentAction.RefreshVRLineRenderers();
        }

        // Places the follower one unit above its leader, for example (2,0,3) becomes (2,1,3).
        if (recalculatepos)
            otherAction.SetNewPos(currentAction.transform.position + Vector3.up * 1);
    }

    /// <summary>
    /// Gives main every link of the other manager: its triggers both ways, the managers that lead
    /// it (via VRReference_Related), and the actions it leads. The leader links call
    /// ConcatenateAction with position update on, so main can move; the Add*Action callers then
    /// reset its position.
    /// </summary>
    private void DoRelationManagerCopy(RelationManager main, RelationManager otherRelationManager)

    {

        // gget all the triggers of RM otherRelationManager
        List<VRTrigger> otherTriggers = otherRelationManager.action.vrTriggers;

        for (int i = 0; i < otherTriggers.Count; i++)
        {
            main.action.AddTrigger(otherTriggers[i]);
            otherTriggers[i].AddAction(main.action);
        }

        // get all the references: (the ones this action depends on)
        VRReference_Related[] relatedActions = otherRelationManager.gameObject.GetComponents<VRReference_Related>();
        for (int i = 0; i < relatedActions.Length; i++)
        {
            ConcatenateAction(relatedActions[i].relatedManager, main);
        }

        // get all the references: (the ones this action depends on)
        List<VRAction> relatedActions2 = otherRelationManager.action.relatedActions;
        for (int i = 0; i < relatedActions2.Count; i++)
        {
            VRAction a = relatedActions2[i];
            ConcatenateAction(main, a.relationManager, false);
        }

        return;

    }

    /// <summary>
    /// Creates a KILL_PLAYER manager 2.5 units above the current trigger (trigger at (3,1,5) gives
    /// (3,3.5,5)) and registers the trigger. In replace mode it takes over the current manager's
    /// links and position before deleting it.
    /// </summary>
    public VRAction AddKillPlayerAction()
    {
        // we set the new position depending on the current trigger
        GameObject go = Instantiate(relationManagerPrefab, newActionPosition, Quaternion.identity) as GameObject;
        if (currentTrigger != null)
        {
            go.GetComponent<RelationManager>().SetPosition(currentTrigger.transform.position + Vector3.up * 2.5f);
        }
        VRAction action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.KILL_PLAYER, currentTrigger);
        // AddTrigger ignores null and duplicates, so this is safe without a trigger.
        AddTrigger(currentTrigger);

        // Order matters: links are copied before the old manager is deleted, and the line
        // renderers are refreshed after the move so they start from the final position.
        if (changeAction)
        {
            // copy all triggers && references of the other RM
            DoRelationManagerCopy(go.GetComponent<RelationManager>(), currentRelationManager);
            go.transform.position = currentRelationManager.transform.position;
            go.GetComponent<RelationManager>().RefreshVRLineRenderers();

            DeleteRelationManager(currentRelationManager);
        }

        changeAction = false;

        return action;
    }

    /// <summary>
    /// Same steps as AddKillPlayerAction for a TIMER action with the given time. ConcatenateAction
    /// also calls it to insert the intermediate timer.
    /// </summary>
    public VRAction AddTimerAction(float time = 0)
    {
        // we set the new position depending on the current trigger
        GameObject go = Instantiate(relationManagerPrefab, newActionPosition, Quaternion.identity) as GameObject;
        if (currentTrigger != null)
        {
            go.GetComponent<RelationManager>().SetPosition(currentTrigger.transform.position + Vector3.up * 2.5f);
        }
        VRAction action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.TIMER, currentTrigger);
        action.SetTime(time);
        AddTrigger(currentTrigger);

        if (changeAction)
        {
            // copy all triggers && references of the other RM
            DoRelationManagerCopy(go.GetComponent<RelationManager>(), currentRelationManager);
            go.transform.position = currentRelationManager.transform.position;
            go.GetComponent<RelationManager>().RefreshVRLineRenderers();

            DeleteRelationManager(currentRelationManager);
        }

        changeAction = false;

        return action;
    }

    /// <summary>
    /// Uses currentTrigger as the source trigger.
    /// </summary>
    public VRAction AddEndLevelAction()
    {
        
        VRAction action = AddEndLevelAction(currentTrigger);
        return action;
    }
    /// <summary>
    /// Same flow as the other Add*Action methods, with an explicit trigger that may be null,
    /// leaving the manager at newActionPosition.
    /// </summary>
    public VRAction AddEndLevelAction(VRTrigger trigger)
    {
        // we set the new position depending on the current trigger
        GameObject go = Instantiate(relationManagerPrefab, newActionPosition, Quaternion.identity) as GameObject;
        if (trigger != null)
        {
            go.GetComponent<RelationManager>().SetPosition(trigger.transform.position + Vector3.up * 2.5f);
        }
        VRAction action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.END_LEVEL, trigger);
        AddTrigger(trigger);

        if (changeAction)
        {
            // copy all triggers && references of the other RM
            DoRelationManagerCopy(go.GetComponent<RelationManager>(), currentRelationManager);
            go.transform.position = currentRelationManager.transform.position;
            go.GetComponent<RelationManager>().RefreshVRLineRenderers();

            DeleteRelationManager(currentRelationManager);
        }

        changeAction = false;

        return action;
    }


    public VRAction AddGivePowerAction(SkillData.SkillID id)
    {
        // we set the new position depending on the current trigger
        GameObject go = Instantiate(relationManagerPrefab, newActionPosition, Quaternion.identity) as GameObject;
        if (currentTrigger != null)
        {
            go.GetComponent<RelationManager>().SetPosition(currentTrigger.transform.position + Vector3.up * 2.5f);
        }
        VRAction action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.GIVE_POWER, currentTrigger);
        // The skill enum is stored as its integer value.
        action.SetPowerId((int)id);
        AddTrigger(currentTrigger);


        if (changeAction)
        {
            // copy all triggers && references of the other RM
            DoRelationManagerCopy(go.GetComponent<RelationManager>(), currentRelationManager);
            go.transform.position = currentRelationManager.transform.position;
            go.GetComponent<RelationManager>().RefreshVRLineRenderers();

            DeleteRelationManager(currentRelationManager);
        }

        changeAction = false;

        return action;
    }

    public VRAction AddSubtitleAction(string text)
    {
        // we set the new position depending on the current trigger
        GameObject go = Instantiate(relationManagerPrefab, newActionPosition, Quaternion.identity) as GameObject;
        if (currentTrigger != null)
        {
            go.GetComponent<RelationManager>().SetPosition(currentTrigger.transform.position + Vector3.up * 2.5f);
        }
        VRAction action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.SUBTITLE, currentTrigger);
        // The text is set before any replacement copy, so the replacing action already carries the
        // new subtitle.
        action.SetTextString(text);
        AddTrigger(currentTrigger);

        if (changeAction)
        {
            // copy all triggers && references of the other RM
            DoRelationManagerCopy(go.GetComponent<RelationManager>(), currentRelationManager);
            go.transform.position = currentRelationManager.transform.position;
            go.GetComponent<RelationManager>().RefreshVRLineRenderers();

            DeleteRelationManager(currentRelationManager);
        }

        changeAction = false;

        return action;
    }



     public VRAction AddSpawnObjectAction(GameObject gameObject)
    {
        // we set the new position depending on the current trigger
        GameObject go = Instantiate(relationManagerPrefab, newActionPosition, Quaternion.identity) as GameObject;
        if (currentTrigger != null)
        {
            go.GetComponent<RelationManager>().SetPosition(currentTrigger.transform.position + Vector3.up * 2.5f);
        }
        VRAction action = go.GetComponent<RelationManager>().SetAction(VRAction.ACTION_TYPE.SPAWN_OBJECT, currentTrigger, true);
        // A null object yields a spawn action with no object yet.
        if (gameObject != null)
        {
            action.AddSpawnObject(gameObject);
        }
        AddTrigger(currentTrigger);

        if (changeAction)
        {
            // copy all triggers && references of the other RM
            DoRelationManagerCopy(go.GetComponent<RelationManager>(), currentRelationManager);
            go.transform.position = currentRelationManager.transform.position;
            go.GetComponent<RelationManager>().RefreshVRLineRenderers();

            DeleteRelationManager(currentRelationManager);
        }

        changeAction = false;

        return action;
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so NotifyRemoved still runs on a live
    /// component.
    /// </summary>
    public void DeleteAction(VRAction action)
    {
        if(action.relationManager != null)
        {
            Destroy(action.relationManager.gameObject);
        }
        Destroy(action);
        action.NotifyRemoved();
    }

    /// <summary>
    /// Notifies and unlinks the action first, because other objects may still need the manager. It
    /// unregisters the object and its direct children, not deeper descendants, from the
    /// hide-in-game list. It removes the action from actions and destroys the object last.
    /// </summary>
    public void DeleteRelationManager(RelationManager rm)
    {

        rm.action.NotifyRemoved();
        rm.action.RemoveReferences();
        GetVR().RemoveFromToHideInGame(rm.gameObject);
        for(int i = 0; i < rm.transform.childCount; i++)
        {
            GetVR().RemoveFromToHideInGame(rm.transform.GetChild(i).gameObject);
        }
        actions.Remove(rm.action);

        //rm needs to be destroyed last because other things might need it first
        Destroy(rm.gameObject);
    }

    public void DeleteCurrentRelationManager()
    {
        DeleteRelationManager(currentRelationManager);
    }

    public void DeleteLineRenderer(VRLineRenderer lr)
    {
        // Trigger lines unlink both sides, reference lines drop the reference component, and
        // action lines remove the related action. Destroy is deferred, so the fields read after it
        // are still valid.
        switch (lr.linetype)
        {
            case VRLineRenderer.VRLINE_TYPE.TRIGGER_ACTION:
                lr.trigger.RemoveAction(lr.rm.action);
                lr.rm.action.RemoveTrigger(lr.trigger);
                GetVR().RemoveFromToHideInGame(lr.gameObject);
                break;
            case VRLineRenderer.VRLINE_TYPE.ACTION_REFERENCE:
                Destroy(lr.reference);
                lr.rm.action.ActionReferenceRemoved(lr.reference.gameObject);
                GetVR().RemoveFromToHideInGame(lr.gameObject);
                break;
            case VRLineRenderer.VRLINE_TYPE.ACTION_ACTION:
                Destroy(lr.gameObject);
                lr.rm.action.RemoveRelatedAction(lr.relatedAction.action);
                GetVR().RemoveFromToHideInGame(lr.gameObject);
                break;
            default:
                break;
        }
    }

    public void DeleteCurrentLineRenderer()
    {
        DeleteLineRenderer(currentLineRenderer);
    }

    /// <summary>
    /// Removes the trigger from the list if present, then asks each of its actions to drop it.
    /// </summary>
    public void DeleteTrigger(VRTrigger trigger)
    {
        if (triggers.Contains(trigger))
        {
            triggers.Remove(trigger);
        }
        for (int i = 0; i < trigger.vrActions.Count; i++)
        {
            trigger.vrActions[i].RemoveTrigger(trigger);
        }
    }

    public void ToSpawnObject()
    {
        // The state changes before the type is set; TRIGGER_STATE leaves currentActionType alone,
        // so SPAWN_OBJECT survives.
        vr.changePADState(VRManager.INPUT_PAD_STATE.Relations_State,false);
        ChangeRelationState(RELATION_STATE.TRIGGER_STATE);
        currentActionType = VRAction.ACTION_TYPE.SPAWN_OBJECT;
    }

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

    // to calculate the position of the areas
    public VRAreaManager GetAreaManager()
    {
        return areaManager;
    }

    // for aactions triggers created from multiplayer
    public VRTrigger GetTriggerByName(string name)
    {
       for(int i=0; i<triggers.Count; i++)
        {
            if(string.Compare(name,triggers[i].name)==0)
            {
                return triggers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Fetches the VRManager singleton lazily. If it is still missing, it logs an error and returns
    /// null.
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

    /// <summary>
    /// Gathers actions reachable through registered triggers, without duplicates. Triggers with
    /// actions [x,y] and [y,z] give [x,y,z]; an action linked to no trigger is left out.
    /// </summary>
    public List<VRAction> GetAllActions()
    {
        List<VRAction> allActions = new List<VRAction>();

        for (int i = 0; i < triggers.Count; i++)
        {
            var t = triggers[i];
            for (int j = 0; j < t.vrActions.Count; j++)
            {
                var a = t.vrActions[j];
                if (!allActions.Contains(a))
                {
                    allActions.Add(a);
                }
            }
        }

        return allActions;
    }

    public GameObject GetSpawnParticlesPrefab()
    {
        return spawnObjectParticlesPrefab;
    }


    public void MoveCurrentRelationManager()
    {
        // mase sute que el RelationManager no vaya a salirse del cubo para si no poder borrar o hacer cosas
        // si estas muy lejos
        var newPos = gm.GetMainCamera().transform.position + gm.GetMainCamera().transform.forward * cameraDistance;

        // If any coordinate lies outside 0..SIZE, the point is pushed a further 0.1 forward. With
        // the camera at (1,1,1) looking along (0,0,-1) at distance 3, z is -2, so the point
        // becomes (1,1,-2.1).
        if (newPos.x < 0 || newPos.x > GetVR().SIZE_X || newPos.y < 0 || newPos.y > GetVR().SIZE_Y || newPos.z < 0 || newPos.z > GetVR().SIZE_Z)
        {
            newPos += gm.GetMainCamera().transform.forward * 0.1f;
        }

        currentRelationManager.transform.position = newPos;
        currentRelationManager.ActualizeRenderLinePositions(newPos);
    }
    /// <summary>
    /// Must be called with a current manager set before dragging starts, so the drag keeps this
    /// distance.
    /// </summary>
    public float SetCameraDistance()
    {
        cameraDistance = (gm.GetMainCamera().transform.position - currentRelationManager.transform.position).magnitude;
        return cameraDistance;
    }

    /// <summary>
    /// Runs after every Update for the frame, so the drag follows this frame's camera.
    /// </summary>
    void LateUpdate()
    {
        if (actualizeCurrentRelationManagerPos)
        {
            MoveCurrentRelationManager();
        }
    }

    /// <summary>
    /// Linear search over actions; returns the first match or null.
    /// </summary>
    public VRAction GetActionByID(int id)
    {
        for (int i = 0; i < actions.Count; ++i)
        {
            if (actions[i].id == id)
            {
                return actions[i];
            }
        }
        return null;
    }

}
