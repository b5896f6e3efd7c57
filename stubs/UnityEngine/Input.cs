// Stand-in for the game engine: Input, fed by the host's typed commands (no touches).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static HashSet<string> keys = new HashSet<string>();
		internal static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		internal static float dx, dy, scroll;
		public static Vector3 mousePosition { get; internal set; }

		/// <summary>
		/// Keys clear at the end of each frame, so GetKey sees a key only in the frame it was
		/// typed; Unity keeps it true while held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return keys.Contains(key.ToString().ToLowerInvariant()); }
		public static bool GetKeyDown(KeyCode key) { return GetKey(key); }
		public static bool GetKeyDown(string name) { return keys.Contains(name.ToLowerInvariant()); }
		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		public static bool anyKeyDown { get { return keys.Count > 0 || down.Contains(true); } }
		public static string inputString { get { return string.Concat(keys.Where(k => k.Length == 1)); } }
		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse X" ? dx * 0.1f : axisName == "Mouse Y" ? dy * 0.1f : axisName == "Mouse ScrollWheel" ? scroll : 0f;
		}
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { return default(Touch); }

		internal static void Move(float x, float y)
		{
			dx += x - mousePosition.x;
			dy += y - mousePosition.y;
			mousePosition = new Vector3(x, y, 0f);
		}
		// One-frame input ends; held buttons and the pointer stay.
		internal static void EndFrame()
		{
			keys.Clear();
			down = new bool[3];
			up = new bool[3];
			dx = dy = scroll = 0f;
		}
	}
}
