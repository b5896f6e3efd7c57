/*
 * Draws a yacht's penalty as an arrow along the penalty bearing, a text label of its length, and
 * two cross lines at its ends. Start creates these objects as children and needs a main camera and
 * a YachtController on the parent. Each LateUpdate reads the yacht's current penalty, sets the
 * faders, then places the lines and rebuilds the arrow mesh. The arrow is scaled up with camera
 * distance so it stays readable from far away.
 */
using UnityEngine;

public class PenaltyView : MonoBehaviour
{

  public bool fromCenterOfBoat;
  public const int ADVLINENORM = 0;
  public const int ADVLINEOFF = 1;
  public const int ADVLINE_UWDW = 2;
  public const int ADVLINE_UW = 3;
  public const int ADVLINE_DW = 4;
  public const int ADVLINE_REACH = 5;

  public float toFrontDistance = 5.0f;//where along the boat does it appear from
  public float halfWidth = 1.0f;
  public float clearance = 2.0f;//how close does the penalty zone come to the boat
  public float arrowLength = 10.0f;
  /// <summary>
  /// Screen-size factor, at least 1, recomputed each frame from camera distance in drawPenaltyLine.
  /// </summary>
  float scale = 1.0f;
  float width;
  float direction;

  public bool visible;
  float fadeVal;
  AnimationCurve softFade;

  //The penalty.
  public Penalty penalty;
  int advLineState = 1;

  public bool nauticalMiles;

  public Material mat;
  public Material advLMat;
  public Material arrowMat;
  public Material textMat;
  public GameObject labelPrefab;

  Renderer arrowRend;
  BillBoard labelBillBoard;
  TextMesh labelTextMesh;
  Transform arrowTran;
  Mesh mesh;
  float dist;
  float labDist;
  Fader arrowFader;
  Fader textFader;
  float lastTime;
  float newTime;

  Transform advlTrans;
  Renderer advlRend;
  Fader advlFade;
  Transform trlTrans;
  Renderer trlRend;
  Fader trlFade;
  YachtRace raceLink;
  YachtController yacht;

  Transform camTrans;

  void Awake()
  {
    
  }

  // Use this for initialization
  void Start()
  {
    camTrans = Camera.main.transform;
    yacht = transform.parent.GetComponent<YachtController>();
    createPenaltyLines();
    createPenaltyArrow();
    if(StartupConfig.Instance)
      nauticalMiles = StartupConfig.Instance.nauticalMiles;
  }


  void createPenaltyLines()
  {
    // Two cube primitives act as lines, each with its own copy of advLMat, so recolouring them
    // through sharedMaterial affects only this view.
    GameObject leadLine = GameObject.CreatePrimitive(PrimitiveType.Cube);
    leadLine.name = "Lead Penalty Line";
    leadLine.transform.parent = this.transform;
    advlTrans = leadLine.transform;
    advlRend = leadLine.GetComponent<Renderer>();
    advlRend.material = new Material(advLMat);
    advlFade = leadLine.AddComponent<Fader>();
    leadLine.layer = 11;
    // The collider is removed so the line does not take part in physics or raycasts.
    Destroy(leadLine.GetComponent<Collider>());

    GameObject trailLine = GameObject.CreatePrimitive(PrimitiveType.Cube);
    trailLine.name = "Trailing penalty Line";
    trailLine.transform.parent = this.transform;
    trlTrans = trailLine.transform;
    trlRend = trailLine.GetComponent<Renderer>();
    trlRend.material = new Material(advLMat);
    trlFade = trailLine.AddComponent<Fader>();
    trailLine.layer = 11;
    Destroy(trailLine.GetComponent<Collider>());
  }

  void createPenaltyArrow()
  {
    GameObject baseObj = new GameObject("DistanceArrow");
    baseObj.transform.parent = this.transform;
    baseObj.layer = 11;
    arrowTran = baseObj.transform;
    
    // Placeholder position; drawPenaltyLine moves the arrow once a penalty exists.
    baseObj.transform.position = new Vector3(2500, 0.5f, -800);
    baseObj.AddComponent<MeshFilter>();
    baseObj.AddComponent<MeshRenderer>();
    arrowFader = baseObj.AddComponent<Fader>();
        arrowFader.setMaxFade(0.8f);

    arrowRend = baseObj.GetComponent<Renderer>();
    arrowRend.sharedMaterial = new Material(arrowMat);
    mesh = new Mesh();

    baseObj.GetComponent<MeshFilter>().sharedMesh = mesh;

    calculateVerts();
    calculateUVs();

    // Triangles over the eight vertices from calculateVerts; the first two form the head at the
    // zero end and the rest fill the shaft.
    mesh.triangles = new int[] { 
           0,1,7, //first outer
           1,6,7, // second outer
           1,2,5, // Inner main
           1,5,6, // Filling piece
           2,3,5,
           3, 4, 5};

    mesh.RecalculateNormals();

    //Block for the text label on the arrow.
    baseObj = Instantiate(labelPrefab);
    baseObj.transform.parent = this.transform;
    labelBillBoard = baseObj.GetComponent<BillBoard>();
    labelTextMesh = baseObj.GetComponent <TextMesh>();
    baseObj.GetComponent<Renderer>().sharedMaterial = Instantiate(textMat);
    textFader = baseObj.GetComponent<Fader>();
    labelBillBoard.setTarget(arrowTran);
  }

  // Update is called once per frame
  void Update()
  {
    newTime = Time.realtimeSinceStartup;
    if (newTime - lastTime > 0.5f)
    {
      // 0.000539 NM per metre, so an arrow of 1852 m shows as 1.0NM.
      labelTextMesh.text = nauticalMiles ? 
        string.Format("{0:###0.0}", arrowLength * 0.000539f) + "NM"
        : string.Format("{0:###0}", arrowLength) + "m";
    }

  }

  /// <summary>
  /// Vertices lie in two columns at plus and minus the scaled half width along z, symmetric about
  /// 0. With scale 1, halfWidth 1, clearance 2 and length 100: zero = 2 - 50 = -48, one = -46, mone
  /// = 46, two = 48. With length 10 (under 20 * scale), zero = -(6 + 5) = -11.
  /// </summary>
  void calculateVerts()
  {
      float halfWidthScaled = scale * halfWidth;
      float zero = clearance * scale - arrowLength / 2;
      if (arrowLength < 20 * scale)
      {
          zero = 0 - (1 * 6 * scale + arrowLength / 2);
      }
    
    float one = zero + halfWidth * 2*scale;

    float mone = -one;
    float two = -zero;

    mesh.vertices = new Vector3[] { //The verticies of the mesh
      new Vector3(-halfWidthScaled, 0.5f, zero),
      new Vector3(-halfWidthScaled, 0.5f, one),
      new Vector3(-halfWidthScaled, 0.5f, mone),
      new Vector3(-halfWidthScaled, 0.5f, two),
      new Vector3(halfWidthScaled, 0.5f, two),
      new Vector3(halfWidthScaled, 0.5f, mone),
      new Vector3(halfWidthScaled, 0.5f, one),
      new Vector3(halfWidthScaled, 0.5f, zero)  
    };
  }

  /// <summary>
  /// Long arrows use u from 0 to 0.75 and short arrows use only 0.5 to 1, so the texture strip
  /// matches the shape chosen in calculateVerts.
  /// </summary>
  void calculateUVs()
  {
    if (arrowLength > 20.0 * scale)
    {
      mesh.uv = new Vector2[] {
             new Vector2(0, 0),
             new Vector2(0.25f, 0),
             new Vector2(0.5f, 0),
             new Vector2(0.75f, 0),
             new Vector2(0.75f, 1),

             new Vector2(0.5f, 1),
             new Vector2(0.25f, 1),
             new Vector2(0, 1)
         };
    }
    else
    {
      mesh.uv = new Vector2[] {
             new Vector2(0.5f, 0),
             new Vector2(0.75f, 0),
             new Vector2(0.75f, 0),
             new Vector2(1f, 0),
             new Vector2(1f, 1),
             new Vector2(0.75f, 1),
             new Vector2(0.75f, 1),
             new Vector2(0.5f, 1)
         };
    }
  }

  void drawPenaltyLine()
  {
    if (penalty == null) return;
    Vector3 pos;
    // Unit direction in the ground plane from the bearing in degrees: 0 points along +z and 90
    // along +x.
    pos = new Vector3(Mathf.Sin(Mathf.Deg2Rad * penalty.angle), 0.0f, Mathf.Cos(Mathf.Deg2Rad * penalty.angle));
    Vector3 side = new Vector3(pos.z, 0, pos.x);

    // The arrow runs from cent, the boat centre or a point toFrontDistance ahead along the
    // bearing, back by the penalty distance, and is placed at the midpoint.
    Vector3 cent = this.transform.position + (fromCenterOfBoat ? Vector3.zero : pos * toFrontDistance);
    Vector3 back = cent - penalty.distance * pos;
    arrowTran.position = (cent + back) * 0.5f;
    this.arrowLength = penalty.distance;

    // Example: a camera 1000 m away gives scale 4; anything within 250 m keeps scale 1.
    this.scale = Mathf.Max(1, Vector3.Distance(arrowTran.position, camTrans.position) * 0.004f);
    
    calculateVerts();
    calculateUVs();

    arrowTran.eulerAngles = new Vector3(0, penalty.angle, 0);

    float distToTack = 100;
    float distToDir = 100;

    // Both lines are 100 long and turned 90 degrees from the bearing: the lead line crosses at
    // cent, and the half-width trailing line crosses at the far end.
    advlTrans.position = cent + new Vector3(0, 0.25f, 0);
    advlTrans.localScale = new Vector3(this.scale, 0.5f, distToTack);
    advlTrans.eulerAngles = new Vector3(0, penalty.angle + 90, 0);
    advlRend.sharedMaterial.color = Color.blue;

    trlTrans.position = back + new Vector3(0, 0.25f, 0);
    trlTrans.localScale = new Vector3(0.5f * this.scale, 0.5f, distToDir);
    trlTrans.rotation = advlTrans.rotation;
    trlRend.sharedMaterial.color = Color.blue;
  }

  public void SetVisibility()
  {
    // Shown only when a penalty exists with a number above zero.
    advlFade.Display(penalty != null && penalty.number > 0);
    trlFade.Display(penalty != null && penalty.number > 0);
    arrowFader.Display(penalty != null && penalty.number > 0);
    textFader.Display(penalty != null && penalty.number > 0);
  }

  // Update is called once per frame
  void LateUpdate()
  {
    // The penalty is read from the yacht every frame, so visibility and geometry follow the
    // yacht's current value.
    penalty = yacht.PenaltyDistance;
    SetVisibility();
    drawPenaltyLine();

    if (penalty == null || penalty.number == 0)
    {
      advlFade.inhibitOn(true);
      trlFade.inhibitOn(true);
      arrowFader.inhibitOn(true);
      textFader.inhibitOn(true);
    }
    else
    {
      advlFade.inhibitOn(false);
      trlFade.inhibitOn(false);
      arrowFader.inhibitOn(false);
      textFader.inhibitOn(false);
    }
  }

}
