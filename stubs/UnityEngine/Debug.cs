// Stand-in for the game engine: Debug (log lines go to the host's log).
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { EngineHost.Log.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogError(object message) { Log("Error: " + message); }
	}
}
