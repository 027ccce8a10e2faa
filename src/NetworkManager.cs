/*
 * Coordinates a multiplayer level session over Photon: it spawns the local player when enabled,
 * waits until all players set the ready property, then starts enemies and cinematics, and it
 * handles disconnections, level end, respawns and remote cinematic control. The master client
 * checks readiness on each player property change, sends AllReadyRemote to the others and runs it
 * locally, so each client calls OnAllPlayersReady. Only the master drains the static enemy queues.
 * Most cinematic RPCs find scene objects by GameObject name and act on each match. Outside
 * multiplayer the component disables itself in both Awake and OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Photon;

public class NetworkManager : PunBehaviour
{
	/// <summary>
	/// Overwritten with the GameManager's index on each getSpawnPoint call.
	/// </summary>
	public int playerIndex = 0;
	private UnityEngine.GameObject myAragami;
	public PhotonView pView;

	public bool gameStarted = false;
	public bool spawnedEnemies = false;

	/// <summary>
	/// Static, so shared by every instance and kept across scene loads until SpawnEnemies drains
	/// them.
	/// </summary>
	public static Queue<EnemyInstantiator> enemySpawnQueue = new Queue<EnemyInstantiator>();
	public static Queue<TriggerEnemyConversation> enemyConversationQueue = new Queue<TriggerEnemyConversation>();

	/// <summary>
	/// The player is spawned here, so each time the component is enabled in multiplayer another
	/// player object is instantiated.
	/// </summary>
	private void OnEnable()
    {
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
			enabled = false;
			return;
		}
		//Common when it is created
		PhotonNetwork.isMessageQueueRunning = true;

		
		// Cinematics are switched off before spawning, and the player is injected into them only
		// after spawnPlayer has registered it with AddPlayer.
		MonoSingleton<GameManager>.instance.TurnCinematics(false);
		spawnPlayer();
		MonoSingleton<GameManager>.instance.InjectAragamiInCinematics();

	}

	public void OnAllPlayersReady()
	{
		// Invoke looks methods up by name and uses scaled time, so renaming TurnCinematicsIn or
		// StopWaiting silently stops these 5-second calls.
		Invoke("TurnCinematicsIn", 5f);

		if (PhotonNetwork.isMasterClient)
		{
			StartCoroutine(SpawnEnemies());
		}
		
		Invoke("StopWaiting", 5f);
		
		//Set ready to false because it would not allow rejoins
		MonoSingleton<GameManager>.instance.SetMultiReady(false);
	}

	public void TurnCinematicsIn()
	{
		MonoSingleton<GameManager>.instance.TurnCinematics(true);
	}

	public void StopWaiting()
	{
		MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<PlayerController>().waiting = false;
		MonoSingleton<GameManager>.instance.GetPlayer().GetComponent<PlayerController>().animator.SetBool("Waiting", false);
	}


	/// <summary>
	/// Polls every half real-time second until the spawn queue has an entry, so spawnedEnemies
	/// stays false if nothing is ever queued. Enemies then spawn one per 0.1 seconds; one throwing
	/// is logged and skipped, and queued conversations start only after every enemy.
	/// </summary>
	public IEnumerator SpawnEnemies()
	{
		while (enemySpawnQueue.Count == 0) {
			yield return GARRINO.WaitForRealSeconds(0.5f);
		}
		
		while (enemySpawnQueue.Count != 0) {
            try
            {
				enemySpawnQueue.Dequeue().InstantiateEnemy();
				UnityEngine.Debug.Log("spawning 1 enemy");
            }catch
            {
				UnityEngine.Debug.LogError("One enemy was not instantiated because of an exception");
            }
			UnityEngine.Debug.Log("spawning 1 enemy");
			yield return GARRINO.WaitForRealSeconds(0.1f);
		}
		while (enemyConversationQueue.Count != 0)
		{
			enemyConversationQueue.Dequeue().DoStart();
		}

		
		
		UnityEngine.Debug.Log("All Enemies Spawned");
		spawnedEnemies = true;
	}

	private void OnDisable()
	{

	}

	private void Awake()
	{
		//if NO multiplayer continuously disable multi stuff
		if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
		{
			enabled = false;
			return;
		}

		PhotonNetwork.isMessageQueueRunning = true;
	}

	private void CheckAllReady()
	{
        // Once started, later property changes never re-broadcast the start.
        if (gameStarted)
        {
			return;
        }

		if(AllReady()){

			// PhotonTargets.Others excludes this client, so the method is also called directly.
			pView.RPC("AllReadyRemote", PhotonTargets.Others);
			AllReadyRemote();

		}
	}

	public bool AllReady()
	{
		return MonoSingleton<GameManager>.instance.CheckBoolProperty("ready");
	}

	[PunRPC]
	public void AllReadyRemote()
	{
		gameStarted = true;
		OnAllPlayersReady();
	}

	public void JoinRandom()
	{
	}

	public override void OnPhotonPlayerPropertiesChanged(object[] playerUpdatedProps)
	{
		if(!gameStarted && PhotonNetwork.isMasterClient)
		{
			CheckAllReady();
		}

	}

	public void OnPhotonRandomJoinFailed()
	{
		
	}

	public override void OnReceivedRoomListUpdate()
	{
		
	}

	public override void OnJoinedRoom()
	{
	}

	public override void OnLeftRoom()
	{
	}

	/// <summary>
	/// The index is looked up by the departing player's ID before RemovePlayerID drops that ID, and
	/// the GameManager entry is removed before the network objects are destroyed.
	/// </summary>
	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		//Remove all RPCs of this player
		PhotonNetwork.RemoveRPCs(otherPlayer);

		int myIndex = MonoSingleton<GameManager>.instance.GetPlayerIndex(otherPlayer.ID);

		UnityEngine.GameObject myA = MonoSingleton<GameManager>.instance.GetPlayer(myIndex);
		MonoSingleton<GameManager>.instance.RemovePlayer(myA);

		//Then Destroy Objects
		PhotonNetwork.DestroyPlayerObjects(otherPlayer);
		// This player is gone so we need to remove him from the game manager as well 
		MonoSingleton<GameManager>.instance.RemovePlayerID(otherPlayer.ID);

		// The checkpoint index is captured here and sent, so every client restarts from the same
		// checkpoint.
		int c = MonoSingleton<LevelState>.instance.GetLastCheckpointIndex();

		// Only the master triggers the restart, for all clients including itself, with a
		// 1.5-second fade.
		if (MonoSingleton<GameManager>.instance.AllPlayersDead() && MonoSingleton<GameManager>.instance.MultiAndMaster())
		{
			pView.RPC("RestartFromLastCheckpointMulti", PhotonTargets.All, 1.5f, c);
		}
	}

	public override void OnDisconnectedFromPhoton()
	{
	}

	public override void OnConnectionFail(DisconnectCause cause)
	{
		UnityEngine.Debug.LogError(cause.ToString());
		MonoSingleton<GameManager>.instance.LaunchEventPopup(UIEventPopup.TypeEventPopup.DisconnectedInGame, null, UIEventPopup.TypeConfirmation.OK);
	}

	public void OnMasterClientSwitched()
	{
		// Any master switch makes this client leave the room and show a popup.
		PhotonNetwork.LeaveRoom();

		MonoSingleton<GameManager>.instance.LaunchEventPopup(UIEventPopup.TypeEventPopup.MasterDisconnected, null, UIEventPopup.TypeConfirmation.OK);
	}

	override public void OnCreatedRoom()
    {
    }

	public void OnPhotonCreateRoomFailed()
	{
	}

	/// <summary>
	/// Index 0 uses respawnP1 of checkpoint 0 and index 1 uses respawnP2; any other index or an
	/// exception falls back to this manager's transform. An unset respawn field still returns null,
	/// which spawnPlayer handles by spawning at the origin.
	/// </summary>
	public UnityEngine.Transform getSpawnPoint()
	{
		playerIndex = MonoSingleton<GameManager>.instance.GetMyPlayerIndex();
		try
		{
			//Get Checkpoint 0 spawnpoint
			if (playerIndex == 0)
			{
				return MonoSingleton<LevelState>.instance.checkpoints[0].respawnP1;
			}
			else if (playerIndex == 1)
			{
				return MonoSingleton<LevelState>.instance.checkpoints[0].respawnP2;
			}
		}catch(Exception e)
        {
			UnityEngine.Debug.LogError("Catch of an exception in getSpawnPoint " + e.ToString());
			return transform;
        }
		return transform;
	}


	/// <summary>
	/// Clears this player's buffered RPCs, then leaves room and lobby and disconnects, each only
	/// when applicable, before resetting GameManager multiplayer state and disabling itself.
	/// </summary>
	public void DisconnectFULL()
	{

		//Make the Phtonview not send any more rpcs
		PhotonNetwork.RemoveRPCs(PhotonNetwork.player);

		if (PhotonNetwork.room != null)
			PhotonNetwork.LeaveRoom();

		if (PhotonNetwork.lobby != null)
			PhotonNetwork.LeaveLobby();
		
		if (PhotonNetwork.connected)	
			PhotonNetwork.Disconnect();

		MonoSingleton<GameManager>.instance.OnRoomLeftMatchMaker();
		MonoSingleton<GameManager>.instance.SetMultiplayerGame(false);
		enabled = false;
	}

	public void DisconnectInSeconds(float t)
	{
		Invoke("DisconnectFULL", t);
	}
	public void spawnPlayer()
	{
		UnityEngine.Transform spawnP = getSpawnPoint();

		if (spawnP != null)
		{
			// World position of the spawn point is paired with its local rotation.
			myAragami = PhotonNetwork.Instantiate("Aragami", spawnP.position, spawnP.localRotation, 0);
		}else
		{
			myAragami = PhotonNetwork.Instantiate("Aragami", UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, 0);
		}

		MonoSingleton<GameManager>.instance.AddPlayer(myAragami);

		PhotonView pv = myAragami.GetComponent<PhotonView>();
		PlayerController pc = myAragami.GetComponent<PlayerController>();
		pc.pView = pv;

		int myPlayerIndex = MonoSingleton<GameManager>.instance.GetMyPlayerIndex();

		// Skin index equals player index; it is applied locally and then sent to others.
		pc.skinIndex = myPlayerIndex;
		pc.SetSkin(myPlayerIndex);
		pc.SendSetSkin(myPlayerIndex);
	}

	[PunRPC]
	public void EndLevelRPC(string levelName)
	{
		// Only acts when the sender's scene matches this client's current scene, so a client
		// already elsewhere ignores it.
		if (levelName.Equals(MonoSingleton<GARRINOSceneManager>.instance.currentSceneName)) {
			//Load To Score Screen
			NextScene();
		}
	}
	public void EndLevelMulti()
	{
		pView.RPC("EndLevelRPC", PhotonTargets.Others, MonoSingleton<GARRINOSceneManager>.instance.currentSceneName);

		// Others load immediately on the RPC; this client follows 2 seconds later.
		InvokeNextScene(2f);
	}

	public void InvokeNextScene(float t)
    {
		Invoke("NextScene", t);
    }

	public void NextScene()
    {
        //Make all pendent RPCs by the characters not be executed
        if (PhotonNetwork.isMasterClient)
        {
			foreach(PhotonPlayer pp in PhotonNetwork.playerList)
            {
				PhotonNetwork.RemoveRPCs(pp);
            }
        }
		PhotonNetwork.RemoveRPCs(PhotonNetwork.player);

		//Stop Message Queue Running: aka: Nothing will get sent
		PhotonNetwork.isMessageQueueRunning = false;
		
        //clear players list GameManager
        MonoSingleton<GameManager>.instance.ClearPlayers();

		MonoSingleton<GARRINOSceneManager>.instance.LoadScene(GARRINO.SceneToString(Constants.SCENES.SCORE_SCREEN), false, false, 0.5f);
    }

	[PunRPC]
	public void ResDeadPlayersRPC(UnityEngine.Vector3 position)
	{
		//Respawn in this character
		UnityEngine.GameObject c = MonoSingleton<GameManager>.instance.GetPlayer();

		// Each client checks only its own player, and a dead local player resurrects itself by RPC
		// to all.
		if (c.GetComponent<PlayerController>().isDead())
		{
			c.GetComponent<PhotonView>().RPC("ResuInShrineRPC", PhotonTargets.All, position);
		}
	}

	[PunRPC]
	public void ResDeadPlayersCPRPC(int index)
	{
		//Respawn in this character
		UnityEngine.GameObject c = MonoSingleton<GameManager>.instance.GetPlayer();

		if (c.GetComponent<PlayerController>().isDead())
		{
			c.GetComponent<PhotonView>().RPC("ResuInCheckpoint", PhotonTargets.All, index);
		}
	}

	[PunRPC]
	public void RestartFromLastCheckpointMulti(float fadeDuration, int cpIndex)
	{
		Checkpoint c = MonoSingleton<LevelState>.instance.GetCheckpoint(cpIndex);
		// If no checkpoint has that index, lastReached is left as it was and the restart uses it.
		if (c)
		{
			MonoSingleton<LevelState>.instance.lastReached = c;
		}
		MonoSingleton<LevelState>.instance.RestartFromLastCheckpoint(true, false, fadeDuration);
	}

	[PunRPC]
	public void StartCinematicRemote(string name)
	{
		
		// Every cinematic with a matching name is started, not only the first.
		foreach (GARRINO_Cinematic2 cache in MonoSingleton<GameManager>.instance.cinematics)
		{
			if (string.Equals(cache.gameObject.name, name))
			{
				//Enable
				cache.enabled = true;
				cache.StartCinematic();
			}
		}
	}

	[PunRPC]
	public void EndCinematicRemote(string name)
	{

		foreach (GARRINO_Cinematic2 cache in MonoSingleton<GameManager>.instance.cinematics)
		{
			if (string.Equals(cache.gameObject.name, name))
			{
				cache.EndCinematic();
			}
		}
	}

	[PunRPC]
	public void SkipCurrentSegmentRemote(string name, int whichSegment)
	{
		foreach (GARRINO_Cinematic2 cache in MonoSingleton<GameManager>.instance.cinematics)
		{
			if (string.Equals(cache.gameObject.name, name))
			{
				cache.SkipSegmentsTo(whichSegment);
			}
		}
	}

	[PunRPC]
	public void NextDialogLineRemote(string dialog, string cinematic, int line, bool lineAnimation)
	{
		GARRINO_Cinematic2 cinematicSegment = null;
		// When several cinematics share the name, the last match wins.
		foreach (GARRINO_Cinematic2 cache in MonoSingleton<GameManager>.instance.cinematics)
		{
			if (string.Equals(cache.gameObject.name, cinematic))
			{
				cinematicSegment = cache;
			}
		}
		if (cinematicSegment == null)
        {
			UnityEngine.Debug.LogError("currentCinematic not found in NextDialogLineRemote");
			return;
		}


		foreach (CinematicSegment cs in cinematicSegment.segments)
		{
			if (string.Equals(cs.gameObject.name, dialog))
			{
				// A non-dialog segment with the requested name aborts the whole call, even if a
				// later dialog segment has the same name.
				if (!(cs is CinematicDialogSegment))
				{
					UnityEngine.Debug.LogError("segment name provided was not a cinematicSegment's name");
					return;
				}

				CinematicDialogSegment cds = (CinematicDialogSegment)cs;
				cds.NextLineMulti(line, lineAnimation);
				
			}
		}
	}

	[PunRPC]
	public void EndDialogRemote(string dialog, string cinematic)
	{

		GARRINO_Cinematic2 cinematicSegment = null;
		foreach (GARRINO_Cinematic2 cache in MonoSingleton<GameManager>.instance.cinematics)
		{
			if (string.Equals(cache.gameObject.name, cinematic))
			{
				cinematicSegment = cache;
			}
		}

		if (cinematicSegment == null)
		{
			UnityEngine.Debug.LogError("currentCinematic not found in EndDialogRemote");
			return;
		}

		foreach (CinematicSegment cs in cinematicSegment.segments)
		{
			if (string.Equals(cs.gameObject.name, dialog))
			{
				if (!(cs is CinematicDialogSegment))
				{
					UnityEngine.Debug.LogError("segment name provided was not a cinematicSegment's name");
					return;
				}

				CinematicDialogSegment cds = (CinematicDialogSegment)cs;
				// A late or repeated RPC does nothing once the segment has stopped playing.
				if (cds.isPlaying)
				{
					cds.EndSegment();
				}

			}
		}
	}

	[PunRPC]
	public void SkipCinematicRPC(string cinematic)
	{

		foreach (GARRINO_Cinematic2 cache in MonoSingleton<GameManager>.instance.cinematics)
		{
			if (string.Equals(cache.gameObject.name, cinematic))
			{
				cache.SkipCinematic();
			}
		}

	}

	[PunRPC]
	public void PlayersToMeRemote(UnityEngine.Vector3 p)
	{
		// Moves only the local player's position; rotation is unchanged.
		UnityEngine.GameObject c = MonoSingleton<GameManager>.instance.GetPlayer();
		c.transform.position = p;
	}
}
