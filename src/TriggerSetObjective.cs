/*
 * Sets an objective on the objective manager the first time something stays in the trigger, and
 * can wait until no objective is active. Setting it also records the parent object's name and this
 * trigger on the manager. It then resets a linked trigger, whose cleared hasTriggered lets that
 * trigger's objective be set again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerSetObjective : SafeTrigger
{
    public ObjectiveDatabase.ObjectiveID objectiveID;
    public List<Transform> targets = new List<Transform>();
    public TriggerSetObjective objectiveToReset;

    public bool isShownOnTrigger;

    public bool isSticky = false;

    public bool onlyTriggerIfNoObjectiveActive = false;

    private ObjectiveManager manager;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
        GetObjectiveManager();
    }

    public override void TriggerReset()
    {
        base.TriggerReset();
        hasTriggered = false;
    }


    protected override void DoTriggerStay(Collider c)
    {   
        if (hasTriggered)
        {
            return;
        }
        if (onlyTriggerIfNoObjectiveActive)
        {
            // When the flag is set, this trigger waits while any objective is active; the manager
            // holds DEFAULT when none is.
            if(GetObjectiveManager().objectiveData.id != ObjectiveDatabase.ObjectiveID.DEFAULT)
            {
                return;
            }           
        }
        try
        {
            // In multiplayer, the objective is flagged by whether the collider belongs to this
            // client's player.
            if (GameManager.instance.GetIsMultiplayer())
            {
                bool isMyAragami = c.GetComponent<PlayerController>().isMine;
                SendObjectives(isMyAragami);
            }
            else
            {
                SendObjectives();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e + "Was catched");
            SendObjectives();
        }
        
    }

    public void SendObjectives(bool isMyAragami = true)
    {
        hasTriggered = true;
        ReseteableTriggered();
        GetObjectiveManager().SetObjective(objectiveID, targets, isShownOnTrigger, isSticky, isMyAragami);
        // Needs a parent transform; the parent's name is stored as the current objective label.
        GetObjectiveManager().currentObjective = transform.parent.name;
        GetObjectiveManager().lastObjectiveTrigger = this;
        if (objectiveToReset != null)
        {
            objectiveToReset.TriggerReset();
        }
    }

    ObjectiveManager GetObjectiveManager()
    {
        // Fetched lazily and cached.
        if(manager == null)
        {
            manager = ObjectiveManager.instance;
        }
        return manager;
    }

}
