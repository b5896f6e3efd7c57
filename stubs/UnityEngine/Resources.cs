// Stand-in for the game engine: Resources (files under Application.dataPath/Resources), TextAsset, AssetBundle, PlayerPrefs, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, bom, data.Length - bom);
			}
		}
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get; private set; }
		internal AssetBundle(Object mainAsset) { this.mainAsset = mainAsset; }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && mainAsset != null) Destroy(mainAsset);
			mainAsset = null;
		}
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f))
			{
				string ext = Path.GetExtension(f).ToLowerInvariant();
				byte[] data = File.ReadAllBytes(f);
				Object o;
				if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
				{
					Texture2D t = new Texture2D(2, 2);
					if (!t.LoadImage(data)) continue;
					o = systemTypeInstance == typeof(Sprite) ? (Object)Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f)) : t;
				}
				else o = new TextAsset(data);
				o.name = stem;
				if (systemTypeInstance.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		/// <summary>
		/// Unloads nothing and returns a new AsyncOperation; Unity frees unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class PlayerPrefs
	{
		public static string GetString(string key) { return ""; } // no stored preferences on this host
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// System.Text.Json also fills public properties, which Unity's JsonUtility leaves unset.
		/// </summary>
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}
}
