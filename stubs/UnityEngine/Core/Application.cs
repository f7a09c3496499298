// Stand-in for UnityEngine.Application, Screen, SystemInfo and Debug: the host sets the data folder
// and the screen size; log lines go to Application.logMessageReceived (the host prints them).
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player");

        /// <summary>The save folder; the setter is for the host and the tests (not Unity API).</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath;
            set => _persistentDataPath = value;
        }

        public static bool isEditor => false;

        /// <summary>The host is always the running player.</summary>
        public static bool isPlaying => true;

        public static string identifier => "com.example.game";

        /// <summary>No browser here: the link is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void Log(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);
    }

    public static class Screen
    {
        /// <summary>Screen size in pixels; the setters are for the host (not Unity API).</summary>
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        // A hash of the machine name that stays the same from start to start (string.GetHashCode
        // changes with every process).
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)), 0, 4).ToLowerInvariant() + "-device";
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(Text(message), "", LogType.Log);

        public static void LogWarning(object message) => Application.Log(Text(message), "", LogType.Warning);

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message) => Application.Log(Text(message), Environment.StackTrace, LogType.Error);

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) =>
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
