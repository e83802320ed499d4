// Part of the Unity engine stand-in: the application's paths, version and quitting.
// persistentDataPath comes from the PERSISTENT_DATA_PATH environment variable (default: the folder
// "persistent" under the working directory), so each run and test can have its own.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The environment variable that sets persistentDataPath.</summary>
        public const string PersistentPathVariable = "PERSISTENT_DATA_PATH";

        static readonly List<string> openedURLs = new List<string>();

        internal static void Reset() { openedURLs.Clear(); }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PersistentPathVariable);
                return Path.GetFullPath(string.IsNullOrEmpty(path) ? "persistent" : path);
            }
        }

        /// <summary>The project's Assets folder, relative to the repository root the programs run in.</summary>
        public static string dataPath { get { return "Assets"; } }

        public static string streamingAssetsPath { get { return "Assets/StreamingAssets"; } }

        public static string version { get { return "1.0"; } }

        public static int targetFrameRate { get; set; } = -1;

        public static bool isPlaying { get { return true; } }

        /// <summary>Sends OnApplicationQuit at the end of the frame (at once outside a frame); no frame runs after it.</summary>
        public static void Quit() { Engine.RequestQuit(); }

        /// <summary>No browser or store here: the address is logged and kept.</summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }

        /// <summary>The addresses OpenURL was asked to open in this run.</summary>
        public static IReadOnlyList<string> OpenedURLs { get { return openedURLs; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The screen's size in pixels: a setting of the player (default 1920 x 1080).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Writes to the player's log (standard error), never to the screen.</summary>
    public static class Debug
    {
        /// <summary>Turns the log off (tests keep it quiet).</summary>
        public static bool Enabled { get; set; } = true;

        static void Write(string kind, object message)
        {
            if (Enabled) Console.Error.WriteLine(kind + message);
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
