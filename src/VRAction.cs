/*
 * Base class for level-editor actions that run when all their triggers have fired. Each action
 * gets the lowest free integer id from a static set shared by every action, registers with the
 * VRManager's relations manager in Awake, and keeps lists of its triggers and of related actions.
 * A subclass sets actionType in Awake and overrides DoAction; the subclasses shown then use
 * DoAction(true) to start their related actions. Init and Reset switch between play and edit state
 * by turning the marker's colliders off or on, and each spreads through relatedActions. Changes to
 * triggers or relations are passed to the RelationManager marker so its lines are redrawn.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VRAction : MonoBehaviour
{
    public enum ACTION_TYPE
    {
        NONE,
        GIVE_POWER,
        KILL_PLAYER,
        SPAWN_OBJECT,
        SUBTITLE,
        END_LEVEL,
        TIMER
    }
    public int id;

    /// <summary>
    /// Set only by subclass Awake methods after base.Awake, so the base class alone leaves it at
    /// NONE.
    /// </summary>
    protected ACTION_TYPE actionType;
    public RelationManager relationManager;
    public List<VRTrigger> vrTriggers;
    public List<VRAction> relatedActions;
    public bool executed;

    protected GameManager gm;
    protected VRManager vr;

    /// <summary>
    /// Static, so ids are unique across all VRAction instances; NotifyRemoved releases an id for
    /// reuse.
    /// </summary>
    private static HashSet<int> ids = new HashSet<int>();

    private bool initialized = false;
    private bool reseted = false;

    /// <summary>
    /// Returns the smallest non-negative id not yet used and claims it. For example, ids {0,1,3}
    /// give Count 3; the loop checks 0 through 3 and returns 2. Because Count+1 candidates are
    /// checked against Count entries, one of them is always free.
    /// </summary>
    public int GetFreeId()
    {
        int result = -1;

        if (ids == null)
        { 
            return result;
        }
        result = 0;
        
        for (; result <= ids.Count; result++)
        {
            if (!ids.Contains(result))
            {
                ids.Add(result);
                return result;
            }
        }
        ids.Add(result);
        return result;
    }


    public virtual void Awake()
    {
        gm = MonoSingleton<GameManager>.instance;
        vr = MonoSingleton<VRManager>.instance;

        if (vrTriggers==null)
        {
            vrTriggers = new List<VRTrigger>();
        }

        if (relatedActions==null)
        {
            relatedActions = new List<VRAction>();
        }

        // Needs the VRManager singleton and its relationsManager to exist when the action is
        // created.
        vr.relationsManager.actions.Add(this);

        id = GetFreeId();
        executed = false;
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Creates the marker from a prefab. In relative mode it goes to the first free slot in the
    /// first trigger's actionPositions, offset from this action, and that slot is marked used. This
    /// mode needs at least one trigger, and the marker's `action` is set only when a free slot is
    /// found. Otherwise the marker sits on the action and its lines are drawn at once.
    /// </summary>
    public GameObject SetRelationManager(GameObject relationManagerPrefab, bool isRelativePosition = false)
    {
        GameObject rmgo = Instantiate(relationManagerPrefab);

        if (isRelativePosition)
        {
            relationManager = rmgo.GetComponent<RelationManager>();
            for (int j = 0; j < vrTriggers[0].actionPositions.Count; j++)
            {
                if (vrTriggers[0].actionPositions[j].free)
                {
                    rmgo.transform.position = transform.position + vrTriggers[0].actionPositions[j].position;
                    vrTriggers[0].actionPositions[j].free = false;
                    relationManager.action = this;
                    break;
                }
            }
        }
        else
        {
            rmgo.transform.position = transform.position;
            relationManager = rmgo.GetComponent<RelationManager>();
            relationManager.action = this;
            relationManager.RefreshVRLineRenderers();
        }
        return rmgo;
    }
	
    public virtual void Start()
    {
        
    }

    /// <summary>
    /// Setting `initialized` before recursing stops cycles among related actions: if A and B relate
    /// to each other, A.Init reaches B.Init, and B's call back to A returns at once.
    /// </summary>
    public virtual void Init()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        reseted = false;

        if (relationManager!=null)
        {
            // Markers lose their box collider and their child capsule colliders during play, so
            // they cannot be picked; Reset turns them back on.
            relationManager.GetComponent<BoxCollider>().enabled = false;
            CapsuleCollider[] caps = relationManager.GetComponentsInChildren<CapsuleCollider>();
            foreach (var c in caps)
            {
                c.enabled = false;
            }
        }
        
        for (int i = 0; i < relatedActions.Count; i++)
        {
            relatedActions[i].Init();
        }
    }

    /// <summary>
    /// Sets `reseted` before recursing, which ends related-action cycles the same way Init does,
    /// and clears `initialized` so a later Init runs again.
    /// </summary>
    public virtual void Reset()
    {
        if (reseted)
        {
            return;
        }

        executed = false;
        initialized = false;
        reseted = true;

        for (int i = 0; i < relatedActions.Count; i++)
        {
            relatedActions[i].Reset();
        }

        if (relationManager != null)
        {
            relationManager.GetComponent<BoxCollider>().enabled = true;
            CapsuleCollider[] caps = relationManager.GetComponentsInChildren<CapsuleCollider>();
            foreach (var c in caps)
            {
                c.enabled = true;
            }
        }
    }

    //Método virtual llamado por los triggers una vez se han activado
    public virtual bool DoAction(bool force = false)
    {
        return true;
    }

    /// <summary>
    /// Duplicate triggers are ignored. `recalculatePos` is passed on so the caller can keep the
    /// marker where it is.
    /// </summary>
    public void AddTrigger(VRTrigger trigger, bool recalculatePos = true)
    {
        if (!vrTriggers.Contains(trigger))
        {
            vrTriggers.Add(trigger);
            if (relationManager != null)
            {
                relationManager.RefreshVRLineRenderers(recalculatePos);
            }
        }
    }

    /// <summary>
    /// Through TriggerRemoved, removing the last trigger also deletes the marker.
    /// </summary>
    public void RemoveTrigger(VRTrigger trigger)
    {
        if (vrTriggers.Contains(trigger))
        {
            vrTriggers.Remove(trigger);
            if (relationManager != null)
            {
                relationManager.TriggerRemoved();
            }
        }
    }

    /// <summary>
    /// Call this when the action is being deleted: it frees the id, detaches the action from each
    /// of its triggers and tells related references it is gone.
    /// </summary>
    public void NotifyRemoved()
    {
        ids.Remove(id);
        for (int i = 0; i < vrTriggers.Count; i++)
        {
            vrTriggers[i].RemoveAction(this);
        }

        VRReference_Related[] references = GetComponents<VRReference_Related>();
        for (int i = 0; i < references.Length; i++)
        {
            references[i].NotifyRemoved();
        }
    }

    /// <summary>
    /// Returns false once the action has executed, even when forced. `force` skips only the trigger
    /// check. With no triggers the loop is empty and the result is true.
    /// </summary>
    public bool CheckCanTriggerAction(bool force = false)
    {
        if (executed)
        {
            return false;
        }
        if (force)
        {
            return true;
        }
        for (int i = 0; i < vrTriggers.Count; i++)
        {
            if (!vrTriggers[i].triggered)
            {
                Debug.Log("Aun faltan triggers");
                return false;
            }
        }
        return true;
    }

    public int GetActionType()
    {
        return (int)actionType;
    }

    public ACTION_TYPE GetActionType_Enum()
    {
        return actionType;
    }

    public virtual int GetSkillId()
    {
        return -1;
    }

    public virtual string GetTextString()
    {
        return string.Empty;
    }

    public virtual float GetTime()
    {
        return -1;
    }

    public virtual int GetTimerType()
    {
        return -1;
    }

    public virtual void InvertTimerType()
    {
        
    }

    public virtual void SetTextString(string text)
    {
        
    }
    
    public virtual void SetPowerId(int id)
    {
        
    }
    
    public virtual void SetTime(float time)
    {
        
    }

    public virtual void AddSpawnObject(GameObject gameObject)
    {
        VRReference_Action reference = gameObject.AddComponent<VRReference_Action>();
        reference.mainAction = this;
    }

    public virtual List<GameObject> GetSpawnObjects()
    {
        return null;
    }

    public virtual void RemoveReferences()
    {
        for (int i = 0; i < relatedActions.Count; i++)
        {
            VRReference_Related[] relateds = relatedActions[i].GetComponents<VRReference_Related>();
            foreach (var r in relateds)
            {
                if (r.CheckSameAction(this))
                {
                    Destroy(r);
                }
            }
        }
    }

    /// <summary>
    /// True only when action type, skill id and text string all match. Actions without a skill or
    /// text return -1 and an empty string from the base getters, so those values match each other.
    /// </summary>
    public bool CompareActionType(VRAction other)
    {
        bool result = true;

        if (GetActionType() != other.GetActionType())
        {
            result = false;
        }
        if (GetSkillId() != other.GetSkillId())
        {
            result = false;
        }
        if (string.Compare(GetTextString(), other.GetTextString()) != 0)
        {
            result = false;
        }

        return result;
    }

    public bool CompareActionType(ACTION_TYPE type)
    {
        return (GetActionType_Enum() == type);
    }

    public virtual void ActionReferenceRemoved(GameObject g)
    {

    }

    public void RelatedReferenceRemoved(VRAction action)
    {
        RemoveRelatedAction(action);
    }
    
    /// <summary>
    /// Returns true when the object carries a VRAction_Reference pointing at this action and shakes
    /// the marker as visible feedback; a null object gives false.
    /// </summary>
    public bool CheckIfObjectIsReferenced(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return false;
        }

        VRReference_Action[] references = gameObject.GetComponents<VRReference_Action>();

        bool result = false;
        for (int i = 0; i < references.Length; i++)
        {
            if (references[i].CheckSameAction(this))
            {
                relationManager.DoShake();
                result = true;
                break;
            }
        }

        return result;
    }

    public void CheckIfRelated()
    {

    }

    /// <summary>
    /// Besides dropping `action` from the list, this destroys the reference components on the other
    /// action that point back here, then redraws this marker's lines.
    /// </summary>
    public void RemoveRelatedAction(VRAction action)
    {
        if (relatedActions.Contains(action))
        {
            relatedActions.Remove(action);
        }

        VRReference_Related[] references = action.GetComponents<VRReference_Related>();
        foreach (var reference in references)
        {
            if (reference.CheckSameAction(this))
            {
                Destroy(reference);
            }
        }
        relationManager.RefreshVRLineRenderers();
    }

    /// <summary>
    /// Only triggers and related actions count; spawn objects do not make an action non-empty.
    /// </summary>
    public bool IsEmpty()
    {
        return vrTriggers.Count == 0 && relatedActions.Count==0;
    }
}
