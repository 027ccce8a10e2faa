// Stand-in for Photon PUN (global namespace), written for this game's calls.
using System;

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

/// <summary>Why a connection was lost. The local network never loses one, so no cause is ever reported.</summary>
public enum DisconnectCause
{
}

/// <summary>Who sent an RPC or a serialized update, and when.</summary>
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    private readonly double time;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }
}

/// <summary>
/// The lobby the rooms are listed in. The local network has one, the default lobby.
/// </summary>
public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby(string.Empty);

    public string name;

    public TypedLobby(string name)
    {
        this.name = name;
    }
}

/// <summary>The network statistics window: a plain component that keeps its settings; nothing is drawn.</summary>
public class PhotonStatsGui : UnityEngine.MonoBehaviour
{
}
