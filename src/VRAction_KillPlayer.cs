/*
 * Kills the player four seconds after the action's triggers complete and starts its related
 * actions right away.
 */
using UnityEngine;

public class VRAction_KillPlayer : VRAction
{
    public override void Awake()
    {
        base.Awake();
        actionType = ACTION_TYPE.KILL_PLAYER;
    }

    public override bool DoAction(bool force = false)
    {
        bool result = CheckCanTriggerAction(force);

        if (result)
        {
            Invoke("KillPlayer", 4f);
            executed = true;

            for (int i = 0; i < relatedActions.Count; i++)
            {
                relatedActions[i].DoAction(true);
            }
        }

        base.DoAction();

        return result;
    }

    public void KillPlayer()
    {
      PlayerController pc = gm.GetPlayer().GetComponent<PlayerController>();
      // The dead check keeps a player who already died in those four seconds from dying a second
      // time.
      if (!pc.isDead())
      {
        pc.PlayerDie();
      }
    }
}
