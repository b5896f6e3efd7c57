/*
 * Builds a ribbon mesh that trails a yacht along the points in centralVerts and reshapes it every
 * frame. Start finds the parent's YachtController, and CreateMesh lays a straight centre line,
 * fills the vertices and fixes the triangle list once. LateUpdate then rebuilds only positions and
 * UVs, using CalculateVerts2 for a constant-width catamaran wake or CalculateVerts for a widening
 * one. Vertices sit in three runs of wakeLength: the centre line, one side and the other side.
 */
using UnityEngine;

public class Wake : MonoBehaviour
{
    public bool catamaran;
    public float catwidth = 1f; // width of the cat wake
    public bool offsetZSeq = true;
    public float wakeWidthScale = 1;
    public float waveAmplitude = 0.5f;
    public int MAXLEN = 16;
    public int wakeLength = 18;
    public bool showWakes = true;
    /// <summary>
    /// Shared by every Wake instance. Each Awake with offsetZSeq set takes the next value, so
    /// successive wakes sit 0.1 units apart in local height: the third is at 0.2.
    /// </summary>
    private static int rq = 0;

    // Use this for initialization
    void Awake()
    {
        verts = new Vector3[this.wakeLength * 3];
        uv = new Vector2[this.wakeLength * 3];
        uv2 = new Vector2[this.wakeLength * 3];
        this.rend = base.GetComponent<Renderer>();
        base.GetComponent<Renderer>().enabled = false;

        if (offsetZSeq)
        {
            base.transform.localPosition = new Vector3(0, rq * 0.1f, 0);
            rq++;
        }
    }

    void Start()
    {
        // The wake must be a child of an object carrying a YachtController, whose distTravelled
        // drives the texture coordinate.
        this.yachtLink = this.transform.parent.GetComponent<YachtController>();
        this.CreateMesh();
    }
    void CreateMesh()
    {
        // The mesh has to exist before CalculateVerts runs, because that method writes straight
        // into it.
        this.mesh = new Mesh();
        this.centralVerts = new Vector3[this.wakeLength];
        this.centralVel = 3f;
        for (int i = 0; i < this.wakeLength; i++)
        {
            // Starting points are distinct and lie along z from -10 in 0.1 steps, for example -10
            // to -8.3 for 18 points, so every tangent in the first pass has a direction.
            this.centralVerts[i] = new Vector3(0f, 0f, -10f + i * 0.1f);
        }
        if (this.catamaran)
        {
            this.CalculateVerts2();
        }
        else
        {
            this.CalculateVerts();
        }
        int[] triangles = new int[12 * (this.wakeLength - 1)];
        // Each segment j gives two triangles joining the centre run to one side run and two
        // joining it to the other. The loop starts at 1 because side vertices are only placed for
        // i > 0.
        for (int j = 1; j < this.wakeLength - 1; j++)
        {
            int k = j * 12;
            triangles[k] = j;
            triangles[k + 1] = this.wakeLength + j;
            triangles[k + 2] = this.wakeLength + 1 + j;
            triangles[k + 3] = j;
            triangles[k + 4] = this.wakeLength + 1 + j;
            triangles[k + 5] = j + 1;
            triangles[k + 6] = j;
            triangles[k + 7] = j + this.wakeLength * 2 + 1;
            triangles[k + 8] = j + this.wakeLength * 2;
            triangles[k + 9] = j;
            triangles[k + 10] = j + 1;
            triangles[k + 11] = j + this.wakeLength * 2 + 1;
        }
        this.mesh.triangles = triangles;
        this.mesh.RecalculateNormals();
        this.mesh.RecalculateBounds();
        base.GetComponent<MeshFilter>().sharedMesh = this.mesh;
    }

    //  Cat wake
    void CalculateVerts2()
    {
        Vector3 tangent;
        int i = 0;
        float dv = 0f;
        for (i = 0; i < this.wakeLength; i++)
        {
            if (i == 0)
            {
                // The u coordinate starts at the boat's distance travelled over 26 and falls by
                // each segment's length over 26 toward the tail, so after 52 units travelled the
                // head reads 2 and the texture keeps its place relative to that distance.
                dv = this.yachtLink.distTravelled / 26f;
            }
            else
            {
                dv -= ((this.centralVerts[i] - this.centralVerts[i - 1]).magnitude / 26f);
            }
            this.uv[i] = new Vector2(dv, 0.5f);
            // uv2 runs from 0 at the head to 1 at the tail, and across the wake it is 0.5 on the
            // centre line, 1 on one side and 0 on the other.
            this.uv2[i] = new Vector2(1f * i / (this.wakeLength - 1), 0.5f);
            this.verts[i] = this.centralVerts[i];
            if (i == 0)
            {
                // The direction is a forward difference at the head, a central difference inside
                // and a backward difference at the tail, so wakeLength must be at least 2.
                tangent = (this.centralVerts[1] - this.centralVerts[0]).normalized;
            }
            else if (i < this.wakeLength - 1 && i > 0)
            {
                tangent = (this.centralVerts[i + 1] - this.centralVerts[i - 1]).normalized;
            }
            else
            {
                tangent = (this.centralVerts[i] - this.centralVerts[i - 1]).normalized;
            }
            // Turning the direction 90 degrees in the horizontal plane gives the sideways offset,
            // here the same catwidth for every point.
            tangent = this.catwidth * new Vector3(-tangent.z, 0, tangent.x);
            if (i > 0)
            {
                // Side vertices sit beside the midpoint of the previous and current centre points,
                // not beside the centre point itself.
                this.verts[i + this.wakeLength] = (this.centralVerts[i - 1] + this.centralVerts[i]) / 2f + tangent;
                this.verts[i + 2 * this.wakeLength] = (this.centralVerts[i - 1] + this.centralVerts[i]) / 2f - tangent;
                this.uv[i + this.wakeLength] = new Vector2(dv - 0.2f, 1f);
                this.uv2[i + this.wakeLength] = new Vector2(1f * i / (this.wakeLength - 1), 1f);
                this.uv[i + 2 * this.wakeLength] = new Vector2(dv - 0.2f, 0f);
                this.uv2[i + 2 * this.wakeLength] = new Vector2(1f * i / (this.wakeLength - 1), 0f);
            }
        }
        this.mesh.vertices = this.verts;
        this.mesh.uv = this.uv;
        this.mesh.uv2 = this.uv2;
        this.mesh.RecalculateBounds();
    }

    void CalculateVerts()
    {
        Vector3 tangent;
        int i = 0;
        float dv = 0f;
        for (i = 0; i < this.wakeLength; i++)
        {
            if (i == 0)
            {
                dv = this.yachtLink.distTravelled / 26f;
            }
            else
            {
                dv -= ((this.centralVerts[i] - this.centralVerts[i - 1]).magnitude / 26f);
            }
            this.uv[i] = new Vector2(dv, 0.5f);
            this.uv2[i] = new Vector2(1f * i / (this.wakeLength - 1), 0.5f);
            this.verts[i] = this.centralVerts[i];
            if (i == 0)
            {
                tangent = (this.centralVerts[1] - this.centralVerts[0]).normalized;
            }
            else if (i < this.wakeLength - 1 && i > 0)
            {
                tangent = (this.centralVerts[i + 1] - this.centralVerts[i - 1]).normalized;
            }
            else
            {
                tangent = (this.centralVerts[i] - this.centralVerts[i - 1]).normalized;
            }
            // Half-width grows with index as 0.05 times the total length times i, capped at 5
            // times i. With length 10 and i 4 this gives 2.
            float len = 0.2f * (this.centralVerts[this.wakeLength - 1] - this.centralVerts[0]).magnitude;
            tangent = this.wakeWidthScale * Mathf.Clamp(len * 0.25f * i, 0f, 5f * i) * new Vector3(-tangent.z, 0, tangent.x);
            if (i > 0)
            {
                this.verts[i + this.wakeLength] = (this.centralVerts[i - 1] + this.centralVerts[i]) / 2f + tangent;
                this.verts[i + 2 * this.wakeLength] = (this.centralVerts[i - 1] + this.centralVerts[i]) / 2f - tangent;
                this.uv[i + this.wakeLength] = new Vector2(dv - 0.2f, 1f);
                this.uv2[i + this.wakeLength] = new Vector2(1f * i / (this.wakeLength - 1), 1f);
                this.uv[i + 2 * this.wakeLength] = new Vector2(dv - 0.2f, 0f);
                this.uv2[i + 2 * this.wakeLength] = new Vector2(1f * i / (this.wakeLength - 1), 0f);
            }
        }
        this.mesh.vertices = this.verts;
        this.mesh.uv = this.uv;
        this.mesh.uv2 = this.uv2;
        this.mesh.RecalculateBounds();
    }

    /// <summary>
    /// Only vertex data is rebuilt here. The triangle list from CreateMesh stays valid because the
    /// vertex count never changes.
    /// </summary>
    void LateUpdate()
    {
        if (catamaran)
        {
            this.CalculateVerts2();
        }
        else
        {
            this.CalculateVerts();
        }
    }

    // Variables
    private YachtController yachtLink;
    public Renderer rend;
    private Mesh mesh;
    public Vector3[] centralVerts;
    public float centralVel;
    private Vector3[] verts;
    private Vector2[] uv;
    private Vector2[] uv2;
}
