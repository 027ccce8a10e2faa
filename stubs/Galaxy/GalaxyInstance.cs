// Stand-in for the GOG Galaxy SDK (Galaxy.Api), written for this game's calls.
// No Galaxy client or server is here: Init and Shutdown are kept, every sign-in is refused (the user
// stays signed out and logged off) and requests for data are taken and never answered.
namespace Galaxy.Api
{
    public static class GalaxyInstance
    {
        /// <summary>What the SDK throws when it is used wrongly, e.g. before Init.</summary>
        public class Error : System.Exception
        {
            public Error(string message) : base(message)
            {
            }
        }

        private static IUser user;
        private static IFriends friends;
        private static IStats stats;

        public static void Init(string clientID, string clientSecret)
        {
            user = new IUser();
            friends = new IFriends();
            stats = new IStats();
        }

        /// <summary>After Shutdown, Init must run again before the interfaces can be used.</summary>
        public static void Shutdown()
        {
            user = null;
            friends = null;
            stats = null;
        }

        public static IUser User()
        {
            return Require(user);
        }

        public static IFriends Friends()
        {
            return Require(friends);
        }

        public static IStats Stats()
        {
            return Require(stats);
        }

        private static T Require<T>(T value) where T : class
        {
            if (value == null)
            {
                throw new Error("Galaxy is not initialized: call GalaxyInstance.Init first.");
            }
            return value;
        }
    }

    public class IUser
    {
        /// <summary>The sign-in request is refused: the user stays signed out.</summary>
        public void SignIn()
        {
        }

        public bool SignedIn()
        {
            return false;
        }

        public bool IsLoggedOn()
        {
            return false;
        }

        /// <summary>Nobody is signed in, so no user data arrives.</summary>
        public void RequestUserData()
        {
        }
    }

    public class IFriends
    {
        /// <summary>Nobody is signed in, so no friend list arrives.</summary>
        public void RequestFriendList()
        {
        }
    }

    public class IStats
    {
        /// <summary>Nobody is signed in, so no stats or achievements arrive.</summary>
        public void RequestUserStatsAndAchievements()
        {
        }
    }
}
