// Stand-in for the game engine: materials and shaders, holding values and drawing nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		public int maximumLOD = -1;

		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Ignores the shader source it is given and makes an unnamed shader.
		/// </summary>
		public Material(string contents) { shader = new Shader(); }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			props = new Dictionary<string, object>(source.props);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>
		/// _Color and _MainTex count as present for any shader, whereas Unity answers from the
		/// material's shader.
		/// </summary>
		public bool HasProperty(string propertyName) { return propertyName == "_Color" || propertyName == "_MainTex" || props.ContainsKey(propertyName); }
		public Color GetColor(string propertyName) { object v; return props.TryGetValue(propertyName, out v) ? (Color)v : Color.white; }
		public Texture GetTexture(string propertyName) { object v; props.TryGetValue(propertyName, out v); return v as Texture; }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { props[propertyName] = matrix; }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { props[propertyName + "_ST"] = offset; }
		public void SetVector(string propertyName, Vector4 vector) { props[propertyName] = vector; }
		public bool SetPass(int pass) { return true; }
	}
}
