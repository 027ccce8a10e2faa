// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
        PS4 = 25,
        XboxOne = 27
    }

    public static class Application
    {
        internal static string dataPathValue;
        internal static string persistentDataPathValue;
        internal static bool quitRequested;

        internal static void ResetState()
        {
            quitRequested = false;
            targetFrameRate = -1;
        }

        static string DefaultRoot
        {
            get { return Path.Combine(Path.GetTempPath(), "unity-standin"); }
        }

        // The folders exist, as the engine's do.
        static string Existing(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        public static string dataPath
        {
            get { return Existing(dataPathValue ?? Path.Combine(DefaultRoot, "Data")); }
        }

        public static string persistentDataPath
        {
            get { return Existing(persistentDataPathValue ?? Path.Combine(DefaultRoot, "Persistent")); }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isConsolePlatform
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static string version
        {
            // Fixed at "1.0" in this stub, while Unity returns the version entered in the
            // project's player settings.
            get { return "1.0"; }
        }

        public static string unityVersion
        {
            get { return "2017.4.0f1"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            // Only records the request and the process runs on, unlike a Unity player, where Quit
            // shuts the application down.
            quitRequested = true;
        }
    }
}
