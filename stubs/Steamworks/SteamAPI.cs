// Stand-in for Steamworks.NET (Steamworks), written for this game's calls.
// No Steam client is here. The start check holds: RestartAppIfNecessary answers true (the game was
// not started through Steam) and Init answers false, always; nothing switches this off.
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI
    {
        /// <summary>
        /// True: the game was not started through Steam, so Steam would have to start it again. The
        /// caller quits.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return true;
        }

        /// <summary>False: no Steam client is running for this game.</summary>
        public static bool Init()
        {
            return false;
        }

        public static void Shutdown()
        {
        }

        /// <summary>No Steam client sends anything, so no callback is ever dispatched.</summary>
        public static void RunCallbacks()
        {
        }
    }

    public static class Packsize
    {
        /// <summary>The stand-in's structs need no native packing, so the test passes.</summary>
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        /// <summary>No native Steam binaries are loaded, so none can be of the wrong version.</summary>
        public static bool Test()
        {
            return true;
        }
    }

    public static class SteamClient
    {
        private static SteamAPIWarningMessageHook_t warningHook;

        /// <summary>The hook is kept; with no Steam client it is never called.</summary>
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            warningHook = pFunction;
        }
    }
}
