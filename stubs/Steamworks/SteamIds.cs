// Stand-in for Steamworks.NET (Steamworks), written for this game's calls.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    /// <summary>
    /// This struct has no == or != operator, unlike Steamworks.NET, so compare with Equals.
    /// </summary>
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(ulong GameID)
        {
            m_GameID = GameID;
        }

        public override bool Equals(object other)
        {
            return other is CGameID && ((CGameID)other).m_GameID == m_GameID;
        }

        public override int GetHashCode()
        {
            return m_GameID.GetHashCode();
        }

        public override string ToString()
        {
            return m_GameID.ToString();
        }
    }

    public struct CSteamID
    {
        /// <summary>The id 0: no user, no lobby.</summary>
        public static readonly CSteamID Nil = new CSteamID();

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public static explicit operator CSteamID(ulong value)
        {
            return new CSteamID(value);
        }

        public static bool operator ==(CSteamID x, CSteamID y)
        {
            return x.m_SteamID == y.m_SteamID;
        }

        public static bool operator !=(CSteamID x, CSteamID y)
        {
            return !(x == y);
        }

        /// <summary>Equal only to another CSteamID with the same id (a boxed number is not one).</summary>
        public override bool Equals(object other)
        {
            return other is CSteamID && this == (CSteamID)other;
        }

        public override int GetHashCode()
        {
            return m_SteamID.GetHashCode();
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct SteamAPICall_t
    {
        /// <summary>The handle of a call that was never made.</summary>
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }
}
