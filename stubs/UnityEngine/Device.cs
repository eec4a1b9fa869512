// Stand-in for Unity's input and device types (Input, Touch, TouchScreenKeyboard, ScreenCapture,
// WebCamTexture, the location service, AndroidJavaClass/Object): plain stand-ins that answer with this machine's values
// where there are any (and with the push token the phone was given, StandIn.Firebase; the position that the run's
// GAME_LOCATION setting gives as "latitude,longitude"), or do nothing. There is no input unless the host queues a key press.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began = 0, Moved = 1 }

    public struct Touch
    {
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        static readonly object gate = new object();
        static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        static Input() { Lifecycle.BeforeFrame += NextFrame; }

        static void NextFrame()
        {
            lock (gate)
            {
                down.Clear();
                down.UnionWith(queued);
                queued.Clear();
            }
        }

        /// <summary>For the host: a key press that GetKeyDown reports during the next frame only
        /// (the phone's Back button is KeyCode.Escape).</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            lock (gate) queued.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            lock (gate) return down.Contains(key);
        }

        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static LocationService location { get; } = new LocationService();
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
    }

    /// <summary>The phone's position: the run's GAME_LOCATION setting ("latitude,longitude"), read when the
    /// service starts. With no setting, location is off on this device and the service fails to start.</summary>
    public class LocationService
    {
        public bool isEnabledByUser => Position() != null;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        public void Start()
        {
            var p = Position();
            if (p == null) { status = LocationServiceStatus.Failed; return; }
            lastData = new LocationInfo { latitude = p.Value.x, longitude = p.Value.y };
            status = LocationServiceStatus.Running;
        }

        static Vector2? Position()
        {
            string[] parts = (Environment.GetEnvironmentVariable("GAME_LOCATION") ?? "").Split(',');
            return parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float lat)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float lon) ? new Vector2(lat, lon) : (Vector2?)null;
        }
    }

    public class TouchScreenKeyboard
    {
        public static bool visible => false;
        public static Rect area => Rect.zero;
    }

    public static class ScreenCapture
    {
        /// <summary>Writes the screen as a PNG at the end of the frame. Nothing is drawn, so the
        /// image is black, of the screen's size. A relative name goes under persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            int w = Screen.width, h = Screen.height;
            Action write = null;
            write = () =>
            {
                Lifecycle.BeforeFrame -= write;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, BlankPng(w, h));
                }
                catch (Exception e) { Lifecycle.Report(e); }
            };
            Lifecycle.BeforeFrame += write;
        }

        internal static byte[] BlankPng(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, width);
            BigEndian(ihdr, 4, height);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 2;   // RGB
            Chunk(png, "IHDR", ihdr);
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];   // filter byte 0, then black pixels
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            var crc = new byte[4];
            BigEndian(crc, 0, (int)Crc32.Compute(head.AsSpan(4, 4), data));
            s.Write(crc);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    internal static class Crc32
    {
        static readonly uint[] table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static uint Compute(ReadOnlySpan<byte> a, ReadOnlySpan<byte> b = default)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte x in a) c = table[(c ^ x) & 0xFF] ^ (c >> 8);
            foreach (byte x in b) c = table[(c ^ x) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }

    public struct WebCamDevice
    {
        internal WebCamDevice(string name) { this.name = name; }
        public string name { get; }
        public bool isFrontFacing => false;
    }

    public class WebCamTexture : Texture
    {
        internal WebCamTexture() { }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            // No frame ever arrives, so the size stays Unity's size before the first frame.
            widthField = heightField = 16;
        }

        /// <summary>This machine's video devices (Linux video4linux), none elsewhere.</summary>
        public static WebCamDevice[] devices
        {
            get
            {
                const string dir = "/sys/class/video4linux";
                if (!Directory.Exists(dir)) return new WebCamDevice[0];
                return Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.Ordinal).Select(d =>
                {
                    string f = Path.Combine(d, "name");
                    return new WebCamDevice(File.Exists(f) ? File.ReadAllText(f).Trim() : Path.GetFileName(d));
                }).ToArray();
            }
        }

        public void Play() { }
        public void Stop() { }
        public bool videoVerticallyMirrored => false;
        public int videoRotationAngle => 0;
    }

    /// <summary>A Java object on a phone. Here calls return default values; a call that returns
    /// an object returns a plain one, the default Locale answers from the current culture, and the launching
    /// intent's BK_DATA extra (a tapped push) is the run's GAME_LAUNCH_PUSH setting.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        internal AndroidJavaObject(string className, bool plain) { this.className = className ?? ""; }

        public T Call<T>(string methodName, params object[] args) => className == "android.content.Intent" && methodName == "getStringExtra" && "BK_DATA".Equals(args[0])
            ? (T)(object)Environment.GetEnvironmentVariable("GAME_LAUNCH_PUSH") : Answer<T>(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public void CallStatic(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName);
        public void Dispose() { }

        T Answer<T>(string member)
        {
            if (className == "java.util.Locale" && typeof(T) == typeof(string))
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (member == "getLanguage")
                    return (T)(object)(culture.Name == "" ? "en" : culture.TwoLetterISOLanguageName);
                if (member == "getCountry")
                    return (T)(object)Country(culture);
            }
            if (className == StandIn.Firebase.InstanceIdClass && member == "getToken" && typeof(T) == typeof(string))
                return (T)(object)StandIn.Firebase.Token;
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(member == "getIntent" ? "android.content.Intent" : (className == "java.util.Locale" && member == "getDefault") || (className == StandIn.Firebase.InstanceIdClass && member == "getInstance") ? className : "", true);
            return default;
        }

        static string Country(CultureInfo culture)
        {
            if (culture.IsNeutralCulture || culture.Name == "") return "";
            try { return new RegionInfo(culture.Name).TwoLetterISORegionName; }
            catch (ArgumentException) { return ""; }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The phone's push registration (Firebase Cloud Messaging): the token this install was given, which the
    /// game reads through FirebaseInstanceId.getInstance().getToken(). A fresh one a run; the host may set another.</summary>
    public static class Firebase
    {
        internal const string InstanceIdClass = "com.google.firebase.iid.FirebaseInstanceId";

        public static string Token { get; set; } = Guid.NewGuid().ToString("N") + ":APA91b" + Guid.NewGuid().ToString("N");
    }
}
