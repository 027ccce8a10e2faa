/*
 * A trigger for the boss fight's final blow. While the player stands inside, the player's
 * assassination system is switched off, and the boss is written into slot 1 of its target list as
 * an aerial kill whenever the boss fight allows the last hit. Pressing Assassinate runs the boss
 * fight's last-hit handler, plays a silent kill on that slot and, after timeJump seconds, starts
 * the final cinematic. lastHitDone ensures this sequence happens once.
 */
using UnityEngine;
using System.Collections;

public class LastHitTriggerController : SafeTrigger
{
    GameManager                     gm;
    AssassinationSystemsController  playerAI;
    public bool lastHitDone;

    public float timeJump = 1;

    public override void Start()
    {
        gm = MonoSingleton<GameManager>.instance;
        playerAI = gm.GetPlayer().GetComponent<AssassinationSystemsController>();
		lastHitDone = false;
		
		// base.Start runs before typeTrigger is set, so the MINE value is the one that stays.
		base.Start();

		typeTrigger = TRIGGER_TARGET.MINE;
    }

    protected override void DoTriggerEnter(Collider c)
    {
		// The entering collider must carry an AssassinationSystemsController; DoTriggerExit
		// switches it back on.
		c.transform.GetComponent<AssassinationSystemsController>().SetActive(false);
    }

    protected override void DoTriggerStay(Collider c)
    {
        if (MonoSingleton<YamiBossFight>.instance.CanLastHit() && lastHitDone == false)
        {
            // Slot 1 is overwritten on every frame the last hit is available, so the aerial kill
            // target is in place when the button is pressed.
            playerAI.targetEnemies[1].victim = MonoSingleton<YamiBossFight>.instance.YamiGO;
            playerAI.targetEnemies[1].killType = Constants.KillTypes.Aerial;

            if (gm.playerInput.Assassinate.WasPressed)
            {
                // An exception from the boss handler only logs a warning; the kill and the
                // cinematic still go ahead.
                try
                {
                    MonoSingleton<YamiBossFight>.instance.OnLastHitExecuted();
                }
                catch
                {
                    Debug.LogWarning("OnLastHitExecuted exception catched");
                }

                lastHitDone = true;
                StartCoroutine(StartLastCinematic(timeJump));
            }
        }
    }
	 
    protected override void DoTriggerExit(Collider c)
    {
		c.transform.GetComponent<AssassinationSystemsController>().SetActive(true);
    }

    IEnumerator StartLastCinematic(float delay = 1)
    {
        // The victim is read before slot 1 is cleared. The kill is started first, and the slot is
        // then emptied so the boss is not targeted again.
        playerAI.targetEnemies[1].victim.GetComponent<YamiController>().SetCanBeKilled(false);
        playerAI.StartSilentKill(1, playerAI.transform.position, false);
        playerAI.targetEnemies[1].victim = null;

        yield return new WaitForSeconds(delay);

        MonoSingleton<YamiBossFight>.instance.StartLastCinematic();
    }
}
