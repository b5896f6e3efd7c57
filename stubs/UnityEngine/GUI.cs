// Stand-in for the game engine: the immediate-mode GUI (texts go to the host's screen) and text components.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static int depth;

		public static void Label(Rect position, string text, GUIStyle style) { EngineHost.AddGuiText(text); }
		public static bool Button(Rect position, string text) { return Button(position, text, null); }
		/// <summary>
		/// Never reports a click and always returns false, where Unity returns true on the frame
		/// the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(text)) EngineHost.AddGuiText("[" + text + "]");
			return false;
		}
		public static void DrawTexture(Rect position, Texture image) { if (image != null) EngineHost.AddGuiText("<" + image.name + ">"); }
	}

	public class GUISkin : Object
	{
		public GUIStyle GetStyle(string styleName) { return styleName; }
	}

	[System.Serializable]
	public class GUIStyle
	{
		public string name = "";
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}
