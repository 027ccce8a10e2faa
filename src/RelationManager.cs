/*
 * Places and draws the in-editor marker for one VRAction. It picks an icon texture for the action
 * type or skill, sets its own position from the action's triggers and spawn objects, and rebuilds
 * the line objects that link the marker to triggers, spawned objects and related actions. VRAction
 * and its subclasses call back into it: RefreshVRLineRenderers when links change, TriggerRemoved
 * when a trigger goes, and SetPowerTexture, SetTextMeshString or ChangeMaterialClor when settings
 * change. While locked, the marker keeps its position. Awake needs a VRManager singleton to exist,
 * and most methods need `action` to be assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class RelationManager : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned by NewLineRenderer; it is expected to carry a VRLineRenderer component, since
    /// every caller fetches one from the clone.
    /// </summary>
    [SerializeField]
    private GameObject LinerendererPrefab;

    private VRManager vr;

    /// <summary>
    /// The action this marker shows. Start, RefreshVRLineRenderers and SetNewPosition read it
    /// without a null check, so it must be set before they run, either by SetAction or by
    /// VRAction.SetRelationManager.
    /// </summary>
    public VRAction action;

    public Texture GivePower;
    public Texture KillPlayer;
    public Texture SpawnObject;
    public Texture Subtitle;
    public Texture EndLevel;
    
    public Texture kunai;
    public Texture sakkaku;
    public Texture shinen;
    public Texture vision;
    public Texture kage;
    public Texture kurosuna;
    public Texture Timer;

    /// <summary>
    /// Made visible exactly while `locked` is true, so it acts as the lock indicator.
    /// </summary>
    public GameObject lockQuad;
    public TextMesh textMesh;

    private Material material;

    private Texture currentTexture;

    /// <summary>
    /// Owns every line object made by NewLineRenderer; RefreshVRLineRenderers and
    /// RemoveLineRenderer destroy what they take out of this list.
    /// </summary>
    public List<GameObject> lineRenderers;
    public VRQuad quad;

    public bool locked = false;

    public void Awake ()
    {
        // Reading Renderer.material gives this renderer its own material instance, so texture and
        // tint changes affect only this marker.
        material = GetComponentInChildren<Renderer>().material;
        if (lineRenderers == null)
        {
            lineRenderers = new List<GameObject>();
        }
        if(quad == null)
        {
            quad = GetComponent<VRQuad>();
        }

        // Registers the marker with VRManager's hide-in-game list; this also fills the cached `vr`
        // field that TriggerRemoved uses directly.
        GetVR().AddToHideInGame(this.gameObject);

        // New markers start locked, so SetNewPosition and SetNewPos leave them where they are
        // until InvertLock or LockPosition(false) releases them.
        LockPosition(true);
    }
	
	public void Start ()
    {
        // GivePower is the fallback icon: NONE, an unknown type, or a GIVE_POWER action whose
        // skill id matches none of the six cases all keep it.
        currentTexture = GivePower;
        switch ((VRAction.ACTION_TYPE)action.GetActionType())
        {
            case VRAction.ACTION_TYPE.GIVE_POWER:
                switch ((SkillData.SkillID)action.GetSkillId())
                {
                    case SkillData.SkillID.KUNAI:
                        currentTexture = kunai;
                        break;
                    case SkillData.SkillID.SAKKAKU:
                        currentTexture = sakkaku;
                        break;
                    case SkillData.SkillID.SHINEN:
                        currentTexture = shinen;
                        break;
                    case SkillData.SkillID.VISION:
                        currentTexture = vision;
                        break;
                    case SkillData.SkillID.KAGE:
                        currentTexture = kage;
                        break;
                    case SkillData.SkillID.KUROSUNA:
                        currentTexture = kurosuna;
                        break;
                    default:
                        break;
                }
                break;
            case VRAction.ACTION_TYPE.KILL_PLAYER:
                currentTexture = KillPlayer;
                break;
            case VRAction.ACTION_TYPE.SPAWN_OBJECT:
                currentTexture = SpawnObject;
                break;
            case VRAction.ACTION_TYPE.SUBTITLE:
                currentTexture = Subtitle;
                break;
            case VRAction.ACTION_TYPE.END_LEVEL:
                currentTexture = EndLevel;
                break;
            case VRAction.ACTION_TYPE.TIMER:
                currentTexture = Timer;
                break;
            default:
                break;
        }
        material.SetTexture("_MainTex", currentTexture);
    }

    /// <summary>
    /// Writes the shader's "_TintColor" property; VRAction_Timer uses it to show red for a
    /// cancelling timer and white for a running one.
    /// </summary>
    public void ChangeMaterialClor(Color color)
    {
        material.SetColor("_TintColor", color);
    }

    /// <summary>
    /// Returns the cached VRManager and looks up the singleton only while the cache is null; if the
    /// singleton is missing it logs an error and returns null.
    /// </summary>
    private VRManager GetVR()
    {
        if (vr==null)
        {
            vr = MonoSingleton<VRManager>.instance;
        }
        if (vr==null)
        {
            Debug.LogError("VRManager is NULL!");
        }
        return vr;
    }

    /// <summary>
    /// Redraws the links first, then deletes the whole marker through the relations manager once
    /// the action has no triggers left.
    /// </summary>
    public void TriggerRemoved()
    {
        RefreshVRLineRenderers();
        if (action.vrTriggers.Count == 0)
        {
            vr.relationsManager.DeleteRelationManager(this);
        }
    }

    /// <summary>
    /// Debug.DrawRay output appears only in the Scene view: red rays go to triggers that have not
    /// fired yet, and a blue ray goes to the action's own object.
    /// </summary>
    public void DrawRays()
    {
        Vector3 pos = gameObject.transform.position;
        for (int i = 0; i < action.vrTriggers.Count; i++)
        {
            if (!action.vrTriggers[i].triggered)
            {
                Debug.DrawRay(pos, action.vrTriggers[i].transform.position - pos, Color.red);
            }
        }
        Debug.DrawRay(pos, action.transform.position - pos, Color.blue);
    }

    public void Update ()
    {
    }

    /// <summary>
    /// Repeats the skill-to-icon mapping from Start for live changes; an unknown id keeps the
    /// previous texture but still re-applies it.
    /// </summary>
    public void SetPowerTexture(int id)
    {
        switch ((SkillData.SkillID)id)
        {
            case SkillData.SkillID.KAGE:
                currentTexture = kage;
                break;
            case SkillData.SkillID.KUNAI:
                currentTexture = kunai;
                break;
            case SkillData.SkillID.KUROSUNA:
                currentTexture = kurosuna;
                break;
            case SkillData.SkillID.SAKKAKU:
                currentTexture = sakkaku;
                break;
            case SkillData.SkillID.VISION:
                currentTexture = vision;
                break;
            case SkillData.SkillID.SHINEN:
                currentTexture = shinen;
                break;
            default:
                break;
        }
        material.SetTexture("_MainTex", currentTexture);
    }

    /// <summary>
    /// Rebuilds every link from scratch: it destroys the old lines, optionally moves the marker,
    /// and then creates one line per spawn object, per trigger and per related action. Pass false
    /// when the caller has just placed the marker itself, as SetNewPos does.
    /// </summary>
    public void RefreshVRLineRenderers(bool setNewPos = true)
    {
        for (int i = 0; i < lineRenderers.Count; i++)
        {
            // Destroy takes effect at the end of the frame, so the object is still valid for the
            // unregister call that follows.
            Destroy(lineRenderers[i]);
            GetVR().RemoveFromToHideInGame(lineRenderers[i]);
        }
        lineRenderers.Clear();

        // Repositioning comes before the lines are built, so the new lines start from the updated
        // transform position.
        if (setNewPos && !locked)
        {
            SetNewPosition();
        }

        #region ACTION_REFERENCE_LINE_RENDERERS
        // Lines of this kind run from the action object to each spawned object, not from the
        // marker.
        if (action.GetActionType() == (int)VRAction.ACTION_TYPE.SPAWN_OBJECT)
        {
            List<GameObject> gameObjects = action.GetSpawnObjects();

            for (int i = 0; i < gameObjects.Count; i++)
            {
                GameObject go = NewLineRenderer();
                VRLineRenderer vr_lr = go.GetComponent<VRLineRenderer>();

                vr_lr.linetype = VRLineRenderer.VRLINE_TYPE.ACTION_REFERENCE;
                vr_lr.SetPoints(action.transform.position, gameObjects[i].transform.position);
                vr_lr.SetColors(Color.blue, Color.blue);

                // A spawned object can hold VRReference_Action components for several actions; the
                // first one that matches this action is attached to the line, and the line keeps
                // no reference if none matches.
                VRReference_Action[] references = gameObjects[i].GetComponents<VRReference_Action>();

                for (int j = 0; j < references.Length; j++)
                {
                    if (references[j].CheckSameAction(action))
                    {
                        vr_lr.reference = references[j];
                        break;
                    }
                }

                vr_lr.rm = this;
                vr_lr.trigger = null;
                vr_lr.EnableCapsule(true);
            }
        }
        #endregion

        #region TRIGGER_ACTION_LINE_RENDERERS
        // One line per trigger, drawn from the trigger to this marker, red at the trigger end and
        // blue at the marker end.
        for (int i = 0; i < action.vrTriggers.Count; i++)
        {
            GameObject go = NewLineRenderer();
            VRLineRenderer vr_lr = go.GetComponent<VRLineRenderer>();

            vr_lr.linetype = VRLineRenderer.VRLINE_TYPE.TRIGGER_ACTION;
            vr_lr.SetPoints(action.vrTriggers[i].transform.position, transform.position);
            vr_lr.SetColors(Color.red, Color.blue);
            vr_lr.rm = this;
            vr_lr.trigger = action.vrTriggers[i];
            vr_lr.EnableCapsule(true);
        }
        #endregion

        #region ACTION_ACTION_RELATED_LINE_RENDERERS
        for (int i = 0; i < action.relatedActions.Count; i++)
        {
            GameObject go = NewLineRenderer();
            VRLineRenderer vr_lr = go.GetComponent<VRLineRenderer>();

            vr_lr.linetype = VRLineRenderer.VRLINE_TYPE.ACTION_ACTION;
            // Related actions are reached through their own markers, so each one in relatedActions
            // must have a relationManager.
            vr_lr.SetPoints(transform.position, action.relatedActions[i].relationManager.transform.position);
            vr_lr.SetColors(Color.red, Color.green);
            vr_lr.rm = this;
            vr_lr.relatedAction = action.relatedActions[i].relationManager;
            vr_lr.EnableCapsule(true);
        }
        #endregion

        // VRReference_Related components on this object are told the marker moved, so links that
        // other actions draw to it can follow.
        VRReference_Related[] related = GetComponents<VRReference_Related>();
        for (int i = 0; i < related.Length; i++)
        {
            related[i].NotifyMoved();
        }
    }

    /// <summary>
    /// Moves the marker to the mean position of the triggers. For example, triggers at (0,0,0) and
    /// (4,0,0) give (2,0,0). A single trigger at (1,0,1) gives (1,2,1), which is two units above
    /// the trigger. For a spawn action with objects averaging (2,0,4) and a trigger mean of
    /// (2,0,0), the result is the midpoint (2,0,2); this midpoint replaces the single-trigger lift.
    /// Nothing moves when the marker is locked or has no triggers.
    /// </summary>
    public void SetNewPosition()
    {
        Vector3 newPos = gameObject.transform.position;
        if (locked)
        {
            return;
        }

        if (action.vrTriggers.Count==0)
        {
            return;
        }

        Vector3 averagedTriggerPosition = Vector3.zero;
        Vector3 averagedObjectPosition = Vector3.zero;

        for (int i = 0; i < action.vrTriggers.Count; i++)
        {
            averagedTriggerPosition += action.vrTriggers[i].transform.position;
        }
        if (action.vrTriggers.Count>0)
        {
            averagedTriggerPosition /= action.vrTriggers.Count;
        }

        newPos = averagedTriggerPosition;
        if (action.vrTriggers.Count == 1)
        {
            newPos = action.vrTriggers[0].transform.position + (Vector3.up*2f);
        }

        //IF SPAWN OBJECT, CALCULATE MIDPOSITION BETWEEN SPAWNS AND TRIGGERS
        if (action.GetActionType_Enum()==VRAction.ACTION_TYPE.SPAWN_OBJECT)
        {
            List<GameObject> spawnObjects = action.GetSpawnObjects();
            if (spawnObjects.Count>0)
            {
                for (int i = 0; i < spawnObjects.Count; i++)
                {
                    averagedObjectPosition += spawnObjects[i].transform.position;
                }
                averagedObjectPosition /= spawnObjects.Count;
                newPos = (averagedObjectPosition + averagedTriggerPosition)/2;
            }
        }
        
        
        gameObject.transform.position = newPos;
    }

    /// <summary>
    /// Manual placement, for example while dragging. The false argument redraws the lines without
    /// letting SetNewPosition override the position just set.
    /// </summary>
    public void SetNewPos(Vector3 newPos)
    {
        if (locked)
        {
            return;
        }
        gameObject.transform.position = newPos;
        RefreshVRLineRenderers(false);
    }

    /// <summary>
    /// Only ACTION_ACTION lines are refitted, between this marker and the related marker's current
    /// position; trigger and reference lines are left as they are.
    /// </summary>
    public void ActualizeRelatedActionLineRenderers()
    {
        for (int i = 0; i < lineRenderers.Count; i++)
        {
            VRLineRenderer linerenderer = lineRenderers[i].GetComponent<VRLineRenderer>();
            if (linerenderer.linetype == VRLineRenderer.VRLINE_TYPE.ACTION_ACTION)
            {
                linerenderer.SetPoints(transform.position,linerenderer.relatedAction.transform.position);
            }
        }
    }

    /// <summary>
    /// Moves only the marker's end of each line to `position`: the end point of trigger lines,
    /// which end at the marker, and the start point of reference and action-to-action lines.
    /// </summary>
    public void ActualizeRenderLinePositions(Vector3 position)
    {
        for (int i = 0; i < lineRenderers.Count; i++)
        {
            VRLineRenderer linerenderer = lineRenderers[i].GetComponent<VRLineRenderer>();
            switch (linerenderer.linetype)
            {
                case VRLineRenderer.VRLINE_TYPE.TRIGGER_ACTION:
                    linerenderer.SetEndPoint(position);
                    break;
                case VRLineRenderer.VRLINE_TYPE.ACTION_REFERENCE:
                    linerenderer.SetStartPoint(position);
                    break;
                case VRLineRenderer.VRLINE_TYPE.ACTION_ACTION:
                    linerenderer.SetStartPoint(position);
                    break;
                default:
                    break;
            }
        }

        VRReference_Related[] related = GetComponents<VRReference_Related>();
        for (int i = 0; i < related.Length; i++)
        {
            related[i].NotifyMoved();
        }
    }

    public GameObject NewLineRenderer()
    {
        GameObject newLR = Instantiate(LinerendererPrefab);
        lineRenderers.Add(newLR);
        // Parenting the line under the marker makes it move with the marker's transform.
        newLR.transform.parent = transform;
        return newLR;
    }

    /// <summary>
    /// Removes the line from the owned list when present, but unregisters and destroys it in either
    /// case.
    /// </summary>
    public void RemoveLineRenderer(GameObject lr)
    {
        if (lineRenderers.Contains(lr))
        {
            lineRenderers.Remove(lr);
        }
        GetVR().RemoveFromToHideInGame(lr);
        Destroy(lr);        
    }

    public void DoShake()
    {
        quad.DoShake();
    }

    public void SetPosition(Vector3 newPos)
    {
        transform.position = newPos;
    }

    /// <summary>
    /// Adds the VRAction subclass that matches `type` to this marker's own GameObject. AddComponent
    /// runs the new component's Awake at once, so actionType and id are already set when this
    /// returns. If `trigger` is given, trigger and action are linked both ways, and `calculatePos`
    /// decides whether the marker is repositioned. If the object already has a VRAction, this logs
    /// an error and returns null.
    /// </summary>
    public VRAction SetAction(VRAction.ACTION_TYPE type, VRTrigger trigger = null, bool calculatePos = false)
    {
        if (transform.GetComponent<VRAction>() != null)
        {
            Debug.LogError("Error, ya hay una acción asociada aqui.");
            return null;
        }
        switch (type)
        {
            case VRAction.ACTION_TYPE.END_LEVEL:
                action = gameObject.AddComponent<VRAction_EndLevel>();
                break;
            case VRAction.ACTION_TYPE.GIVE_POWER:
                action = gameObject.AddComponent<VRAction_GivePower>();
                break;
            case VRAction.ACTION_TYPE.KILL_PLAYER:
                action = gameObject.AddComponent<VRAction_KillPlayer>();
                break;
            case VRAction.ACTION_TYPE.SPAWN_OBJECT:
                action = gameObject.AddComponent<VRAction_SpawnObject>();
                break;
            case VRAction.ACTION_TYPE.SUBTITLE:
                action = gameObject.AddComponent<VRAction_Subtitle>();
                break;
            case VRAction.ACTION_TYPE.TIMER:
                action = gameObject.AddComponent<VRAction_Timer>();
                break;
            default:
                break;
        }

        action.relationManager = this;

        if (trigger != null)
        {
            trigger.AddAction(action);
            action.AddTrigger(trigger, calculatePos);
        }
        return action;
    }

    /// <summary>
    /// The only place that changes `locked`, so the flag and the lockQuad indicator stay in step.
    /// </summary>
    public void LockPosition(bool _locked)
    {
        locked = _locked;
        lockQuad.SetActive(_locked);
    }
    
    public void InvertLock()
    {
        LockPosition(!locked);
    }

    public void SetTextMeshString(string newText)
    {
        textMesh.text = newText;
    }
}
