// Stand-in for Unity's static services: Time (a fixed step a frame, with no real sleep),
// Debug (to the console), Application and its data paths under a folder the run sets,
// PlayerPrefs in a file, Screen, SystemInfo and the exception Unity throws.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The fixed step that each frame advances game time by.</summary>
        public const float Step = 1f / 30f;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity's realtimeSinceStartup follows the wall clock; here it equals unscaledTime, so it
        /// advances by exactly Step each frame, however long the frame really took.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float deltaTime => Step;
        /// <summary>
        /// Unity's default fixedDeltaTime is 0.02 seconds; this stub starts it at Step (1/30 s),
        /// the same as the frame step.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Step;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            frameCount = 0; time = 0; unscaledTime = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += Step;
        }
    }

    /// <summary>
    /// Unity's LogType also has Assert between Error and Warning, so here Warning, Log and
    /// Exception each have a value one lower than in Unity.
    /// </summary>
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>When false, plain Log messages are not written to the console.</summary>
        public static bool WriteLogs { get; set; } = true;

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Log && !WriteLogs) return;
            var w = type == LogType.Log ? Console.Out : Console.Error;
            w.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void Break() { }
    }

    public enum RuntimePlatform { Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string root;

        /// <summary>The folder the run keeps its data under (the start's setting; tests use a fresh temporary one).</summary>
        public static string DataRoot
        {
            get
            {
                if (root == null)
                    DataRoot = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
                return root;
            }
            set
            {
                root = Path.GetFullPath(value);
                Directory.CreateDirectory(persistentDataPath);
                Directory.CreateDirectory(temporaryCachePath);
                PlayerPrefs.Reload();
            }
        }

        public static string persistentDataPath => Path.Combine(DataRoot, "persistent");
        public static string temporaryCachePath => Path.Combine(DataRoot, "cache");
        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool runInBackground { get; set; }
        /// <summary>Reachability of the network; the host can switch it off.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>URLs the game asked the OS to open; a phone would hand them to the browser.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }

        public static bool QuitRequested { get; private set; }
        internal static void Reset()
        {
            QuitRequested = false;
            OpenedUrls.Clear();
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>
        /// In a Unity player, Quit ends the application; here it only sets QuitRequested and
        /// broadcasts OnApplicationQuit once, and the process keeps running.
        /// </summary>
        public static void Quit() { if (QuitRequested) return; QuitRequested = true; Lifecycle.Broadcast("OnApplicationQuit"); }

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod?.Invoke("", false, "Advertising identifier not available");
            return false;
        }
    }

    /// <summary>PlayerPrefs kept in one JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        internal static void Reload() => values = null;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    values = JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) ?? values;
                return values;
            }
        }

        /// <summary>
        /// Unity keeps PlayerPrefs changes in memory until Save or quit; this stub rewrites the
        /// JSON file on every set and delete.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and come from the display; here they are a
        /// fixed 1080 by 1920 that the host may set.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName.GetHashCode().ToString("x8") + "0000000000000000";
        public static string deviceModel => "Linux " + Environment.OSVersion.Version;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
