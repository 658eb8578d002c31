// Stand-in for the engine's Application and Debug: Quit asks the host to stop; each log call
// prints one line to standard output, marked by its level, and raises logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isPlaying => true;

        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.QuitRequested = true;
        }

        internal static void Log(LogType type, string message)
        {
            Console.WriteLine($"[{type.ToString().ToLowerInvariant()}] {message}");
            // The stack trace passed is always empty in this stub; Unity passes one.
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Application.Log(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Application.Log(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Application.Log(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}");
        /// <summary>
        /// Draws nothing in this stub; Unity shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
    }
}
