// Stand-in for Photon PUN (global namespace), written for this game's calls.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// A player of the local network. There is only one, the local player (PhotonNetwork.player); its ID is
/// its actor number in the room it is in, and -1 outside a room.
/// </summary>
public class PhotonPlayer
{
    internal PhotonPlayer(int id, string playerName)
    {
        ID = id;
        name = playerName;
        customProperties = new Hashtable();
    }

    public int ID { get; internal set; }

    public string name { get; set; }

    public Hashtable customProperties { get; private set; }

    /// <summary>
    /// Merges the given properties into the player's (a null value removes the key). In a room this
    /// raises OnPhotonPlayerPropertiesChanged with { player, changed properties }.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changed = Merge(customProperties, propertiesToSet);
        Room room = PhotonNetwork.room;
        if (room != null && room.players.Contains(this))
        {
            PhotonNetwork.RaiseCallback("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, changed });
        }
    }

    internal static Hashtable Merge(Hashtable target, Hashtable changes)
    {
        Hashtable copy = new Hashtable();
        foreach (KeyValuePair<object, object> pair in changes)
        {
            if (pair.Key == null)
            {
                continue;
            }
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
            copy[pair.Key] = pair.Value;
        }
        return copy;
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, name);
    }
}
