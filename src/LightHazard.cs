/*
 * Serves as the base for objects powered by LightGenerators. It keeps the list of connected
 * generators and calls the Connection and Disconnection hooks that subclasses override.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightHazard : SafeTrigger
{
    public bool isActive;

    public List<LightGenerator> generators = new List<LightGenerator>();
    public bool breakAllGeneratorsToTurnOff;

    public override void Awake()
    {
        base.Awake();
        if (generators == null)
        {
            generators = new List<LightGenerator>();
        }
    }

    public void ConnectGenerator(LightGenerator g)
    {
        // Duplicates are not added, yet Connection still runs on every call.
        if (!generators.Contains(g))
        {
            generators.Add(g);
        }
        Connection(g);
    }

    public void DisconnectGenerator(LightGenerator g)
    {
        if (!generators.Contains(g))
        {
            return;
        }

        // g is removed before Disconnection runs, so overrides see only the generators that
        // remain.
        generators.Remove(g);
        var br = ObjectiveManager.instance.ClearTarget(g.transform);


        //Parche para el objetivo en AF:
        if (br && generators.Count == 0)
        {
            // When ClearTarget reports true and no generator remains, the whole objective is
            // cleared.
            ObjectiveManager.instance.ClearObjective();
        }

        Disconnection(g);
    }

    protected virtual void Connection(LightGenerator g)
    {

    }

    protected virtual void Disconnection(LightGenerator g)
    {

    }

    public override void TriggerReset()
    {
        base.TriggerReset();
    }
}
