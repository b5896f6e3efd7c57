// Stand-in for the game engine: Application (platform and folders, settable by the host).
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		public static bool isEditor, isWebPlayer, isPlaying = true;
		public static int targetFrameRate = -1;
		public static string absoluteURL = "";
		public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string persistentDataPath = dataPath, streamingAssetsPath = dataPath + "/StreamingAssets";
		/// <summary>
		/// Only logs the script, where Unity's web player would run it in the page.
		/// </summary>
		public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
	}
}
