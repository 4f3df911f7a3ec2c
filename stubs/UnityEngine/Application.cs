// Stand-in for Unity's UnityEngine.Application: an Android player; the persistent data path comes from the host
// (StandIn.Engine.PersistentDataPath) and URLs opened are recorded in OpenedURLs instead of being opened.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        tvOS = 31,
    }

    public static class Application
    {
        private static readonly List<string> openedURLs = new List<string>();

        static Application()
        {
            StandIn.Engine.Resetting += () => { lock (openedURLs) { openedURLs.Clear(); } };
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static bool isMobilePlatform { get { return true; } }

        public static string version { get { return "1.0.0"; } }

        public static string identifier { get { return "com.pelsarastudios.galagawars"; } }

        public static string bundleIdentifier { get { return identifier; } }

        public static string persistentDataPath { get { return StandIn.Engine.PersistentDataPath; } }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static void OpenURL(string url)
        {
            lock (openedURLs) { openedURLs.Add(url); }
        }

        // Not Unity's: every URL passed to OpenURL since the last StandIn.Engine.Reset, oldest first.
        public static IReadOnlyList<string> OpenedURLs
        {
            get { lock (openedURLs) { return openedURLs.ToArray(); } }
        }
    }
}
