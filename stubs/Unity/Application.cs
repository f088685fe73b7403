// Stand-in for the Unity engine (UnityEngine): Application, Debug, SystemInfo, Network, Handheld and Analytics. Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Warning and Assert, which this stub leaves out, so only Error, Log
    /// and Exception can reach a handler.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Log = 3,
        Exception = 4
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        /// <summary>
        /// Unity also defines ReachableViaCarrierDataNetwork, which this stub does not, so
        /// reachability here is either none or local network.
        /// </summary>
        ReachableViaLocalAreaNetwork = 2
    }

    public enum AndroidActivityIndicatorStyle
    {
        Small = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Host-settable (read-only in Unity).
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Unity passes the URL to the platform to open, usually in a browser, while this stub only
        /// writes it to the log.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("[Error] logMessageReceived handler failed: " + e.Message);
            }
        }
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        public static void Log(object message) { Write(LogType.Log, "[Log] ", message); }
        public static void LogError(object message) { Write(LogType.Error, "[Error] ", message); }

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

        private static void Write(LogType type, string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
            {
                Console.Out.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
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
                    deviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return deviceId;
            }
        }
    }

    public struct NetworkPlayer
    {
        public string ipAddress { get; internal set; }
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
                return new NetworkPlayer { ipAddress = address };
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

    // No activity indicator is shown.
    public static class Handheld
    {
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
    }
}

namespace UnityEngine.Analytics
{
    // Events are not sent anywhere: they are written to the log.
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parts = new List<string>();
            foreach (KeyValuePair<string, object> p in eventData) parts.Add(p.Key + "=" + (p.Value == null ? "null" : p.Value.ToString()));
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", parts) + "}");
        }
    }
}
