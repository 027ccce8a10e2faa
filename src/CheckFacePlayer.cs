/*
 * Counts down the enemy's suspect timer each tick and, when the timer expires, fires an animator
 * trigger chosen by enemy type. A warrior ends suspicion if its weapon is already out and
 * otherwise unsheathes. An archer just ends suspicion. It returns RUNNING while time remains,
 * SUCCESS on the tick the timer crosses zero, and FAILURE if the timer was already zero or below.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[RAINAction]
public class CheckFacePlayer : RAINAction
{
    EnemyDataScript eds;

    public CheckFacePlayer()
    {
        actionName = "checkFacePlayer";
    }

    public override void Start(AI ai)
    {
        base.Start(ai);
        if (!eds)
        {
            eds = ai.WorkingMemory.GetItem<EnemyDataScript>("eds");
        }
    }

    public override ActionResult Execute(AI ai)
    {
        if(eds.suspectTimer > 0)
        {
            eds.suspectTimer -= Time.deltaTime;
            // Example: a timer of 0.01 with a deltaTime of 0.016 becomes -0.006 and is clamped to
            // 0, so the next tick fails.
            if(eds.suspectTimer < 0f)
            {
                eds.suspectTimer = 0f;
                if (eds.IsWarrior())
                {
                    if (eds.w_unsheathed)
                        eds.SetTrigger("EndSuspectTrigger");
                    else
                        eds.SetTrigger("Unsheathe");
                }
                else if (eds.IsArcher())
                    eds.SetTrigger("EndSuspectTrigger");
                return ActionResult.SUCCESS;
            }
            else
                return ActionResult.RUNNING;
        }
        return ActionResult.FAILURE;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
