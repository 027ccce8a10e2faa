// Stand-in for Steamworks.NET (Steamworks), written for this game's calls.
// With no Steam client running, no callback is ever dispatched.
namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        /// <summary>Registers the handler; SteamAPI.RunCallbacks never has anything to hand it.</summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }

    public struct GameOverlayActivated_t
    {
    }

    public struct GameRichPresenceJoinRequested_t
    {
        public string m_rgchConnect;
    }

    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyKicked_t
    {
    }

    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDUserChanged;
        public uint m_rgfChatMemberStateChange;
    }

    public struct UserAchievementStored_t
    {
    }

    public struct FriendGameInfo_t
    {
        public CGameID m_gameID;
    }
}
