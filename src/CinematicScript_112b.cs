/*
 * Holds a path and a skip counter, but its ExecuteScript and Step1 have empty bodies, so running
 * it queues no steps.
 */
using UnityEngine;
using Pathfinding;

public class CinematicScript_112b : CinematicScript
{
    public SpiritPath tutorialPath;
    public int timesSkipped = 0;

    public override void Start()
    {
        base.Start();
    }

    public override void ExecuteScript()
    {
    }

    public override void EndScript()
    {
        base.EndScript();
    }

    void Step1()
    {
    }
}
