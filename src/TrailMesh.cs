/*
 * Draws a yacht's trail as a single mesh of trailNumPoints slots used as a ring buffer; each slot
 * holds a ring of outer and inner vertices, or a flat quad. LateUpdate moves a time cursor,
 * floatingPointTime, through the yacht's position curves in steps of setFrequency seconds, forward
 * or backward. For each step it calls AddTrailPoint, with at most trailJumpFill steps per frame.
 * AddTrailPoint moves the slot index trailPoint0Idx, overwrites that slot's vertices, UVs and
 * colours, and writes the slot's place in the buffer to the material's _UVOffset. handleAlphas
 * fades the whole trail through _ForceAlpha. MakeStart allocates the buffers, so it runs before
 * any point is added.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[System.Serializable]
public class TrailMesh : MonoBehaviour
{
    public YachtController ourYachtController;

    public enPointType pointType;
    public enum enPointType { Circle, Quad };

    /// <summary>
    /// The number of slots; the trail spans trailNumPoints * setFrequency seconds, such as 150 * 2
    /// = 300 s.
    /// </summary>
    public int      trailNumPoints                  = 150;
    /// <summary>
    /// The upper limit on points added in one LateUpdate, so a long seek is filled in over several
    /// frames.
    /// </summary>
    public int      trailJumpFill                   = 50;
    /// <summary>
    /// For circles each slot has twice this many vertices, outer and inner; quad mode forces it to
    /// 2.
    /// </summary>
    public int      trailPointSideCount             = 10;
    public float    trailPointRadius                = 2f;
    public float    trailPointThickness             = 0.8f;
    public float    labelFadeDown                   = 0.66f;
    float           trailAlpha                      = 0f;
    float           intendedAlpha                   = 1f;
    public StateController stateLink;

    public float    setFrequency                    = 2f;   //Were all set to update our boats position every two seconds
    /// <summary>
    /// Race time of the newest sampled point. The very low start value makes the first LateUpdate
    /// clamp it into range.
    /// </summary>
    float           floatingPointTime               = float.MinValue;
    float           uvOffset                        = 0f;
    float           lastPointTime                   = 0f;
    public Color    colour;
    int             trailPointVertCount;
    bool            shouldSetBounds                 = true;
	
    Material        mat;						

    public Vector3[] verts;
    public Vector2[] uvs;
    public Vector2[] uv2s;
    public int[] tris;
    public Color[]  cols;

    public int trailPoint0Idx;  //Idx of the most recently added TrailPoint(not in verts)
    int trailDirection;          //Direction back in time along the trail to the oldest TrailPoint in the vertices.

    float timeDistance;
    float currentTime;

    private Vector3[] circle;
    private Vector2[] circleUV;
    private Mesh mesh;

    /// <summary>
    /// The mesh is created in code, so it is destroyed here explicitly.
    /// </summary>
    private void OnDestroy()
    {
        if (mesh)
        {
            Object.DestroyImmediate(mesh, true);
        }
    }

    /// <summary>
    /// The radius is scaled before MakeStart builds the point geometry from it.
    /// </summary>
    void Start()
    {
        if (StateController.Instance.deviceType == StateController.enDeviceType.WEB)
            trailPointRadius *= 1.5f;

        MakeStart();
    }

    /// <summary>
    /// Slot j owns vertices j*trailPointVertCount onward. Example: 10 sides gives 20 vertices per
    /// slot, so 150 slots make 3000 vertices and 9000 triangle indices; quads make 600 vertices and
    /// 900 indices.
    /// </summary>
    void MakeStart()
    {
        mesh = new Mesh();

        GetComponent<MeshFilter>().mesh = mesh;
        if(pointType == enPointType.Circle)
        {
            trailPointVertCount = trailPointSideCount * 2;
            SetCircle(trailPointSideCount, transform.position, trailPointRadius);
        }
        else
        {
            SetQuad(transform.position, trailPointRadius);
            trailPointVertCount = 4;
            trailPointSideCount = 2;
        }
        verts = new Vector3[trailPointVertCount * trailNumPoints];
        uvs = new Vector2[verts.Length];
        uv2s = new Vector2[verts.Length];
        if (pointType == enPointType.Circle)
        {
            tris = new int[(verts.Length * 3)];
        }
        else
        {
            tris = new int[((trailNumPoints) * 6)];
        }
        colour = ourYachtController.colour;
        cols = new Color[verts.Length];

        // All vertices start fully transparent so that unfilled slots stay invisible.
        Color col = colour;
        col.a = 0f;
        for (int i = 0; i < cols.Length; i++)
            cols[i] = col;

        float myfrac = 0;
        for (int j = 0; j < trailNumPoints; j++)
        {
            // uv.x is the slot's fraction of the buffer, such as 0.5 for slot 75 of 150, on the
            // same scale as the _UVOffset value set in AddTrailPoint.
            myfrac = j / (float)trailNumPoints;
            for (int k = 0; k < trailPointVertCount; k++)
            {
                uvs[((j * trailPointVertCount) + k)] = new Vector2(myfrac, 0);
                verts[((j * trailPointVertCount) + k)] = new Vector3(0, 0, 0);
            }
        }
        for (int l = 0; l < uv2s.Length; l++)
        {
            // uv2 repeats the single-point UV template in every slot.
            uv2s[l] = circleUV[(int)Mathf.Repeat(l, trailPointVertCount)];
        }
        if(pointType == enPointType.Circle)
        {
            generateCircleTris();
        }
        else
        {
            generateQuadTris();
        }
        InstantiateMesh();

    }
    /// <summary>
    /// Two triangles per quad: corners 0-1-2 and 0-2-3.
    /// </summary>
    void generateQuadTris()
    {
        for (int j = 0; j < trailNumPoints; j++)
        {
            tris[(j * 6) + 0] = (j * 4) + 0;
            tris[(j * 6) + 1] = (j * 4) + 1;
            tris[(j * 6) + 2] = (j * 4) + 2;

            tris[(j * 6) + 3] = (j * 4) + 0;
            tris[(j * 6) + 4] = (j * 4) + 2;
            tris[(j * 6) + 5] = (j * 4) + 3;
        }
    }
    /// <summary>
    /// Each side joins outer vertices k and k+1 with their inner partners; the modulo wraps the
    /// last side back to vertex 0. Example with 10 sides and k = 9: triangles 9, 0, 10 and 9, 10,
    /// 19.
    /// </summary>
    void generateCircleTris()
    {
        int triLidx = 0;

        for (int j = 0; j < trailNumPoints; j++)
        {
            int offsetIdx = (j * trailPointSideCount * 2);

            for (int k = 0; k < trailPointSideCount; k++)
            {
                tris[triLidx++] = offsetIdx + k;
                tris[triLidx++] = offsetIdx + ((k + 1) % (trailPointSideCount));
                tris[triLidx++] = offsetIdx + (((k + 1) % trailPointSideCount) + (trailPointSideCount));

                tris[triLidx++] = offsetIdx + k;
                tris[triLidx++] = offsetIdx + (((k + 1) % trailPointSideCount) + (trailPointSideCount));
                tris[triLidx++] = offsetIdx + (k + (trailPointSideCount));
            }
        }
    }

    /// <summary>
    /// A full upload, including triangles and colours, done once at setup.
    /// </summary>
    protected void InstantiateMesh()
    {
        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.uv2 = uv2s;
        mesh.colors = cols;
        mesh.triangles = tris;
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Only positions and uv2 are re-sent. Bounds are recomputed unless the leg slider is active or
    /// the last AddTrailPoint asked to skip it.
    /// </summary>
    protected void UpdateMesh()
    {
        mesh.vertices = verts;
        mesh.uv2 = uv2s;

        if (stateLink)
        {
            if (stateLink.legSliderButtonOn == false && shouldSetBounds == true)
                mesh.RecalculateBounds();
        }
        else
        {
            mesh.RecalculateBounds();
        }

    }

    /// <summary>
    /// Adds a TrailPoint at the given position.
    /// </summary>
    /// <param name="position">Position.</param>
    /// <param name="direction">-1 when prepending the oldest TrailPoint and 1 when appending the newest.</param>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    public void AddTrailPoint(Vector3 position, int direction, bool visible, bool setBounds, bool bUpdate)
    {
        // A call that uploads the mesh always recomputes bounds, whatever setBounds says.
        shouldSetBounds = setBounds;
        if (bUpdate)
        {
            shouldSetBounds = true;
        }


        // The material instance is fetched on first use and tinted with the yacht colour.
        if (!mat)
        {
            mat = this.GetComponent<Renderer>().material;
            mat.color = colour;
        }
        // trailDirection is clamped to -1..1, so reversing takes two calls: from 1, a -1 call
        // gives 0 and rewrites the current slot, and the next -1 call moves back.
        trailDirection = Mathf.Clamp(trailDirection + direction, -1, 1);
        // Repeat over trailNumPoints - 1 keeps the index in 0..trailNumPoints-2. Example with 150:
        // 148 + 1 gives 0, and 0 - 1 gives 148.
        trailPoint0Idx = Mathf.RoundToInt(Mathf.Repeat(trailPoint0Idx + trailDirection, trailNumPoints - 1));
        UpdateTrailPointVerts(position, trailPoint0Idx, visible, bUpdate);

        // Adds a quarter of one slot's width. Example: slot 30 of 150 moving forward gives 0.2 +
        // 0.0017; moving backward uses slot 29.
        float fBuffer = 0.25f / trailNumPoints;
        if (trailDirection > 0)
        {
            uvOffset = ((float)trailPoint0Idx / trailNumPoints) + fBuffer;
        }
        else
        {
            uvOffset = ((float)(trailPoint0Idx - 1) / trailNumPoints) + fBuffer;
        }
        mat.SetFloat("_UVOffset", uvOffset);

    }
    protected void UpdateTrailPointVerts(Vector3 pos, int trailPoint, bool visible, bool bUpdate)
    {
        int vertIdx = trailPoint * trailPointVertCount;
        int uv2Idx = vertIdx + trailPointVertCount;

        // Always writes trailPointSideCount * 2 vertices. For quads the count is forced to 2,
        // which matches the 4 corners. A ring that is not visible is written fully transparent.
        for (int i = 0; i < (trailPointSideCount * 2); i++)
        {
            verts[i + vertIdx] = circle[i] + pos;
            uv2s[i + vertIdx] = circleUV[i];
            // A hidden point keeps its position but gets zero alpha.
            cols[i + vertIdx] = visible ? colour : new Color(colour.r, colour.g, colour.b, 0f);
        }
        if (bUpdate)
            UpdateMesh();
    }

    /// <summary>
    /// A square of side 2*rad lying flat in the XZ plane around the origin, with full 0..1 UVs.
    /// </summary>
    void SetQuad(Vector3 location, float rad)
    {
        float halfRad = rad * 0.7f;
        circle = new Vector3[4];
        circleUV = new Vector2[4];
        circle[0] = new Vector3(-rad, 0, -rad);
        circle[1] = new Vector3(rad, 0, -rad);
        circle[2] = new Vector3(rad, 0, rad);
        circle[3] = new Vector3(-rad, 0, rad);


        circleUV[0] = new Vector2(0, 0);
        circleUV[1] = new Vector2(1, 0);
        circleUV[2] = new Vector2(1, 1);
        circleUV[3] = new Vector2(0, 1);
    }
    /// <summary>
    /// The outer ring has radius rad and the inner ring rad - trailPointThickness. Their UV radii
    /// are 0.5 and 0.15. Example: 10 sides gives a 36-degree step.
    /// </summary>
    void SetCircle(int pntCount, Vector3 location, float rad)
    {
        circle = new Vector3[pntCount * 2];
        circleUV = new Vector2[pntCount * 2];
        float theta = (((360f / pntCount) * (Mathf.Deg2Rad)));
        for (int i = 0; i < pntCount; i++)
        {
            circleUV[i] = new Vector2(0.5f + (Mathf.Sin(i * theta) / 2), 0.5f + (Mathf.Cos(i * theta) / 2));
            circleUV[i + pntCount] = new Vector2(0.5f + ((0.3f * Mathf.Sin(i * theta)) / 2), 0.5f + ((0.3f * Mathf.Cos(i * theta)) / 2));
            circle[i] = new Vector3(rad * Mathf.Sin(i * theta), 0, rad * Mathf.Cos(i * theta));                                    //Outer
            circle[i + pntCount] = new Vector3((rad - trailPointThickness) * Mathf.Sin(i * theta), 0, (rad - trailPointThickness) * Mathf.Cos(i * theta)); //Inner
        }

    }

    /// <summary>
    /// The transform is reset so vertex positions, taken straight from the position curves, are
    /// drawn where they are.
    /// </summary>
    void LateUpdate()
    {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        if (!ourYachtController.posCurves.bDataValid())
            return;


        currentTime = ourYachtController.getCurrentTime();
        timeDistance = ourYachtController.getCurrentTime() - floatingPointTime;
        int jumpCount = 0;

        // Resample once more than setFrequency has passed since the cursor, or when the clock has
        // moved backwards.
        if (timeDistance > setFrequency || timeDistance < 0)
        {
            //The run mode has swapped to live and were past the final trail point
            if (floatingPointTime < ourYachtController.posCurves.getEarliestTime())
            {
                floatingPointTime = ourYachtController.posCurves.getEarliestTime();
            }
            // After a large jump, the cursor is pulled to within one buffer length of the current
            // time, so at most the visible span gets refilled.
            if (floatingPointTime < currentTime - (trailNumPoints * setFrequency))
            {
                floatingPointTime = currentTime - (trailNumPoints * setFrequency);
            }
            else if (floatingPointTime > currentTime + ((trailNumPoints) * setFrequency))
            {
                floatingPointTime = currentTime + ((trailNumPoints + 1) * setFrequency);
            }

            if (ourYachtController.getCurrentTime() > floatingPointTime)
            {
                // Forward fill: each step appends the next sample. Only the step that lands near
                // the current time, or the second-to-last allowed step, uploads the mesh.
                while (jumpCount < trailJumpFill && ourYachtController.getCurrentTime() - floatingPointTime > setFrequency)
                {
                    floatingPointTime += setFrequency;
                    AddTrailPoint(ourYachtController.posCurves.getPosition(floatingPointTime), 1, true, false, (Mathf.Abs(currentTime - floatingPointTime) < setFrequency || jumpCount + 2 == trailJumpFill));
                    jumpCount++;
                }
            }
            else
            {
                // Backward fill prepends the sample trailNumPoints - 1 steps before the cursor,
                // which becomes the oldest point. It is hidden when it lies before the earliest
                // data.
                while (jumpCount < trailJumpFill && ourYachtController.getCurrentTime() - floatingPointTime < -setFrequency)
                {
                    if (floatingPointTime - (trailNumPoints * setFrequency) > ourYachtController.posCurves.getEarliestTime())
                    {
                        AddTrailPoint(ourYachtController.posCurves.getPosition(floatingPointTime - ((trailNumPoints - 1) * setFrequency)), -1, true, false, (Mathf.Abs(currentTime - floatingPointTime) < setFrequency || jumpCount + 2 == trailJumpFill));
                    }
                    else
                    {
                        AddTrailPoint(ourYachtController.posCurves.getPosition(floatingPointTime - ((trailNumPoints - 1) * setFrequency)), -1, false, false, (Mathf.Abs(currentTime - floatingPointTime) < setFrequency || jumpCount + 2 == trailJumpFill));
                    }
                    floatingPointTime -= setFrequency;
                    jumpCount++;
                }
            }
        }
        handleAlphas();
    }

    /// <summary>
    /// The renderer is enabled once alpha passes 0.05 and disabled once it drops below 0.05 with
    /// trails off. The target drops to labelFadeDown while the label is off, and trailAlpha
    /// approaches it at a rate of 3 per second.
    /// </summary>
    void handleAlphas()
    {
        if (StateController.Instance.bTrailsOn == true)
        {
            intendedAlpha = 1f;
        }
        else
        {
            intendedAlpha = 0;
        }

        if (trailAlpha > 0.05f && this.gameObject.GetComponent<Renderer>().enabled == false)
        {
            this.gameObject.GetComponent<Renderer>().enabled = true;
        }
        else if (trailAlpha < 0.05f && StateController.Instance.bTrailsOn == false)
        {
                this.gameObject.GetComponent<Renderer>().enabled = false;
        }

        trailAlpha = Mathf.Lerp(trailAlpha, intendedAlpha * (ourYachtController.LabelOn()? 1 : labelFadeDown), Time.deltaTime * 3f);

        if (mat)
            mat.SetFloat("_ForceAlpha", trailAlpha);

    }
}
