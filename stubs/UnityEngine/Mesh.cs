// Stand-in for the game engine: meshes as data and the renderers that hold materials (drawing nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector2[] uv0 = new Vector2[0], uv1 = new Vector2[0];
		Vector4[] tan = new Vector4[0];
		Color[] col = new Color[0];
		int[] tri = new int[0];

		public Vector3[] vertices { get { return (Vector3[])v.Clone(); } set { v = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])n.Clone(); } set { n = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uv0.Clone(); } set { uv0 = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])uv1.Clone(); } set { uv1 = (Vector2[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])tan.Clone(); } set { tan = (Vector4[])value.Clone(); } }
		public Color[] colors { get { return (Color[])col.Clone(); } set { col = (Color[])value.Clone(); } }
		public int[] triangles { get { return (int[])tri.Clone(); } set { tri = (int[])value.Clone(); } }
		public int vertexCount { get { return v.Length; } }

		internal Mesh Copy() { return new Mesh { name = name + " Instance", v = v, n = n, uv0 = uv0, uv1 = uv1, tan = tan, col = col, tri = tri }; }

		public void Clear() { v = new Vector3[0]; n = new Vector3[0]; uv0 = new Vector2[0]; uv1 = new Vector2[0]; tan = new Vector4[0]; col = new Color[0]; tri = new int[0]; }
		/// <summary>
		/// Does nothing, as this mesh keeps no bounds; Unity recomputes them from the vertices.
		/// </summary>
		public void RecalculateBounds() { }

		public void RecalculateNormals()
		{
			n = new Vector3[v.Length];
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 f = Vector3.Cross(v[tri[i + 1]] - v[tri[i]], v[tri[i + 2]] - v[tri[i]]);
				n[tri[i]] += f; n[tri[i + 1]] += f; n[tri[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
		}

		/// <summary>
		/// The submesh index is ignored and the whole triangle list replaced; Unity keeps a list
		/// per submesh.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh) { tri = (int[])triangles.Clone(); }
		public void SetTriangles(List<int> triangles, int submesh) { tri = triangles.ToArray(); }
		public void SetVertices(List<Vector3> inVertices) { v = inVertices.ToArray(); }
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv0 = uvs.ToArray(); else uv1 = uvs.ToArray(); }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		Mesh own;

		public Mesh mesh
		{
			get
			{
				if (!ReferenceEquals(own, sharedMesh) || own == null) own = sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
				return own;
			}
			set { own = sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
		bool own;

		/// <summary>
		/// Checks only enabled and active, while Unity's isVisible is true only when some camera
		/// sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; own = false; }
		}

		public Material material
		{
			get
			{
				if (!own) { Material m = sharedMaterial; sharedMaterial = m == null ? new Material(Shader.Find("Standard")) : new Material(m) { name = m.name + " (Instance)" }; own = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; own = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public float[] blendShapeWeights = new float[0];

		public void SetBlendShapeWeight(int index, float value)
		{
			if (index >= blendShapeWeights.Length) Array.Resize(ref blendShapeWeights, index + 1);
			blendShapeWeights[index] = value;
		}
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public Color startColor = Color.white, endColor = Color.white;
		public float startWidth = 1, endWidth = 1;

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}
}
