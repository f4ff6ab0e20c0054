// Stand-in for the ZENLANIX framework's logging (ZENLANIX.Debug): it writes through the engine's
// UnityEngine.Debug.
namespace ZENLANIX
{
	public static class Debug
	{
		public static void Log(object message) { UnityEngine.Debug.Log(message); }
		public static void LogError(object message) { UnityEngine.Debug.LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { UnityEngine.Debug.LogError(string.Format(format, args)); }
	}
}
