// Stand-in for the Unity engine: Application (settings from environment variables; OpenURL/Quit recorded for the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // Recorded for the host: every OpenURL call, and whether Quit was called.
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitCalled;

        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The version is read from the GAME_VERSION environment variable, or is "1.0" when that is
        /// unset or empty; Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { string v = Environment.GetEnvironmentVariable("GAME_VERSION"); return string.IsNullOrEmpty(v) ? "1.0" : v; } }
        /// <summary>
        /// This is always "Game", whereas Unity returns the product name set in the player
        /// settings.
        /// </summary>
        public static string productName { get { return "Game"; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string persistentDataPath
        {
            get
            {
                // The folder comes from GAME_DATA, or else lies under the system temp path,
                // instead of Unity's per-platform application data folder, and it is created on
                // every read.
                string p = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-game-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        // Settable by the host (tests).
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) { openedURLs.Add(url); }
        public static void Quit() { quitCalled = true; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Host.Errors.Add(e); }
            }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            openedURLs.Clear();
            quitCalled = false;
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }
}
