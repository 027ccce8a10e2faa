// Stand-in for Photon PUN (global namespace), written for this game's calls.
// No Photon server is rebuilt and nothing goes over a network. "Connecting" connects to a local
// network on this machine with one player, the local one; rooms are held in memory while a player
// is in them (an empty room closes, as on the server), so joining an existing room or a random room
// finds none. The local player creates rooms and is their master client. The callbacks are raised
// at once, by name, on every live MonoBehaviour that has the method (with the arguments, or with
// none when the method takes none), for what the local network does:
//   connect: OnConnectedToPhoton, then the default lobby is joined: OnJoinedLobby, OnReceivedRoomListUpdate;
//   create: OnCreatedRoom, OnJoinedRoom; join failures: OnPhotonJoinRoomFailed / OnPhotonRandomJoinFailed /
//   OnPhotonCreateRoomFailed with { error code, message }; leave: OnLeftRoom, then the lobby is joined again;
//   LeaveLobby: OnLeftLobby; Disconnect: OnLeftRoom (if in one), OnDisconnectedFromPhoton; offline mode on:
//   OnConnectedToMaster; property changes: OnPhotonPlayerPropertiesChanged / OnPhotonCustomRoomPropertiesChanged.
// Instantiate and InstantiateSceneObject create the object here: the prefab of that name found by
// UnityEngine.Resources.Load, and if there is none, a new empty GameObject with that name. The object
// gets a PhotonView if it has none, and every PhotonView on it gets a new viewID.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    private sealed class NetworkObject
    {
        public GameObject gameObject;
        public int creatorId;
    }

    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, string.Empty);
    private static readonly List<Room> openRooms = new List<Room>();
    private static readonly List<NetworkObject> networkObjects = new List<NetworkObject>();
    private static Room currentRoom;
    private static bool isConnected;
    private static bool isOffline;
    private static bool isInLobby;

    static PhotonNetwork()
    {
        isMessageQueueRunning = true;
        lobby = TypedLobby.Default;
    }

    internal static double Clock
    {
        get { return clock.Elapsed.TotalSeconds; }
    }

    // ---- state ----

    public static bool connected
    {
        get { return isConnected; }
    }

    /// <summary>Every operation of the local network completes at once, so connected is ready.</summary>
    public static bool connectedAndReady
    {
        get { return isConnected; }
    }

    /// <summary>
    /// Offline mode: a network of this client alone, without connecting; rooms work the same. Turning
    /// it on while connected is refused.
    /// </summary>
    public static bool offlineMode
    {
        get { return isOffline; }
        set
        {
            if (value == isOffline)
            {
                return;
            }
            if (value)
            {
                if (isConnected)
                {
                    UnityEngine.Debug.LogError("PhotonNetwork: can't start offline mode while connected.");
                    return;
                }
                isOffline = true;
                isConnected = true;
                RaiseCallback("OnConnectedToMaster");
            }
            else
            {
                Disconnect();
            }
        }
    }

    /// <summary>The lobby used to list rooms (the default lobby unless set).</summary>
    public static TypedLobby lobby { get; set; }

    public static bool inRoom
    {
        get { return currentRoom != null; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static string playerName
    {
        get { return localPlayer.name; }
        set { localPlayer.name = value; }
    }

    /// <summary>The players of the current room (the local player only); empty outside a room.</summary>
    public static PhotonPlayer[] playerList
    {
        get { return currentRoom == null ? new PhotonPlayer[0] : currentRoom.players.ToArray(); }
    }

    public static bool isMasterClient
    {
        get { return isOffline || (currentRoom != null && currentRoom.masterClientId == localPlayer.ID); }
    }

    public static bool isNonMasterClientInRoom
    {
        get { return currentRoom != null && !isMasterClient; }
    }

    /// <summary>Kept; no message ever arrives from elsewhere, so there is nothing to hold back.</summary>
    public static bool isMessageQueueRunning { get; set; }

    // ---- connection ----

    /// <summary>Connects to the local network and joins its default lobby.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (isConnected)
        {
            UnityEngine.Debug.LogWarning("PhotonNetwork: ConnectUsingSettings called while already connected.");
            return false;
        }
        isConnected = true;
        RaiseCallback("OnConnectedToPhoton");
        EnterLobby();
        return true;
    }

    public static void Disconnect()
    {
        if (!isConnected)
        {
            return;
        }
        if (currentRoom != null)
        {
            LeaveCurrentRoom();
            RaiseCallback("OnLeftRoom");
        }
        isInLobby = false;
        isConnected = false;
        isOffline = false;
        RaiseCallback("OnDisconnectedFromPhoton");
    }

    public static bool LeaveLobby()
    {
        if (!isInLobby)
        {
            return false;
        }
        isInLobby = false;
        RaiseCallback("OnLeftLobby");
        return true;
    }

    // ---- rooms ----

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, null, null);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanEnterRoom("CreateRoom"))
        {
            return false;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = Guid.NewGuid().ToString();
        }
        if (FindRoom(roomName) != null)
        {
            RaiseCallback("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exists." });
            return true;
        }
        Room created = new Room(roomName, roomOptions);
        openRooms.Add(created);
        Enter(created);
        RaiseCallback("OnCreatedRoom");
        RaiseCallback("OnJoinedRoom");
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanEnterRoom("JoinRoom"))
        {
            return false;
        }
        Room found = FindRoom(roomName);
        if (found == null)
        {
            RaiseCallback("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, "Game does not exist." });
            return true;
        }
        if (!found.open || found.IsFull)
        {
            RaiseCallback("OnPhotonJoinRoomFailed", (object)new object[] { (short)(found.open ? 32765 : 32764), found.open ? "Game is full." : "Game is closed." });
            return true;
        }
        Enter(found);
        RaiseCallback("OnJoinedRoom");
        return true;
    }

    /// <summary>
    /// Joins an open, visible, not full room whose properties hold the expected values and whose
    /// player limit is the expected one (0: any).
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom"))
        {
            return false;
        }
        foreach (Room r in openRooms)
        {
            if (!r.open || !r.visible || r.IsFull)
            {
                continue;
            }
            if (expectedMaxPlayers != 0 && r.maxPlayers != expectedMaxPlayers)
            {
                continue;
            }
            if (!HasProperties(r, expectedCustomRoomProperties))
            {
                continue;
            }
            Enter(r);
            RaiseCallback("OnJoinedRoom");
            return true;
        }
        RaiseCallback("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found." });
        return true;
    }

    /// <summary>Leaves the room (its network objects are destroyed here) and joins the lobby again.</summary>
    public static bool LeaveRoom()
    {
        if (currentRoom == null)
        {
            UnityEngine.Debug.LogWarning("PhotonNetwork: LeaveRoom called while not in a room.");
            return false;
        }
        LeaveCurrentRoom();
        RaiseCallback("OnLeftRoom");
        if (!isOffline)
        {
            EnterLobby();
        }
        return true;
    }

    // ---- objects ----

    /// <summary>Creates the object owned by the local player; only in a room.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (currentRoom == null)
        {
            UnityEngine.Debug.LogError("PhotonNetwork.Instantiate '" + prefabName + "' failed: the client is not in a room.");
            return null;
        }
        return Create(prefabName, position, rotation, localPlayer.ID);
    }

    /// <summary>Creates an object that belongs to the room (owner 0); only the master client may.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (currentRoom == null || !isMasterClient)
        {
            UnityEngine.Debug.LogError("PhotonNetwork.InstantiateSceneObject '" + prefabName + "' failed: only the master client in a room may do it.");
            return null;
        }
        return Create(prefabName, position, rotation, 0);
    }

    /// <summary>Destroys the objects the player created with Instantiate (the player itself or the master may).</summary>
    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (targetPlayer == null)
        {
            return;
        }
        if (!isMasterClient && !ReferenceEquals(targetPlayer, localPlayer))
        {
            UnityEngine.Debug.LogError("PhotonNetwork.DestroyPlayerObjects: only the master client may destroy another player's objects.");
            return;
        }
        for (int i = networkObjects.Count - 1; i >= 0; i--)
        {
            NetworkObject o = networkObjects[i];
            if (o.creatorId == targetPlayer.ID && o.creatorId != 0)
            {
                networkObjects.RemoveAt(i);
                if (o.gameObject != null)
                {
                    UnityEngine.Object.Destroy(o.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Buffered RPCs are only replayed to players who join later; the local network has none, so no
    /// buffered RPC is kept and there is nothing to remove.
    /// </summary>
    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
    }

    // ---- inside the local network ----

    private static bool CanEnterRoom(string operation)
    {
        if (!isConnected)
        {
            UnityEngine.Debug.LogError("PhotonNetwork." + operation + " failed: not connected.");
            return false;
        }
        if (currentRoom != null)
        {
            UnityEngine.Debug.LogError("PhotonNetwork." + operation + " failed: already in room '" + currentRoom.name + "'.");
            return false;
        }
        return true;
    }

    private static Room FindRoom(string roomName)
    {
        return openRooms.Find(r => r.name == roomName);
    }

    private static bool HasProperties(Room r, Hashtable expected)
    {
        if (expected == null)
        {
            return true;
        }
        foreach (KeyValuePair<object, object> pair in expected)
        {
            if (!Equals(r.customProperties[pair.Key], pair.Value))
            {
                return false;
            }
        }
        return true;
    }

    private static void EnterLobby()
    {
        isInLobby = true;
        RaiseCallback("OnJoinedLobby");
        RaiseCallback("OnReceivedRoomListUpdate");
    }

    private static void Enter(Room target)
    {
        isInLobby = false;
        localPlayer.ID = target.nextActorNumber++;
        target.players.Add(localPlayer);
        if (target.players.Count == 1)
        {
            target.masterClientId = localPlayer.ID;
        }
        currentRoom = target;
    }

    private static void LeaveCurrentRoom()
    {
        Room left = currentRoom;
        left.players.Remove(localPlayer);
        if (left.players.Count == 0)
        {
            openRooms.Remove(left);
        }
        currentRoom = null;
        localPlayer.ID = -1;
        foreach (NetworkObject o in networkObjects)
        {
            if (o.gameObject != null)
            {
                UnityEngine.Object.Destroy(o.gameObject);
            }
        }
        networkObjects.Clear();
    }

    private static GameObject Create(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        GameObject created;
        if (prefab != null)
        {
            created = UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        else
        {
            created = new GameObject(prefabName);
            created.transform.position = position;
            created.transform.rotation = rotation;
        }
        PhotonView[] views = created.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0)
        {
            views = new PhotonView[] { created.AddComponent<PhotonView>() };
        }
        foreach (PhotonView view in views)
        {
            view.viewID = AllocateViewID(ownerId);
        }
        networkObjects.Add(new NetworkObject { gameObject = created, creatorId = ownerId });
        return created;
    }

    private static int AllocateViewID(int ownerId)
    {
        for (int n = 1; n < PhotonView.MaxViewIds; n++)
        {
            int candidate = ownerId * PhotonView.MaxViewIds + n;
            if (!PhotonView.IsUsed(candidate))
            {
                return candidate;
            }
        }
        throw new InvalidOperationException("PhotonNetwork: no free view id left for owner " + ownerId + ".");
    }

    /// <summary>Calls the named callback on every live MonoBehaviour that has it.</summary>
    internal static void RaiseCallback(string methodName, params object[] args)
    {
        MonoBehaviour[] behaviours = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
        foreach (MonoBehaviour behaviour in behaviours)
        {
            if (behaviour == null)
            {
                continue;
            }
            object[] callArgs;
            MethodInfo method = FindCallback(behaviour.GetType(), methodName, args, out callArgs);
            if (method == null)
            {
                continue;
            }
            try
            {
                method.Invoke(behaviour, callArgs);
            }
            catch (TargetInvocationException e)
            {
                UnityEngine.Debug.LogException(e.InnerException ?? e, behaviour);
            }
        }
    }

    private static MethodInfo FindCallback(Type type, string methodName, object[] args, out object[] callArgs)
    {
        MethodInfo withoutArgs = null;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (withoutArgs == null)
                    {
                        withoutArgs = m;
                    }
                    continue;
                }
                if (args.Length > 0 && ps.Length == args.Length && Fits(ps, args))
                {
                    callArgs = args;
                    return m;
                }
            }
        }
        callArgs = null;
        return withoutArgs;
    }

    private static bool Fits(ParameterInfo[] ps, object[] args)
    {
        for (int i = 0; i < ps.Length; i++)
        {
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }
}
