// Stand-in for the game engine: the enumerations scripts use.
namespace UnityEngine
{
	/// <summary>
	/// Only the values scripts use; Unity's enums have many more members.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum HideFlags { None = 0, HideAndDontSave = 61 }
	public enum PrimitiveType { Cube = 3 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum KeyCode { B = 98, C = 99, D = 100, E = 101, F = 102, T = 116, V = 118, X = 120, Z = 122, Minus = 45, Equals = 61, Plus = 43, Keypad0 = 256, Keypad1 = 257, F1 = 282, F2 = 283, LeftControl = 306 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
