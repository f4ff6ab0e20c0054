/*
 * Routes each log level to the matching UnityEngine.Debug call; the Format variants build the text
 * with string.Format first.
 */
namespace FC
{
    /// <summary>
    /// The game's logging: every line goes through UnityEngine.Debug.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            // Fully qualified because inside this class the name Debug refers to FC.Debug itself.
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            // string.Format throws FormatException when a placeholder index has no matching
            // argument, before anything is logged.
            UnityEngine.Debug.Log(string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(string.Format(format, args));
        }
    }
}
