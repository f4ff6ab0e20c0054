// Stand-in for the Unity engine: Debug writes to standard output, and LogType.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Every line logged, for whoever listens (tests).</summary>
        public static event Action<LogType, string> LogWritten;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[warning] " : "[error] ";
            lock (typeof(Debug)) Console.Out.WriteLine(prefix + text);
            LogWritten?.Invoke(type, text);
            Application.RaiseLogMessage(text, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
    }
}
