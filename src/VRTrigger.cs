using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prop or area of the level editor that starts actions. Links go both ways: the trigger lists its
/// actions and each action lists its triggers. Init arms it when play starts and Reset disarms it
/// when the editor comes back; only an armed trigger fires, once, and then asks each of its actions
/// to run (an action runs when all of its triggers have fired).
/// </summary>
public class VRTrigger : MonoBehaviour
{
    /// <summary>
    /// A place, relative to the trigger, where an action marker may be put.
    /// </summary>
    [Serializable]
    public class ActionPosition
    {
        public bool free = true;
        public Vector3 position;
    }

    public List<VRAction> vrActions;
    public List<ActionPosition> actionPositions;

    /// <summary>
    /// Set when the trigger fires during play; cleared by Init and Reset.
    /// </summary>
    public bool triggered = false;

    protected bool armed = false;

    /// <summary>
    /// Every trigger registers itself in the relations manager, so a saved level finds it again by
    /// name when loading.
    /// </summary>
    public virtual void Awake()
    {
        if (vrActions == null)
        {
            vrActions = new List<VRAction>();
        }
        if (actionPositions == null)
        {
            actionPositions = new List<ActionPosition>();
        }
        MonoSingleton<VRManager>.instance.relationsManager.AddTrigger(this);
    }

    public virtual void Init()
    {
        triggered = false;
        armed = true;
    }

    public virtual void Reset()
    {
        triggered = false;
        armed = false;
    }

    /// <summary>
    /// Fires the trigger once while armed. The list is copied because an action may unlink itself
    /// while it runs.
    /// </summary>
    public virtual void Activate()
    {
        if (!armed || triggered)
        {
            return;
        }
        triggered = true;

        List<VRAction> actions = new List<VRAction>(vrActions);
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] != null)
            {
                actions[i].DoAction();
            }
        }
    }

    /// <summary>
    /// An action is never listed twice.
    /// </summary>
    public void AddAction(VRAction action)
    {
        if (!vrActions.Contains(action))
        {
            vrActions.Add(action);
        }
    }

    public void RemoveAction(VRAction action)
    {
        vrActions.Remove(action);
    }

    /// <summary>
    /// True when the action is linked to this trigger.
    /// </summary>
    public bool CheckAction(VRAction action)
    {
        return vrActions.Contains(action);
    }

    /// <summary>
    /// Areas are saved with their id, position and scale, because they are rebuilt on load rather
    /// than placed from the item list. id is 0 for anything else.
    /// </summary>
    public virtual bool IsArea(out int id)
    {
        id = 0;
        return false;
    }
}
