// Stand-in for the Unity engine (UnityEngine): Application, Debug, Screen, SystemInfo, Network, Handheld, Resources and related enums. Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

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
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Spanish = 34,
        Unknown = 42
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum AndroidActivityIndicatorStyle
    {
        DontShow = -1,
        Large = 0,
        InversedLarge = 1,
        Small = 2,
        InversedSmall = 3
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        // Host-settable (read-only in Unity).
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; set; } = true;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "bigtime";
        public static string companyName { get; set; } = "";
        public static string identifier { get; set; } = "";
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // The last URL passed to OpenURL (host-facing helper, not in Unity).
        public static string LastOpenedUrl { get; private set; }

        // Whether Quit was called (host-facing helper, not in Unity).
        public static bool QuitRequested { get; private set; }

        private static string persistentPath;

        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bigtime");
                }
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        public static void Quit(int exitCode) { Quit(); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            LogCallback threaded = logMessageReceivedThreaded;
            if (handler != null)
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("[Error] logMessageReceived handler failed: " + e.Message);
                }
            }
            if (threaded != null)
            {
                try
                {
                    threaded(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("[Error] logMessageReceivedThreaded handler failed: " + e.Message);
                }
            }
        }
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, Format(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Format(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, Format(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            string stack = exception.StackTrace ?? "";
            lock (gate)
            {
                Console.Out.WriteLine("[Error] " + condition + (stack.Length > 0 ? Environment.NewLine + stack : ""));
            }
            Application.RaiseLog(condition, stack, LogType.Exception);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, Format(message));
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }

        private static string Format(object message) { return message == null ? "Null" : message.ToString(); }

        private static void Write(LogType type, string message)
        {
            string prefix;
            switch (type)
            {
                case LogType.Warning: prefix = "[Warning] "; break;
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception: prefix = "[Error] "; break;
                default: prefix = "[Log] "; break;
            }
            lock (gate)
            {
                Console.Out.WriteLine(prefix + message);
            }
            string stack = type == LogType.Log ? "" : Environment.StackTrace;
            Application.RaiseLog(message, stack, type);
        }
    }

    public static class Screen
    {
        // Host-settable (read-only in Unity). A portrait phone by default.
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        private static string deviceId;

        // Stable across runs: derived from the machine and user names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes("unity-device:" + Environment.MachineName + "/" + Environment.UserName));
                    var sb = new StringBuilder();
                    foreach (byte b in hash) sb.Append(b.ToString("x2"));
                    deviceId = sb.ToString();
                }
                return deviceId;
            }
        }

        public static string deviceModel { get; set; } = "Unity stand-in device";
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static bool supportsVibration { get { return false; } }
    }

    public struct NetworkPlayer
    {
        internal NetworkPlayer(string ip) { ipAddress = ip; }

        public string ipAddress { get; private set; }
        public int port { get { return 0; } }
    }

    public static class Network
    {
        private static string address;

        // The machine's first up, non-loopback IPv4 address, else 127.0.0.1.
        public static NetworkPlayer player
        {
            get
            {
                if (address == null) address = FindAddress();
                return new NetworkPlayer(address);
            }
        }

        private static string FindAddress()
        {
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (ua.Address.AddressFamily == AddressFamily.InterNetwork) return ua.Address.ToString();
                    }
                }
            }
            catch (Exception)
            {
                // fall through to loopback
            }
            return "127.0.0.1";
        }
    }

    public static class Handheld
    {
        // Host-facing view of the platform activity indicator.
        public static bool ActivityIndicatorVisible { get; private set; }
        public static AndroidActivityIndicatorStyle ActivityIndicatorStyle { get; private set; } = AndroidActivityIndicatorStyle.DontShow;

        public static void StartActivityIndicator()
        {
            ActivityIndicatorVisible = ActivityIndicatorStyle != AndroidActivityIndicatorStyle.DontShow;
        }

        public static void StopActivityIndicator() { ActivityIndicatorVisible = false; }
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { ActivityIndicatorStyle = style; }
        public static int GetActivityIndicatorStyle() { return (int)ActivityIndicatorStyle; }
        public static void Vibrate() { }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public override string ToString() { return text; }
    }

    // Loads text assets from a folder on disk (host-settable RootPath, default $UNITY_RESOURCES).
    public static class Resources
    {
        private static readonly string[] extensions = { "", ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        public static string RootPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_RESOURCES");

        public static Object Load(string path) { return Load(path, typeof(TextAsset)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(RootPath) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in extensions)
            {
                string file = Path.Combine(RootPath, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2,
        TooManyItems = 3,
        SizeLimitReached = 4,
        TooManyRequests = 5,
        InvalidData = 6,
        UnsupportedPlatform = 7
    }

    // Events are not sent anywhere: they are written to the log.
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, (IDictionary<string, object>)null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, Vector3 position)
        {
            return CustomEvent(customEventName, new Dictionary<string, object> { { "x", position.x }, { "y", position.y }, { "z", position.z } });
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            var parts = new List<string>();
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> p in eventData) parts.Add(p.Key + "=" + (p.Value == null ? "null" : p.Value.ToString()));
            }
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
