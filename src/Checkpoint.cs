using UnityEngine;using System.Collections;using System.Collections.Generic;using System.Linq;
using Photon;
/// <summary>
/// A trigger that records checkpoint progress and, in multiplayer, revives dead players for
/// everyone.
/// </summary>
public class Checkpoint : SafeTrigger 
{
	public Transform respawnP1;		//the first player spawning point after the checkpoint
	public Transform respawnP2;		//the second player spawning point after the checkpoint (if multiplayer)
	public Shrine shrine;			//the shrine associated with this checkpoint
	public override void Start () 
	{
		base.Start ();
		typeTrigger = SafeTrigger.TRIGGER_TARGET.ANY;
		name = transform.parent.name + "_Trigger";
	}
    
	protected override void DoTriggerEnter(Collider c)
    {
		// Fires once per checkpoint; nothing here resets hasTriggered.
		if(hasTriggered){return;}
		hasTriggered = true;
		MonoSingleton<LevelState>.instance.CheckpointReached(this, true);

        // Only the master sends, so the revive is broadcast once rather than by every client.
        if (GameManager.instance.MultiAndMaster())
        {
            ResDeadPlayers();
        }
	}

    private void ResDeadPlayers()
    {
        int indexCP = MonoSingleton<LevelState>.instance.GetCheckpointIndex(this);
        // Sends the checkpoint's index because an object reference cannot travel in an RPC. All
        // also runs it on the sender.
        GameManager.instance.GetNetworkManagerRaw().pView.RPC("ResDeadPlayersCPRPC", PhotonTargets.All, (object)indexCP);
    }
}
