// Stand-in for the Unity engine: Time, Screen, Application, Input and the settings the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// In Unity realtimeSinceStartup counts real seconds whatever the frames or timeScale do,
        /// and timeSinceLevelLoad restarts at each scene load; in this stub both just return the
        /// stepped game clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
        }

        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string _persistentDataPath;

        /// <summary>Set by the host (setting --data); by default a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                    _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".slotsgame");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; PlayerPrefs.Reload(); }
        }
        public static bool isPlaying { get; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get { return "Main"; } }
        public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        /// <summary>Raised for every line logged (Debug raises it).</summary>
        public static event LogCallback logMessageReceived;
        internal static void RaiseLogMessage(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) { return EngineHost._keysUp.Contains(key); }
    }

    public enum KeyCode { Escape = 27, Space = 32 }
}
