/*
 * Builds a wake mesh behind a yacht whose cross-section, height, width and transparency come from
 * animation curves. StartWake must run before the first LateUpdate: it sizes the arrays from the
 * number of WakeShape keys, finds the parent's YachtController and calls CreateMesh, which lays a
 * straight centre line and fixes the triangle grid. Each grid row follows one centre point with
 * one vertex per key. LateUpdate recomputes the vertices every frame and, when bWillFade is set,
 * fades or hides the wake by camera height.
 */
using UnityEngine;

public class WakePhysical : MonoBehaviour
{
	public WakeNormal ourWakeNormal; //backup mesh if there isn't enough verts for calculating normals	
	public int iNumber; // number in wake line so that different wakes can interact
    public AnimationCurve WakeShape;
    public AnimationCurve WakeHeight;
    public AnimationCurve WakeWidth; 
    public AnimationCurve WakeAlpha;
    public AnimationCurve speedAlpha;
    public float speedScale = 10f;
    public float baseWidth = 0.6f;
    public float baseHeight = 0.05f;
    private float HeelFlat = 0.5f;
    public float wakeWidthScale = 1;
    public float boatSpeed = 1f;
    public int MultiHull_Center = 2;
    public int MultiHull_LeftPeak = 1;
    public int MultiHull_RightPeak = 4;
    public float waveAmplitude = 0.5f;
    public int MAXLEN = 16;
    public int wakeLength = 17;
    public bool showWakes = true;
    public Renderer rend;
    private Mesh mesh;
    private static int rq = 0;
    public float WakeForwardOffset = 0.63f;
    public float WakeMovementSpeed = -0.03f;
    private YachtController yachtLink;

    public Vector3[] centralVerts;
    public float[] heelAng;
    public float centralVel;
    private Vector3[] verts;
    private Vector2[] uv;
    private Vector2[] uv2;
    private Color[] colors;
    private Vector3 WakeForward;
    public bool bMultiHull;
    public Material ourMat;
    public Color matCol;
    private Color matFade;

    //wake details
    int pointKeys = 0;
    float splashOffset = 1f;
    float SplashEdging = 0.7f;
    float PeakPeriod = 1f;

    //fading
    public float fadeMin = 300f;
    public float fadeMax = 600f;

    //math
    private float t = 0f;
    private float texOffset = 0;
    private float secondaryOffset = 0;
    private float distortionOffset = 0;
    private float timeOffset = 0;
    private float SplashEffect = 0;
    private float SplashTimeOffset = 0;
    private Vector3 LastPosition;
    private Vector3 tempV;
    public bool bWillFade = false;
    private Quaternion quat;
    private Vector3 lineDirection;
    private Vector3 tDir;

    void Awake()
    {
        // A quarter turn about the up axis, which turns each line direction into the sideways
        // direction of a cross-section.
        quat = Quaternion.AngleAxis(90, Vector3.up);
        this.rend = base.GetComponent<Renderer>();
        base.GetComponent<Renderer>().enabled = false;
        rq++;
    }
    public void StartWake()
    {
        centralVerts = new Vector3[wakeLength];
        pointKeys = WakeShape.keys.Length;
        verts = new Vector3[wakeLength * pointKeys];
        heelAng = new float[wakeLength];
        uv = new Vector2[wakeLength * pointKeys];
        colors = new Color[wakeLength * pointKeys];
        ourMat = base.GetComponent<Renderer>().sharedMaterial;
        // matFade is matCol with zero alpha, the far end of the camera-height fade in LateUpdate.
        matFade = new Color(matCol[0], matCol[1], matCol[2], 0);
        distortionOffset = Random.value;
        this.yachtLink = this.transform.parent.GetComponent<YachtController>();

        this.CreateMesh();
    }
    void CreateMesh()
    {
        print("Created Mesh");
        this.mesh = new Mesh();
        this.centralVerts = new Vector3[this.wakeLength];
        this.centralVel = 3f;
        for (int i = 0; i < this.wakeLength; i++)
        {
            this.centralVerts[i] = new Vector3(0f, 0f, -10f + i * 0.1f);
        }
        this.CalculateVerts();
        int slength = pointKeys - 1;
        int[] triangles = new int[(this.wakeLength - 1) * (slength*2) * 3]; //points * splits * 3 (triangles)

        //write to triangles array!
        int adder = slength * 2 * 3; //how far to move each series of triangles

        // Each pass covers the quads between row i and row i + 1. WakeShape needs at least two
        // keys: with fewer, adder is zero and this bound divides by zero.
        for (int i = 0; i < triangles.Length / adder; i++)
        {
            for (int j = 0; j < slength; j++)
            {
                // Quads alternate their diagonal. With 5 keys, row 0 gives (0,1,5),(5,1,6) for j =
                // 0 and (1,2,7),(1,7,6) for j = 1.
                if (j % 2 == 0)
                {
                    triangles[i * adder + j * 6] = i * pointKeys + j;
                    triangles[i * adder + j * 6 + 1] = i * pointKeys + 1 + j;
                    triangles[i * adder + j * 6 + 2] = i * pointKeys + pointKeys + j;
                    triangles[i * adder + j * 6 + 3] = i * pointKeys + pointKeys + j;
                    triangles[i * adder + j * 6 + 4] = i * pointKeys + 1 + j;
                    triangles[i * adder + j * 6 + 5] = i * pointKeys + 1 + pointKeys + j;
                }
                else
                {
                    triangles[i * adder + j * 6] = i * pointKeys + j;
                    triangles[i * adder + j * 6 + 1] = i * pointKeys + 1 + j;
                    triangles[i * adder + j * 6 + 2] = i * pointKeys + 1 + pointKeys + j;
                    triangles[i * adder + j * 6 + 3] = i * pointKeys + j;
                    triangles[i * adder + j * 6 + 4] = i * pointKeys + 1 + pointKeys + j;
                    triangles[i * adder + j * 6 + 5] = i * pointKeys + pointKeys + j;
                }
            }
        }

        this.mesh.triangles = triangles;
        this.mesh.RecalculateNormals();
        this.mesh.RecalculateBounds();
        base.GetComponent<MeshFilter>().sharedMesh = this.mesh;
    }

    void CalculateVerts()
    {
        float dv = 0f;
        float alphaScale;
        // The direction from the second centre point to the first, scaled by WakeForwardOffset,
        // shifts the whole wake toward the head of the line.
        WakeForward = (centralVerts[0]-centralVerts[1]).normalized * WakeForwardOffset;
        for (int i = 0; i < this.wakeLength; i++)
        {
            if (i == 0)
            {
                lineDirection = (centralVerts[i+1]-centralVerts[i]).normalized;
                tDir = quat * lineDirection;
            }
            else
            {
                lineDirection = (centralVerts[i]-centralVerts[i-1]).normalized;
                tDir = quat * lineDirection;
            }

            // t runs from 0 at the head up to (wakeLength - 1) / wakeLength at the tail, so the
            // curves are never read at 1.
            t = (float)i / this.wakeLength;

            if (i == 0)
            {
                // The boat's distance travelled over 26 at the head, reduced by each segment
                // length over 26 toward the tail.
                dv = this.yachtLink.distTravelled / 26f;
            }
            else
            {
                dv -= ((this.centralVerts[i] - this.centralVerts[i - 1]).magnitude / 26f);
            }
            for (int j = 0; j < pointKeys; j++)
            {
                float x = WakeShape[j].time;
                // For multihull wakes the first four rows pull keys 0 to 2 toward key 1's time and
                // the rest toward key 4's, with weights 0.8, 0.6, 0.4 and 0.2. The section
                // therefore starts squeezed toward two points and has its full shape from row 4.
                // This needs at least five keys.
                if (i < 4 && bMultiHull)
                {
                    if (j <= 2)
                    {
                        x = Mathf.Lerp(x, WakeShape[1].time, 0.8f - (0.2f * i));
                    }
                    else
                    {
                        x = Mathf.Lerp(x, WakeShape[4].time, 0.8f - (0.2f * i));
                    }
                }
                // x maps across the section from -tDir at 0, through the centre at 0.5, to +tDir
                // at 1, scaled by WakeWidth(t) * baseWidth and lifted by baseHeight * WakeShape(x)
                // * WakeHeight(t).
                this.verts[i * pointKeys + j] = WakeForward + this.centralVerts[i] + ((-tDir) + tDir * 2f * x) * WakeWidth.Evaluate(t) * baseWidth + Vector3.up* baseHeight * WakeShape.Evaluate(x) * WakeHeight.Evaluate(t);
                this.uv[i * pointKeys + j] = new Vector2(x,dv);
                alphaScale = 1f;
                // Alpha fades along the wake by WakeAlpha(t) and with boat speed: at speed 5 and
                // speedScale 10, speedAlpha is read at 0.5.
                float speedAlphaLocal = speedAlpha.Evaluate(yachtLink.getBoatSpd() / speedScale);
                colors[i * pointKeys + j] = new Color(1, 1, 1, WakeAlpha.Evaluate(t) * alphaScale * speedAlphaLocal);
            }
        }

        this.mesh.vertices = this.verts;
        this.mesh.uv = this.uv;
        this.mesh.colors = colors;
        this.mesh.RecalculateBounds();


    }
    private void LateUpdate()
    {
        if (bWillFade)
        {
            //match heights by testing maincam height
            if (Camera.main.transform.position[1] > fadeMax)
            {
                // Above fadeMax the wake is hidden and its vertices are not recomputed that frame.
                GetComponent<Renderer>().enabled = false;
            }
            else
            {
                // The tint moves from matCol to matFade as the camera rises. With fadeMin 300 and
                // fadeMax 600, a camera at 450 gives halfway, and at or below 300 it gives full
                // matCol. The change goes onto the shared material, so every renderer using it
                // changes too.
                ourMat.SetColor("_TintColor", Color.Lerp(matCol, matFade, Mathf.Clamp01((Camera.main.transform.position[1]-fadeMin)/ (fadeMax - fadeMin))));
                GetComponent<Renderer>().enabled = true;
                CalculateVerts();//leave wakes on
            }

        }
        else
        {
            CalculateVerts(); //leave wakes on
        }
    }
}
