/*
 * Draws four fading lay lines from a buoy, two upwind and two downwind, each fanned half a
 * lay-line angle either side of the wind direction. Start creates one child LineRenderer with its
 * own Fader per line. Each Update, display uses the state bitmask and the current leg's heading
 * against the wind to choose which Faders show. Only when the set is shown does interpolate
 * recompute widths, endpoints and colour gradients from the race link. Race must be assigned
 * before any of this runs.
 */
using UnityEngine;


/// <summary>
/// the lay lines attached to buoys
/// </summary>
public class BuoyLayLines : MonoBehaviour
{
    /// <summary>
    /// Used as the material tint in Start and as the opaque start colour of every line each frame;
    /// its alpha-zero copy is the far end.
    /// </summary>
    public Color color;
    /* private */
    private LineRenderer portLineUW, portLineDW, starbLineUW, starbLineDW;
    public Renderer portLineUWRend, portLineDWRend, starbLineUWRend, starbLineDWRend;
    /// <summary>
    /// Unit directions on the water plane; only x and z are written, so y stays zero.
    /// </summary>
    private Vector3 portLineUWdir, portLineDWdir, starbLineUWdir, starbLineDWdir;
    /// <summary>
    /// Far endpoints of the four lines: y is fixed in Awake and only x and z are recomputed each
    /// visible frame.
    /// </summary>
    public Vector3 portLineUWpos, portLineDWpos, starbLineUWpos, starbLineDWpos;
    private Fader portLineUWFade, portLineDWFade, starbLineUWFade, starbLineDWFade;
    private Transform transformLink, camTrans;
    private YachtRace raceLink;
    private bool bDisplayed;

    /// <summary>
    /// scale of lay lines
    /// </summary>
    public float laylineLength = 300;
    /// <summary>
    /// Handed to each Fader once in Start, so later changes do not reach existing lines.
    /// </summary>
    public float maxAlpha = 0.9f;

	/// <summary>
	/// 1 - lines enabled
	/// 2 - portLineUW
	/// 4 - starbLineUW
	/// 8 - portLineDW
	/// 16 - starbLineDW
	/// </summary>
	public int state;         // 0: off 1: on

    /// <summary>The material to use to draw the lines</summary>
    public Material mat;

    void OnDestroy() 
    {

    }

    void Awake()
    {
        transformLink = transform;
        // Needs a camera tagged as main when Awake runs; it is cached for the distance-based
        // width.
        camTrans = Camera.main.transform;
        //
        portLineUWpos.y =
               portLineDWpos.y =
               starbLineUWpos.y =
               starbLineDWpos.y = 0.2f;
    }

    /// <summary>
    /// Write-only; until it is set, Update logs and returns every frame.
    /// </summary>
    public YachtRace Race
    {
        set { raceLink = value; }
    }

    void Start()
    {
        GameObject portLayLineUW = new GameObject("LayportLineUW");
        portLayLineUW.transform.parent = transform;
        portLayLineUW.layer = 11;
        portLineUW = portLayLineUW.AddComponent<LineRenderer>();
        portLineUWRend = portLineUW.GetComponent<Renderer>();
        portLineUWRend.material = new Material(mat);
        portLineUWRend.sharedMaterial.color = color;
        // Two vertices are enough: the buoy end and the far end set in interpolate.
        portLineUW.SetVertexCount(2);
        portLineUW.SetWidth(2.0f, 2.0f);

        portLineUWFade = portLayLineUW.AddComponent<Fader>();
        // Every line starts hidden; display decides visibility from the first Update on.
        portLineUWFade.Display(false);
        portLineUWFade.setMaxFade(maxAlpha);

        GameObject portLayLineDW = new GameObject("LayportLineDW");
        portLayLineDW.transform.parent = transform;
        portLayLineDW.layer = 11;
        portLineDW = portLayLineDW.AddComponent<LineRenderer>();
        portLineDWRend = portLineDW.GetComponent<Renderer>();
        portLineDWRend.material = new Material(mat);
        portLineDWRend.sharedMaterial.color = color;
        portLineDW.SetVertexCount(2);
        portLineDW.SetWidth(2.0f, 2.0f);

        portLineDWFade = portLayLineDW.AddComponent<Fader>();
        portLineDWFade.Display(false);
        portLineDWFade.setMaxFade(maxAlpha);

        GameObject starbLayLineUW = new GameObject("LaystarbLineUW");
        starbLayLineUW.transform.parent = transform;
        starbLayLineUW.layer = 11;
        starbLineUW = starbLayLineUW.AddComponent(typeof(LineRenderer)) as LineRenderer;
        starbLineUWRend = starbLineUW.GetComponent<Renderer>();
        // Like the port lines, each line gets its own copy of mat, so tinting one does not
        // recolour the others.
        starbLineUWRend.sharedMaterial = new Material(mat);
        starbLineUWRend.sharedMaterial.color = color;
        starbLineUW.SetVertexCount(2);
        starbLineUW.SetWidth(2.0f, 2.0f);

        starbLineUWFade = starbLayLineUW.AddComponent<Fader>();
        starbLineUWFade.Display(false);
        starbLineUWFade.setMaxFade(maxAlpha);

        GameObject starbLayLineDW = new GameObject("LaystarbLineDW");
        starbLayLineDW.transform.parent = transform;
        starbLayLineDW.layer = 11;
        starbLineDW = starbLayLineDW.AddComponent(typeof(LineRenderer)) as LineRenderer;
        starbLineDWRend = starbLineDW.GetComponent<Renderer>();
        starbLineDWRend.sharedMaterial = new Material(mat);
        starbLineDWRend.sharedMaterial.color = color;
        starbLineDW.SetVertexCount(2);
        starbLineDW.SetWidth(2.0f, 2.0f);

        starbLineDWFade = starbLayLineDW.AddComponent<Fader>();
        starbLineDWFade.Display(false);
        starbLineDWFade.setMaxFade(maxAlpha);

    }

    void display()
    {
        //calculate which mark we're aproaching 
        Vector3 starbLine = raceLink.getWindPerpVector();
        // A horizontal vector at right angles to the current leg, which is compared with the
        // wind-perpendicular vector.
        Vector3 legVec = Vector3.Cross(raceLink.currentLegVec, Vector3.up);
        // Bit 1 is the master switch; the second test passes when the two vectors are near
        // parallel, that is, within about 45 degrees if both are unit length.
        if (((state & 0x1) > 0) &&
            Mathf.Abs(Vector3.Dot(starbLine, legVec))
            > 0.707f)
        {
            // Read by Update to skip the geometry work while hidden.
            bDisplayed = true;

            // Each line fades on or off independently: bit 2 port upwind, 8 port downwind, 4
            // starboard upwind, 16 starboard downwind.
            portLineUWFade.Display(((state & 0x2) > 0));
            portLineDWFade.Display(((state & 0x8) > 0));
            starbLineUWFade.Display(((state & 0x4) > 0));
            starbLineDWFade.Display(((state & 0x10) > 0));
        }
        else
        {
            bDisplayed = false;
            portLineUWFade.Display(false);
            portLineDWFade.Display(false);
            starbLineUWFade.Display(false);
            starbLineDWFade.Display(false);
        }
    }

    /// <summary>
	/// Update pos and rotation, and course length 
	/// </summary>
    private void interpolate()
    {
        // The wind rotation is converted from degrees to radians; the lay-line angles are then
        // added to it as returned.
        float rot = raceLink.getWindRot() * Mathf.PI / 180;
        // Half the course length, limited between laylineLength and 1000: a course of 4000 gives
        // 1000, and one of 400 gives 200, raised to 300.
        float cl = Mathf.Clamp(raceLink.getCourseLength() / 2, laylineLength, 1000);
        float luw = raceLink.GetLayLinesAngleUW();
        float ldw = raceLink.GetLayLinesAngleDW();

        Vector3 tmp = transformLink.position;

        // raise the marks a bit for now
        tmp.y += 0.2f;

        //scale the width with how close we are to them
        float wid = Mathf.Max(0.5f, Vector3.Distance(transformLink.position, camTrans.position) * 0.004f);
        portLineUW.SetWidth(wid, wid);
        portLineDW.SetWidth(wid, wid);
        starbLineUW.SetWidth(wid, wid);
        starbLineDW.SetWidth(wid, wid);

        // Upwind lines point along negative (sin, cos) and downwind along positive. With rot 0 and
        // luw 1.57, port upwind is (-0.707, -0.707) and starboard upwind is (0.707, -0.707).
        portLineUWdir.x = -Mathf.Sin(rot + luw / 2);
        portLineUWdir.z = -Mathf.Cos(rot + luw / 2);
        portLineDWdir.x = Mathf.Sin(rot - ldw / 2);
        portLineDWdir.z = Mathf.Cos(rot - ldw / 2);
        starbLineUWdir.x = -Mathf.Sin(rot - luw / 2);
        starbLineUWdir.z = -Mathf.Cos(rot - luw / 2);
        starbLineDWdir.x = Mathf.Sin(rot + ldw / 2);
        starbLineDWdir.z = Mathf.Cos(rot + ldw / 2);

        // The near end sits 0.2 above the buoy's own height, while the far end stays at the fixed
        // 0.2.
        portLineUW.SetPosition(0, tmp);
        portLineUWpos.x = tmp.x + portLineUWdir.x * cl;
        portLineUWpos.z = tmp.z + portLineUWdir.z * cl;

        portLineUW.SetPosition(1, portLineUWpos);
        // The gradient runs from full colour at the buoy to fully transparent at the far end.
        portLineUW.SetColors(color, new Color(color[0], color[1], color[2], 0));

        portLineDW.SetPosition(0, tmp);
        portLineDWpos.x = tmp.x + portLineDWdir.x * cl;
        portLineDWpos.z = tmp.z + portLineDWdir.z * cl;

        portLineDW.SetPosition(1, portLineDWpos);
        portLineDW.SetColors(color, new Color(color[0], color[1], color[2], 0));

        starbLineUW.SetPosition(0, tmp);
        starbLineUWpos.x = tmp.x + starbLineUWdir.x * cl;
        starbLineUWpos.z = tmp.z + starbLineUWdir.z * cl;

        starbLineUW.SetPosition(1, starbLineUWpos);
        starbLineUW.SetColors(color, new Color(color[0], color[1], color[2], 0));

        starbLineDW.SetPosition(0, tmp);
        starbLineDWpos.x = tmp.x + starbLineDWdir.x * cl;
        starbLineDWpos.z = tmp.z + starbLineDWdir.z * cl;

        starbLineDW.SetPosition(1, starbLineDWpos);
        starbLineDW.SetColors(color, new Color(color[0], color[1], color[2], 0));
    }

    void Update()
    {
        if (!raceLink)
        {
            Debug.Log("No race connected");
            return;
        }
        // display runs first so that bDisplayed is current before deciding whether to rebuild the
        // geometry.
        display();
        if (bDisplayed) //no point if we're not going to be seen
            interpolate();
    }
}
