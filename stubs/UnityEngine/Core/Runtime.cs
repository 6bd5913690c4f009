// Stand-in for UnityEngine.Time, Application, Debug, Screen and SystemInfo: simulated time, real paths, log to stderr.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch sinceStartup = Stopwatch.StartNew();

        /// <summary>Simulated: the current frame's time; it grows by deltaTime each frame.</summary>
        public static float time => (float)Engine.clock;

        /// <summary>1 / Application.targetFrameRate (30 frames a second when it is not set).</summary>
        public static float deltaTime => Engine.DeltaTime;

        /// <summary>Real seconds since the program started.</summary>
        public static float realtimeSinceStartup => (float)sinceStartup.Elapsed.TotalSeconds;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        private static bool quitCancelled;

        /// <summary>UNITY_PERSISTENT_DATA_PATH, else ~/.config/unity3d/editor; created if missing.</summary>
        public static string persistentDataPath => Folder("UNITY_PERSISTENT_DATA_PATH",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "editor"));

        /// <summary>UNITY_TEMPORARY_CACHE_PATH, else a folder under the system temp folder; created if missing.</summary>
        public static string temporaryCachePath => Folder("UNITY_TEMPORARY_CACHE_PATH",
            Path.Combine(Path.GetTempPath(), "unity3d", "editor"));

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        private static string Folder(string setting, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(setting);
            if (string.IsNullOrEmpty(path)) path = fallback;
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>-1 (not set) as in Unity; Time.deltaTime follows it.</summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>State the host or a test sets.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Calls OnApplicationQuit on the active objects; unless one cancels, sets Host.QuitRequested.</summary>
        public static void Quit()
        {
            quitCancelled = false;
            Engine.ApplicationQuit();
            if (!quitCancelled) Host.QuitRequested = true;
        }

        public static void CancelQuit() => quitCancelled = true;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    public static class Debug
    {
        /// <summary>False, as in a release player; the host or a test may set it.</summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));

        private static void Write(string level, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.Error.WriteLine("[" + level + "] " + text);
            Host.RaiseLogged(level, text);
        }
    }

    public static class Screen
    {
        /// <summary>1920x1080 unless the host, a test or SetResolution changes it.</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(1920, 1080, false);
    }

    public static class SystemInfo
    {
        private static string id;

        /// <summary>The machine id (/etc/machine-id), else a stable hash of the machine name.</summary>
        public static string deviceUniqueIdentifier => id ??= ReadId();

        private static string ReadId()
        {
            foreach (var file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                try
                {
                    string text = File.ReadAllText(file).Trim();
                    if (text.Length > 0) return text;
                }
                catch (Exception) { }
            }
            byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
