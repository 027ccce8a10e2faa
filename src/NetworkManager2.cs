/*
 * Connects to Photon on Awake. While connected but not yet in a room, a level key or game input
 * becomes a random-join request filtered by that level, and a uniquely named four-player room is
 * created when nothing matches. Joining a room spawns the local player at a spawn point chosen
 * from the current player count, and the same index picks its skin. The client that creates the
 * room can also spawn a patrolling warrior and build its waypoint route. RPCs handle the end of a
 * stage and restarts from a checkpoint.
 */
using System;
using System.Collections;
using UnityEngine;
using ExitGames.Client.Photon;
using RAIN.Navigation.Waypoints;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkManager2 : Photon.PunBehaviour
{
    /// <summary>
    /// Only a prefix: a new GUID is appended on each creation, so two created rooms never share a
    /// name.
    /// </summary>
    private const string roomName = "MYROOM";

    public bool patrol = false;

    public GameObject playerPrefab;

    public GameObject spawnPoints;
    public GameObject warSpawnPoint;
    public GameObject warWayPoints;

    public PhotonView pView;

    public int numPlayers;
    public int playerIndex;

    private GameObject myAragami;
    private GameObject mySceneObj;
    private GameObject warrior;

    public enum multiPlayerLevels
    {
        level0,
        level1,
        level2
    }
    public multiPlayerLevels chosenLevel;

    public string playerName = "Player";

    public delegate void RoomEvent();
    public static event RoomEvent roomCreationEvent;

    void Awake  ()
    {
        if(PhotonNetwork.ConnectUsingSettings("v0.1"))
        {
            Debug.Log("Conected to Photon");
        }
    }
    void Start()
    {

    }
    void Update()
    {
        // Level keys are read only while connected and outside a room, so the choice can't change
        // after joining. The first matching branch wins when several inputs fire in the same
        // frame.
        if (PhotonNetwork.room != null) return;
        if (PhotonNetwork.connected)
        {
            if (Input.GetKeyDown(KeyCode.Alpha0) || MonoSingleton<GameManager>.instance.playerInput.Assassinate)
            {
                this.chosenLevel = multiPlayerLevels.level0;
                JoinRandom();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1) || MonoSingleton<GameManager>.instance.playerInput.Interact)
            {
                this.chosenLevel = multiPlayerLevels.level1;
                JoinRandom();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) || MonoSingleton<GameManager>.instance.playerInput.Noise)
            {
                this.chosenLevel = multiPlayerLevels.level2;
                JoinRandom();
            }
        }
    }
    public void JoinRandom()
    {
        Debug.Log("joining...");
        Hashtable h = new Hashtable()
        {
            {"level",chosenLevel}
        };
        // Matches only rooms whose "level" custom property equals chosenLevel, with a four-player
        // limit. When no room matches, Photon calls OnPhotonRandomJoinFailed below.
        PhotonNetwork.JoinRandomRoom(h, 4);
    }

    public void OnPhotonRandomJoinFailed()
    {
        Debug.Log("join Failed... creating room");
        
        Hashtable h = new Hashtable()
        {
            {"level",chosenLevel}
        };

        // Listing "level" as a lobby property lets the JoinRandomRoom filter on other clients see
        // this room's level and match it.
        string[] customRoomName = new string[] { "level" };

        RoomOptions roomOptions = new RoomOptions() { isVisible = true, maxPlayers = 4 , customRoomProperties = h, customRoomPropertiesForLobby = customRoomName};
                                                         

        PhotonNetwork.CreateRoom(roomName+System.Guid.NewGuid(), roomOptions, TypedLobby.Default);
    }

    public override void OnReceivedRoomListUpdate()
    {
        
    }
    public override void OnJoinedRoom()
    {
        spawnPlayer();
    }

    public void SendHandShake()
    {
    }
    [PunRPC]
    public void HandShakeRemote(int id, int index)
    {
    }
    public override void OnLeftRoom()
    {
        
    }
    public override void OnPhotonPlayerDisconnected( PhotonPlayer otherPlayer)
    {
        // Drops the leaving player's buffered RPCs and networked objects, so players who join
        // later do not receive them.
        PhotonNetwork.RemoveRPCs(otherPlayer);

        PhotonNetwork.DestroyPlayerObjects(otherPlayer);
    }
    public void OnMasterClientSwitched()
    {
        // Any change of master client makes this client leave the room.
        PhotonNetwork.LeaveRoom();
    }
    public override void OnCreatedRoom()
    {
        // The event fires only when it has subscribers and this client is master.
        if(roomCreationEvent != null)
        if (PhotonNetwork.isMasterClient) roomCreationEvent();
        if (patrol)
        {
            PhotonNetwork.InstantiateSceneObject("LightBarrierMulti5", new Vector3(-7, 0, 11), Quaternion.identity, 0, null);
            GameObject tempWarrior = PhotonNetwork.InstantiateSceneObject("WarriorNetwork", warSpawnPoint.transform.position, Quaternion.identity, 0, null);
            // generateWayPoints reads warrior, so it must be assigned before that call.
            warrior = tempWarrior;
            generateWayPoints();
        }
    }

    /// <summary>
    /// Adds two extras with a 2.5 second wait and identity look rotation, and names the waypoint
    /// set after warWayPoints. It points the warrior's EnemyDataScript at that route and extension,
    /// then adds one waypoint per transform found. GetComponentsInChildren includes warWayPoints'
    /// own transform, so its position becomes the first waypoint.
    /// </summary>
    private void generateWayPoints()
    {
        WaypointRig waypointRig = warWayPoints.GetComponent<WaypointRig>();
        WaypointExtension we = warWayPoints.GetComponent<WaypointExtension>();
        WaypointExtension.Waypoint_Extras e = new WaypointExtension.Waypoint_Extras();
        WaypointExtension.Waypoint_Extras e2 = new WaypointExtension.Waypoint_Extras();
        e.waitTime = 2.5f;
        e.lookAtRotation = Quaternion.identity;
        e2.waitTime = 2.5f;
        e2.lookAtRotation = Quaternion.identity;
        we.extras.Add(e);
        we.extras.Add(e2);
        waypointRig.WaypointSet.SetName = warWayPoints.name;
        warrior.GetComponent<EnemyDataScript>().waypointRoute = warWayPoints.name;
        warrior.GetComponent<EnemyDataScript>().we = we;

        Transform[] WPNav = warWayPoints.GetComponentsInChildren<Transform>();
        foreach (Transform point in WPNav)
        {
            
            Waypoint nwp = new Waypoint();
            nwp.Position = point.position;
            waypointRig.WaypointSet.AddWaypoint(nwp);
        }
        
    }

    public void OnPhotonCreateRoomFailed()
    {
        Debug.Log("Error Creating the room");
    }

    public Vector3 getSpawnPoint()
    {
        // Taken from the count after joining: the first player gets 0 and the second gets 1.
        // points[0] is spawnPoints itself, since GetComponentsInChildren includes the parent,
        // hence the +1. With 2 players, playerIndex is 1 and points[2] is used.
        playerIndex = PhotonNetwork.room.playerCount - 1;
        Transform[] points = spawnPoints.GetComponentsInChildren<Transform>();

        return points[playerIndex+1].position;
    }

    public void spawnPlayer()
    {
        PhotonNetwork.playerName = playerName;
        Vector3 spawnPoint = getSpawnPoint();

        // PhotonNetwork.Instantiate finds the prefab by name, so playerPrefab must be loadable
        // under that name on every client.
        myAragami = PhotonNetwork.Instantiate(playerPrefab.name, spawnPoint, Quaternion.identity, 0);
        
        PhotonView aragamiV = myAragami.GetComponent<PhotonView>();
        PlayerController playerController = myAragami.GetComponent<PlayerController>();
        playerController.pView = aragamiV;
        // playerIndex was just set by getSpawnPoint, so the skin follows join order.
        playerController.skinIndex = playerIndex;
        playerController.SetSkin(playerIndex);
        playerController.SendSetSkin(playerIndex);
    }

    [PunRPC]
    public void finishStage()
    {
        MonoSingleton<GARRINOSceneManager>.instance.LoadScene(GARRINO.SceneToString(Constants.SCENES.SCORE_SCREEN), false, false, 0.5f, false, false);
    }

    [PunRPC]
    void RestartFromLastCheckpointMulti(float fadeDuration)
    {
        MonoSingleton<LevelState>.instance.RestartFromLastCheckpoint(true, false, fadeDuration);
        // The master client keeps its temporary folder; every other client resets it.
        if(!PhotonNetwork.isMasterClient)
        {
            MonoSingleton<LevelState>.instance.ResetTemporaryFolder();
        }
        // Needs myAragami from spawnPlayer. Every client then runs ResurrectRemote on this
        // player's copy.
        myAragami.GetComponent<PhotonView>()
            .RPC("ResurrectRemote", PhotonTargets.All, new object[0]);
    }

}
