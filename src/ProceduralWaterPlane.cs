/*
 * Builds a flat grid of numX by numY square tiles in the XZ plane, centred on the origin, and
 * gives it to the MeshFilter when Start runs, in edit mode too. Each tile has its own four
 * vertices, a 0..1 texture UV repeated per tile, and a second UV that spans the whole grid. Vertex
 * colours fade from closeColor to edgeColor along fogCurve by distance from the object's origin,
 * and TangentSolver fills in tangents last.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode()]
public class ProceduralWaterPlane : MonoBehaviour 
{
	
    Mesh mesh;
    public AnimationCurve fogCurve;
    public float fogMaxDistance;

    public float tileSize = 100;

    public int numX = 10;
    public int numY = 10;

    public Color closeColor = Color.black;
    public Color edgeColor = new Color(0.2f, 0.2f, 0.2f, 0.3647059f);

    // Use this for initialization
    void Start()
    {
        CreateMesh();
    }

    void CreateMesh()
    {
        mesh = new Mesh();

        Vector3[] verts = new Vector3[numX * numY * 4];
        Vector2[] uvs = new Vector2[verts.Length];
        Vector2[] uv2s = new Vector2[verts.Length];
        int[] tris = new int[(numX * numY) * 6];

        // Centres the grid: numX 10 and tileSize 100 start x at -500 and end at +500, while numX 3
        // spans -150 to 150.
        float worldStartX = -(numX / 2f) * tileSize;
        float worldStartZ = -(numY / 2f) * tileSize;

        //verts
        for (int y = 0; y < numY; y++)
        {
            for (int x = 0; x < numX; x++)
            {
                // Each tile takes four vertices in row-major order: with numX 10, the tile at x 2,
                // y 1 starts at 8 + 40 = 48.
                int idx = (x * 4) + (y * numX) * 4;

                verts[idx] = new Vector3(worldStartX + (x * tileSize), 0, worldStartZ + (y * tileSize));
                verts[idx + 1] = new Vector3(worldStartX + ((x + 1)* tileSize), 0, worldStartZ + (y * tileSize));
                verts[idx + 2] = new Vector3(worldStartX + (x * tileSize), 0, worldStartZ + ((y + 1) * tileSize));
                verts[idx + 3] = new Vector3(worldStartX + ((x + 1) * tileSize), 0, worldStartZ + ((y + 1) * tileSize));

                uvs[idx] = new Vector2(0, 1);
                uvs[idx + 1] = new Vector2(1, 1);
                uvs[idx + 2] = new Vector2(0, 0);
                uvs[idx + 3] = new Vector2(1, 0);

                uv2s[idx] = new Vector2(x / (float)numX, y / (float)numY);
                uv2s[idx + 1] = new Vector2((x + 1) / (float)numX, y / (float)numY);
                uv2s[idx + 2] = new Vector2(x / (float)numX, (y+1) / (float)numY);
                uv2s[idx + 3] = new Vector2((x+1) / (float)numX, (y+1) / (float)numY);
            }
        }

        //tris
        for (int y = 0; y < numY; y++)
        {
            for (int x = 0; x < numX; x++)
            {
                int idx = (x * 4) + (y * numX) * 4;

                int tIdx = (x * 6) + (y * numX) * 6;

                // Each tile gets two triangles, idx-3-1 and idx-2-3, which split the square along
                // its diagonal from corner 0 to corner 3.
                tris[tIdx] = idx;
                tris[tIdx + 1] = idx + 3;
                tris[tIdx + 2] = idx + 1;

                tris[tIdx + 3] = idx;
                tris[tIdx + 4] = idx + 2;
                tris[tIdx + 5] = idx + 3;
            }
        }

        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.uv2 = uv2s;
        mesh.triangles = tris;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();


        mesh.colors = CalculateVertexColors(mesh);
	   
		// Runs after normals are recalculated, because TangentSolver reads the uv and normals
		// already set on the mesh.
		TangentSolver.Solve(mesh);

        GetComponent<MeshFilter>().mesh = mesh;

    }

    Color[] CalculateVertexColors(Mesh mesh)
    {
        Vector3[] verts = mesh.vertices;

        Color[] cols = new Color[verts.Length];

        for (int i = 0; i < verts.Length; i++)
        {
            // Distance is measured from the local origin, so a curve input of 1 is reached at
            // fogMaxDistance; for example, a vertex 250 away with fogMaxDistance 500 evaluates the
            // curve at 0.5.
            cols[i] = Color.Lerp(closeColor, edgeColor, fogCurve.Evaluate(verts[i].magnitude / fogMaxDistance));
        }

        return cols;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
