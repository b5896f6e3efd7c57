// Stand-in for the game engine: Camera projection math, lights, and the GL/Graphics/quality/system calls (drawing nothing).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic;
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				Camera c = go == null ? null : go.GetComponent<Camera>();
				// Only the object FindWithTag returns is checked; Unity instead gives the first
				// enabled camera among all those tagged MainCamera.
				return c != null && c.enabled ? c : null;
			}
		}

		float W { get { return (targetTexture != null ? targetTexture.width : Screen.width) * rect.width; } }
		float H { get { return (targetTexture != null ? targetTexture.height : Screen.height) * rect.height; } }
		float X0 { get { return (targetTexture != null ? targetTexture.width : Screen.width) * rect.x; } }
		float Y0 { get { return (targetTexture != null ? targetTexture.height : Screen.height) * rect.y; } }
		public float aspect { get { return W / H; } }

		// Half extents of the view at distance z along the camera's forward axis.
		float HalfH(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			Vector3 d = position - transform.position;
			float x = Vector3.Dot(d, r * Vector3.right), y = Vector3.Dot(d, r * Vector3.up), z = Vector3.Dot(d, r * Vector3.forward);
			float h = HalfH(z);
			return new Vector3(X0 + (x / (h * aspect) + 1f) * 0.5f * W, Y0 + (y / h + 1f) * 0.5f * H, z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			float h = HalfH(position.z);
			float x = ((position.x - X0) / W * 2f - 1f) * h * aspect, y = ((position.y - Y0) / H * 2f - 1f) * h;
			return transform.position + r * Vector3.right * x + r * Vector3.up * y + r * Vector3.forward * position.z;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.rotation * Vector3.forward : (o - transform.position).normalized);
		}

		public Ray ViewportPointToRay(Vector3 position) { return ScreenPointToRay(new Vector3(X0 + position.x * W, Y0 + position.y * H, 0f)); }

		/// <summary>
		/// Draws nothing, unlike Unity, which renders the camera's view on this call.
		/// </summary>
		public void Render() { }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class LensFlare : Behaviour
	{
		public Color color = Color.white;
		public float brightness = 1f;
	}

	public static class GL
	{
		public const int LINES = 1, QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { }
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Unity reports the machine's RAM in megabytes; this gives the .NET runtime's available
		/// memory in MiB instead.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
	}
}
