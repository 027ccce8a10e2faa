// Stand-in for Steamworks.NET (Steamworks), written for this game's calls.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1
    }

    public enum ELobbyType
    {
        k_ELobbyTypePrivate = 0
    }

    public enum EFriendFlags
    {
        k_EFriendFlagImmediate = 0x04
    }

    public enum EPersonaState
    {
        k_EPersonaStateOffline = 0
    }

    public enum EChatMemberStateChange
    {
        k_EChatMemberStateChangeEntered = 0x0001
    }
}
