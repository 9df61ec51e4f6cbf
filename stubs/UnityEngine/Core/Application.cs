// Stand-in for UnityEngine.Application: paths, version, platform, reachability, OpenURL and the log event, set by the frame driver or a test.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event LowMemoryCallback lowMemory;
        public static event Action quitting;

        /// <summary>The URLs the game asked to open, in order (a test reads them).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.belrino";
        /// <summary>Off the device the stand-in reports a Linux player unless the player or a test sets another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; internal set; } = true;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        public static string dataPath { get; internal set; } = "";
        public static string streamingAssetsPath { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = "";
        public static string temporaryCachePath { get; internal set; } = "";

        /// <summary>True once the game called Quit; the player ends the run.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>Back to the defaults (frame driver's Reset).</summary>
        internal static void Reset(string dataFolder, string persistentData)
        {
            version = "1.0";
            platform = RuntimePlatform.LinuxPlayer;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            isFocused = true;
            quitRequested = false;
            OpenedURLs.Clear();
            dataPath = dataFolder;
            streamingAssetsPath = System.IO.Path.Combine(dataFolder, "StreamingAssets");
            persistentDataPath = persistentData;
            temporaryCachePath = System.IO.Path.Combine(persistentData, "Cache");
        }

        public static void Quit() { quitRequested = true; }

        public static void OpenURL(string url) { OpenedURLs.Add(url); }

        [ThreadStatic] static bool raisingLog;

        /// <summary>A message logged from inside a log handler reaches the console only, not the handlers again,
        /// as in Unity (no re-entry). An exception a handler throws is logged the same way and the caller goes on.</summary>
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (raisingLog) return;
            raisingLog = true;
            try
            {
                var h = logMessageReceived;
                if (h != null) h(condition, stackTrace, type);
                var threaded = logMessageReceivedThreaded;
                if (threaded != null) threaded(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                raisingLog = false;
            }
        }

        internal static void RaiseQuitting()
        {
            var h = quitting;
            if (h != null) h();
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
}
