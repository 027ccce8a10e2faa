/*
 * Counts down a time read from an expression, writes the remaining time to working memory as
 * "customTimer" on each tick, and succeeds once it drops below zero.
 */
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class CustomTimer : RAINAction
{
    float timer;
    public Expression Expression = new Expression();

    public CustomTimer()
    {
        actionName = "CustomTimer";
        timer = -1f;
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        // -1 marks the timer as not started, so a restart after an interruption keeps the
        // remaining time; SUCCESS resets it to -1.
        if(timer == -1f)    timer = Expression.Evaluate<float>(Time.deltaTime, ai.WorkingMemory);
    }

    public override ActionResult Execute(AI ai)
    {
        timer -= Time.deltaTime;
        ai.WorkingMemory.SetItem<float>("customTimer", timer);
        if(timer < 0f)
        {
            timer = -1f;
            return ActionResult.SUCCESS;
        }
        return ActionResult.RUNNING;        
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
