// Stand-in for the Unity engine: Debug (raises Application.logMessageReceived; prints to stderr only when UNITY_LOG is set).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Only Log, LogError and LogException are offered here; Unity's Debug also has LogWarning
        /// and LogFormat, among others.
        /// </summary>
        public static void Log(object message) { Write(message, LogType.Log, ""); }
        public static void LogError(object message) { Write(message, LogType.Error, ""); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? ""); }

        // Nothing is drawn.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_LOG")))
                Console.Error.WriteLine("[" + type + "] " + text + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
