using UnityEngine;

/// <summary>
/// The vertices and normals of a source mesh, kept for morphing.
/// </summary>
public class MeshData
{
	public Vector3[] vertices;
	public Vector3[] normals;

	public MeshData(Mesh mesh)
	{
		vertices = mesh.vertices;
		normals = mesh.normals;
	}
}
