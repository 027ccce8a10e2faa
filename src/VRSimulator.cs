/*
 * Keyboard debug driver for VRTrigger objects. Awake guarantees both lists exist, so Update can
 * loop over them even if nothing was assigned in the inspector. Each frame, N calls Init on every
 * trigger, M calls Init on every action held by every trigger, and R resets every trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class VRSimulator : MonoBehaviour
{
    public List<VRAction> ActionsList;
    public List<VRTrigger> TriggersList;

    private void Awake()
    {
        if (ActionsList == null)
            ActionsList = new List<VRAction>();
        if (TriggersList == null)
            TriggersList = new List<VRTrigger>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
            for (int i = 0; i < TriggersList.Count; i++)
            {
                TriggersList[i].Init();
            }
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            for (int i = 0; i < TriggersList.Count; i++)
            {
                // Only the actions held in each trigger's own vrActions list are touched here;
                // ActionsList is not read by this loop.
                for (int j = 0; j < TriggersList[i].vrActions.Count; j++)
                {
                    TriggersList[i].vrActions[j].Init();
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            for (int i = 0; i < TriggersList.Count; i++)
            {
                TriggersList[i].Reset();
            }
        }
    }
}
