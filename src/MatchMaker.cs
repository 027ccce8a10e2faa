using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Photon matchmaking of the main menu's co-op mode. UIMainMenu enables it when the multiplayer
/// menu opens and calls it from its buttons (host, join random, join an invited room, ready,
/// public/private, chapter); the Photon callbacks here drive the menu back (UIMainMenu.On*UI).
/// Each player's "LobbyReady" property shows its ready tick; when every player in the room is
/// ready the master starts the chosen level (multiLevel) on all clients.
/// </summary>
public class MatchMaker : Photon.PunBehaviour
{
	#region Vars

	public string gameVersion = "1.0";

	/// Players of a co-op room.
	public int maxPlayers = 2;

	/// Scene every client loads when the master starts the game.
	public string multiLevel = "Level_1-1";

	/// Rooms are listed for join random only while public.
	private bool isPublicGame = true;

	/// Room to join as soon as the connection is up (an invite accepted before connecting).
	private string pendingRoomName;

	/// This client created the room it is in.
	private bool roomCreator;

	#endregion

	#region Helpers

	UIMainMenu MainMenu
	{
		get { return MonoSingleton<GameManager>.instance.GetMainMenu(); }
	}

	void ShowMultiText(string term)
	{
		MonoSingleton<GameManager>.instance.GetMultiText().Activate(term);
	}

	void SetReady(bool ready)
	{
		PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "LobbyReady", ready } });
	}

	bool GetReady(PhotonPlayer player)
	{
		return player.customProperties.ContainsKey("LobbyReady") && (bool)player.customProperties["LobbyReady"];
	}

	/// <summary>
	/// Players take their slots in join order (GameManager.playerIDsInOrder).
	/// </summary>
	void RefreshPlayers()
	{
		GameManager gm = MonoSingleton<GameManager>.instance;
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			gm.SetPlayerID(player.ID);
		}
		MainMenu.UpdatePlayerInfoUI();
	}

	#endregion

	#region Menu calls

	/// <summary>
	/// Entering the multiplayer menu: the host and join buttons wait for the connection.
	/// </summary>
	public void SetTypeGame()
	{
		if (PhotonNetwork.connected)
		{
			MainMenu.OnConnectedToPhotonUI();
			return;
		}

		MainMenu.OnDisconnectedFromPhotonUI();
		PhotonNetwork.ConnectUsingSettings(gameVersion);
	}

	public void CreateRoom()
	{
		ShowMultiText("UI/Creating_Room");
		MainMenu.EnableButtonsOnInviteAccepted(false, false);

		RoomOptions roomOptions = new RoomOptions()
		{
			isVisible = isPublicGame,
			maxPlayers = (byte)maxPlayers,
			customRoomProperties = new Hashtable() { { "level", multiLevel } }
		};
		PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
	}

	public void JoinRandom()
	{
		ShowMultiText("UI/Joining_Room");
		MainMenu.EnableButtonsOnInviteAccepted(false, false);

		PhotonNetwork.JoinRandomRoom(null, (byte)maxPlayers);
	}

	/// <summary>
	/// Joins a named room, the one of an accepted invite. Without a connection yet, the join waits
	/// for it.
	/// </summary>
	public void JoinRoom(string roomName, bool fromInvite)
	{
		ShowMultiText("UI/Joining_Room");
		MainMenu.EnableButtonsOnInviteAccepted(false, false);

		if (!PhotonNetwork.connected)
		{
			pendingRoomName = roomName;
			PhotonNetwork.ConnectUsingSettings(gameVersion);
			return;
		}

		// An invite can arrive while in another room: that one is left first.
		if (fromInvite && PhotonNetwork.inRoom)
		{
			pendingRoomName = roomName;
			PhotonNetwork.LeaveRoom();
			return;
		}

		PhotonNetwork.JoinRoom(roomName);
	}

	public void ToggleReadyToPlay()
	{
		SetReady(!GetReady(PhotonNetwork.player));
	}

	public void ChangeIsPublicRoom()
	{
		isPublicGame = !isPublicGame;
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.room.visible = isPublicGame;
		}
		MainMenu.ChangeButtonTypeRoomText();
	}

	public bool GetIsPublicGame()
	{
		return isPublicGame;
	}

	/// <summary>
	/// The chapter the room will play. The master stores it in the room too, so the other players
	/// see it.
	/// </summary>
	public void SetMultiLevel(string level)
	{
		multiLevel = level;

		if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.room.SetCustomProperties(new Hashtable() { { "level", level } });
		}
		MainMenu.ChangeButtonChaptersText(level);
	}

	/// <summary>
	/// Master only: every client, this one included, loads multiLevel.
	/// </summary>
	public void StartGameMaster()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}
		PhotonNetwork.room.open = false;
		photonView.RPC("StartMultiRemote", PhotonTargets.All, multiLevel);
	}

	[PunRPC]
	public void StartMultiRemote(string level)
	{
		multiLevel = level;
		MainMenu.OnStartMultiReceived();
	}

	/// <summary>
	/// Leaves the room, if in one.
	/// </summary>
	public void LeaveRoom()
	{
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.LeaveRoom();
		}
	}

	/// <summary>
	/// Leaves multiplayer altogether: the room and the connection.
	/// </summary>
	public void Leave()
	{
		pendingRoomName = null;
		PhotonNetwork.Disconnect();
	}

	#endregion

	#region Photon callbacks

	public void OnConnectedToPhoton()
	{
		MainMenu.OnConnectedToPhotonUI();

		if (!string.IsNullOrEmpty(pendingRoomName))
		{
			string roomName = pendingRoomName;
			pendingRoomName = null;
			PhotonNetwork.JoinRoom(roomName);
		}
	}

	public override void OnDisconnectedFromPhoton()
	{
		MainMenu.OnDisconnectedFromPhotonUI();
	}

	public override void OnConnectionFail(DisconnectCause cause)
	{
		MonoSingleton<GameManager>.instance.LaunchEventPopup(UIEventPopup.TypeEventPopup.ConnectionLost, MainMenu.gameObject);
		MainMenu.LeaveMultiSafe();
	}

	public override void OnCreatedRoom()
	{
		roomCreator = true;
		isPublicGame = PhotonNetwork.room.visible;
		SetReady(false);
		MonoSingleton<GameManager>.instance.GetMultiText().Deactivate();
		MainMenu.EnableButtonsOnInviteAccepted(true, true);
		MainMenu.OnCreatedRoomUI();
		MainMenu.ChangeButtonTypeRoomText();
		MainMenu.ChangeButtonChaptersText(multiLevel);
	}

	/// <summary>
	/// The creator of a room gets OnCreatedRoom first and has already switched the menu; a player
	/// who joins takes the room's level and publicity.
	/// </summary>
	public override void OnJoinedRoom()
	{
		if (!roomCreator)
		{
			SetReady(false);
			if (PhotonNetwork.room.customProperties.ContainsKey("level"))
			{
				multiLevel = (string)PhotonNetwork.room.customProperties["level"];
			}
			isPublicGame = PhotonNetwork.room.visible;
			MainMenu.EnableButtonsOnInviteAccepted(true, true);
			MainMenu.OnJoinedRoomUI();
			MainMenu.ChangeButtonChaptersText(multiLevel);
		}
		RefreshPlayers();
	}

	public override void OnLeftRoom()
	{
		roomCreator = false;
		SetReady(false);
		MonoSingleton<GameManager>.instance.OnRoomLeftMatchMaker();

		// The room of an invite accepted while in another room.
		if (!string.IsNullOrEmpty(pendingRoomName) && PhotonNetwork.connected)
		{
			string roomName = pendingRoomName;
			pendingRoomName = null;
			PhotonNetwork.JoinRoom(roomName);
		}
	}

	public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		MainMenu.EnableButtonsOnInviteAccepted(true, true);
		MonoSingleton<GameManager>.instance.LaunchEventPopup(UIEventPopup.TypeEventPopup.NoGameFound, MainMenu.gameObject);
	}

	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		MainMenu.EnableButtonsOnInviteAccepted(true, true);
		MonoSingleton<GameManager>.instance.LaunchEventPopup(UIEventPopup.TypeEventPopup.MultiplayerRoomFullOrNull, MainMenu.gameObject);
	}

	public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		MainMenu.EnableButtonsOnInviteAccepted(true, true);
		MonoSingleton<GameManager>.instance.LaunchEventPopup(UIEventPopup.TypeEventPopup.RoomCreationFail, MainMenu.gameObject);
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		MonoSingleton<GameManager>.instance.RemovePlayerID(otherPlayer.ID);
		MainMenu.UpdatePlayerInfoUI();
		MainMenu.CustomizeMultiRoomMenu();
	}

	/// <summary>
	/// A ready tick changed: the menu shows it, and the master starts the game once every player of
	/// a full room is ready.
	/// </summary>
	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		if (!PhotonNetwork.inRoom)
		{
			return;
		}
		RefreshPlayers();

		if (PhotonNetwork.isMasterClient && PhotonNetwork.playerList.Length == maxPlayers && MonoSingleton<GameManager>.instance.CheckBoolProperty("LobbyReady"))
		{
			StartGameMaster();
		}
	}

	#endregion
}
