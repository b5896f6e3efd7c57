using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CourseBoundary : MonoBehaviour
{
    /// <summary>For the fadeing in/out</summary>
    private Fader fade;

    /// <summary>Boundary band mesh</summary>
    private Mesh mesh;

    /// <summary>vertices in the buffer</summary>
    private Vector3[] verts;

    /// <summary>Current boundary, lerping towards current target</summary>
    public Vector3[] currentBoundary;

    /// <summary>Currnet boundary lookup target and initializer</summary>
    public Vector3[] currentBoundaryTarg;

    /// <summary>Index to last boundary target used</summary>
    public int idx;

    public List<BoundaryDefinition> history = new List<BoundaryDefinition>();

    public float lineWidth = 10.0f;


    void OnDestroy()
    {
        // The material and mesh made here are owned by this object and destroyed with it.
        Destroy(GetComponent<Renderer>().sharedMaterial);
        Destroy(mesh);
    }

    void Awake()
    {

        fade = gameObject.AddComponent<Fader>();
        fade.Display(false);
        fade.setMaxFade(0.6f);
    }

    public void PromptedUpdate(float raceTime)
    {
        // If we only have it once then it doesn't change
        if (history.Count == 1)
        {
            // Cloned so the lerp never writes into history's arrays.
            currentBoundary = (Vector3[])history[0].Points.Clone();

            if (verts == null)
            {
                createMesh();
            }
            else
            {
                calculateVerts();
            }
        }
        else if (history.Count > 1)
        {

            // Find the index just before the current time;
            while ((idx < history.Count - 1) && (raceTime > history[idx + 1].Time))
            {
                idx++;
            }

            while ((idx > 0) && (raceTime < history[idx].Time))
            {
                idx--;
            }

            currentBoundaryTarg = history[idx].Points;
            // A target with a different point count cannot be lerped point by point, so it is
            // snapped to.
            if (currentBoundaryTarg.Length != currentBoundary.Length)
            {
                currentBoundary = (Vector3[])currentBoundaryTarg.Clone();
            }
            else
            {
                // Lerp towards it
                for (int i = 0; i < currentBoundary.Length; ++i)
                {
                    // Blends a Time.deltaTime fraction per frame, so the boundary eases in rather
                    // than moving at fixed speed.
                    currentBoundary[i] = Vector3.Lerp(currentBoundary[i], currentBoundaryTarg[i], Time.deltaTime);
                }
            }

            if (verts == null)
            {
                createMesh();
            }
            else
            {
                calculateVerts();
            }
        }
    }

    public void SetMaterial(Material mat)
    {
        GetComponent<Renderer>().sharedMaterial = new Material(mat);
    }

    public void createMesh()
    {
        mesh = new Mesh();
        GetComponent<MeshFilter>().sharedMesh = mesh;
        calculateVerts();
        fade.Display(true);
    }

    private void calculateVerts()
    {

        float wid = lineWidth;
        int n = currentBoundary.Length;

        // generate normalized vectors from one point to the next
        Vector3[] fwdVecs = new Vector3[n];
        // Inner ring is indices 0..n-1 (boundary points), outer ring n..2n-1; the outer vertex i
        // sits beyond point i+1.
        verts = new Vector3[2 * n];
        for (int i = 0; i < n; ++i)
        {
            fwdVecs[i] = (currentBoundary[(i + 1) % n] - currentBoundary[i]).normalized;
        }

        Vector3[] outerVerts = new Vector3[n];
        for (int i = 0; i < n; ++i)
        {
            Vector3 v1 = (currentBoundary[(i + 1) % n] - currentBoundary[i]).normalized;
            Vector3 v2 = (currentBoundary[(i + 1) % n] - currentBoundary[(i + 2) % n]).normalized;

            // angle between v1 and v2 vectors over 2
            // sin gives the required length of bisector vector which goes through the outer vertex
            Vector3 avg = (v1 + v2).normalized;
            // Offset along the bisector is width over sin(half the corner angle): a 90 degree
            // corner with width 10 pushes out about 14.1. A straight run makes the angle near 180
            // and sin 1; a doubled-back edge makes it near 0 and the offset huge.
            float x = Mathf.Sin((Vector3.Angle(v1, v2) * Mathf.PI / 180) / 2);
            // The turn direction from the cross product decides which side of the corner the band
            // grows on.
            if (Vector3.Dot(Vector3.Cross(fwdVecs[i], fwdVecs[(i + 1) % n]), Vector3.up) > 0)
            {
                outerVerts[i] = currentBoundary[(i + 1) % n] + wid / x * avg;
            }
            else
            {
                outerVerts[i] = currentBoundary[(i + 1) % n] + wid / x * -avg;
            }

            verts[i] = currentBoundary[i];
            verts[i + n] = outerVerts[i];
        }

        int[] tris = new int[6 * n];

        for (int i = 0; i < n; ++i)
        {
            tris[i * 6] = i;
            tris[i * 6 + 1] = n + i;
            tris[i * 6 + 2] = (i + 1) % n;

            tris[i * 6 + 3] = i;
            // Each segment uses two triangles built from inner i, i+1 and outer vertices i-1 and
            // i, wrapping with modulo so the band closes.
            tris[i * 6 + 4] = ((n - 1) + i) % n + n;
            tris[i * 6 + 5] = n + i;
        }

        Vector2[] uv = new Vector2[2 * n];

        for (int i = 0; i < n; ++i)
        {
            uv[i] = Vector2.zero;
            // U and V go 0 on the inner edge and 1 on the outer, so a texture can fade across the
            // band.
            uv[i + n] = Vector2.one;
        }

        // Cleared before assigning so new triangles never point past an older, shorter vertex
        // array.
        mesh.Clear();
        mesh.vertices = verts;
        mesh.uv = uv;
        mesh.triangles = tris;

        // sort of up is correct (we might need it for lighting), sort out the colours 
        //fyi its automatically normalised
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Something happend we should reset the history
    /// </summary>
    private void Reset()
    {
        history.Clear();
        idx = 0;
        verts = null;
        currentBoundary = null;
        currentBoundaryTarg = null;
    }

    public void UpdateBoundary(float time, Vector3[] boundaryPnts)
    {
        foreach (BoundaryDefinition entry in history)
        {
            // A time already recorded replaces that entry's points instead of adding a duplicate.
            if (Mathf.Approximately(entry.Time, time))
            {
                entry.Points = boundaryPnts;
                return;
            }
        }

        // Didn't find anything that we can overwrite, just add it
        history.Add(new BoundaryDefinition(time, boundaryPnts));

        if (currentBoundary == null)
        {
            // Seeds currentBoundary so the first lerp has something to start from.
            currentBoundary = (Vector3[])boundaryPnts.Clone();
        }
    }
}
