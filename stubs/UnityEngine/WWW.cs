// Stand-in for the game engine: WWW downloads (file paths and file:// URLs read at once, http(s) through HttpClient).
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly string address;
		volatile bool done;
		byte[] data = new byte[0];
		string err;
		AssetBundle bundle;

		public WWW(string url)
		{
			address = url;
			string u = url.Replace('\\', '/');
			if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Request(u);
				return;
			}
			if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) u = u.Substring(7);
			if (u.Length > 2 && u[0] == '/' && u[2] == ':') u = u.Substring(1);
			try { data = File.ReadAllBytes(u); }
			catch (Exception) { err = "Couldn't open file " + u; }
			done = true;
		}

		async void Request(string u)
		{
			try
			{
				HttpResponseMessage res = await client.GetAsync(u).ConfigureAwait(false);
				byte[] body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (res.IsSuccessStatusCode) data = body;
				else err = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { err = e.Message; }
			done = true;
		}

		public override bool keepWaiting { get { return !done; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1, where Unity's WWW reports fractional download progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string url { get { return address; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, bom, b.Length - bom);
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.name = Path.GetFileNameWithoutExtension(address);
				return t.LoadImage(bytes) ? t : null;
			}
		}

		/// <summary>
		/// Same readable texture as texture; Unity's gives one whose pixels can't be read.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && done && err == null)
				{
					GameObject go = new GameObject(Path.GetFileNameWithoutExtension(address.Replace('\\', '/')));
					EngineHost.objects.Remove(go); // an asset: outside the scene, its copies active
					bundle = new AssetBundle(go);
				}
				return bundle;
			}
		}

		/// <summary>
		/// Does nothing; Unity's Dispose aborts a pending download.
		/// </summary>
		public void Dispose() { }
	}
}
