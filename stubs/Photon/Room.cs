// Stand-in for Photon PUN (global namespace), written for this game's calls.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>The settings a room is created with.</summary>
public class RoomOptions
{
    public bool isVisible = true;
    /// <summary>0: no limit.</summary>
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

/// <summary>What a lobby lists about a room.</summary>
public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

    protected RoomInfo(string roomName)
    {
        name = roomName;
        customProperties = new Hashtable();
        open = true;
        visible = true;
    }

    public string name { get; private set; }

    public Hashtable customProperties { get; private set; }

    public int playerCount
    {
        get { return players.Count; }
    }

    /// <summary>0: no limit.</summary>
    public int maxPlayers { get; set; }

    /// <summary>A closed room can't be joined.</summary>
    public bool open { get; set; }

    /// <summary>An invisible room is not listed and not found by a random join.</summary>
    public bool visible { get; set; }

    internal bool IsFull
    {
        get { return maxPlayers > 0 && players.Count >= maxPlayers; }
    }
}

/// <summary>A room held by the local network: its players, its master and its properties.</summary>
public class Room : RoomInfo
{
    internal int masterClientId;
    internal int nextActorNumber = 1;
    internal string[] propertiesListedInLobby = new string[0];

    internal Room(string roomName, RoomOptions options) : base(roomName)
    {
        if (options != null)
        {
            visible = options.isVisible;
            maxPlayers = options.maxPlayers;
            if (options.customRoomProperties != null)
            {
                foreach (KeyValuePair<object, object> pair in options.customRoomProperties)
                {
                    if (pair.Value != null)
                    {
                        customProperties[pair.Key] = pair.Value;
                    }
                }
            }
            if (options.customRoomPropertiesForLobby != null)
            {
                propertiesListedInLobby = (string[])options.customRoomPropertiesForLobby.Clone();
            }
        }
    }

    /// <summary>
    /// Merges the given properties into the room's (a null value removes the key) and raises
    /// OnPhotonCustomRoomPropertiesChanged with the changed ones.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changed = PhotonPlayer.Merge(customProperties, propertiesToSet);
        if (PhotonNetwork.room == this)
        {
            PhotonNetwork.RaiseCallback("OnPhotonCustomRoomPropertiesChanged", changed);
        }
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1}/{2} players", name, playerCount, maxPlayers);
    }
}
