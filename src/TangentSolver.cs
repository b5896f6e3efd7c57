/*
 * Computes per-vertex tangents from a mesh's positions, UVs and normals: it adds each triangle's
 * UV-space directions to its three vertices, then orthogonalises the sum against the normal. The
 * mesh must already have uv and normals set.
 */
using UnityEngine;

class TangentSolver
{
	public static void Solve(Mesh mesh)
	{
		int triangleCount = mesh.triangles.Length;
		int vertexCount = mesh.vertices.Length;

		var tan1 = new Vector3[vertexCount];
		var tan2 = new Vector3[vertexCount];

		var tangents = new Vector4[vertexCount];

		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = mesh.uv;
		int[] triangles = mesh.triangles;
		Vector3[] normals = mesh.normals;

		// triangleCount holds the index count, so the loop steps three indices per triangle.
		for (long a = 0; a < triangleCount; a += 3)
		{
			long i1 = triangles[a + 0];
			long i2 = triangles[a + 1];
			long i3 = triangles[a + 2];

			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 v3 = vertices[i3];

			Vector2 w1 = uv[i1];
			Vector2 w2 = uv[i2];
			Vector2 w3 = uv[i3];

			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;

			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;

			float r = 1.0f / (s1 * t2 - s2 * t1);
			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;

			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
		}


		for (long a = 0; a < vertexCount; ++a)
		{
			Vector3 n = normals[a];
			Vector3 t = tan1[a];

			Vector3 tangent =  (t - n * Vector3.Dot(n, t)).normalized;
			tangents[a] = new Vector4(tangent.x, tangent.y, tangent.z);

			// w records handedness: with tangent along +x, bitangent sum along -z and normal
			// (0,1,0), cross(n,t) points along -z, the dot is positive, and w is 1.
			tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? - 1.0f : 1.0f;
		}

		mesh.tangents = tangents;
	}
}
