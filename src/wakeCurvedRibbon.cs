/*
 * Builds a wake ribbon as a grid mesh with one row per wakeFrequency of the yacht's recent path
 * and one column per wakeShape key. StartWake, run from Start, allocates the buffers and builds
 * the mesh once. Every Update then sets visibility and fade from camera height and, while the
 * renderer is on and seen, samples each row's path point and rebuilds vertices, UVs and colours.
 * The row count is fixed in Awake.
 */
using UnityEngine;

public class wakeCurvedRibbon : MonoBehaviour {
	
	public float baseWidth = 0.6f;
	public float speedScale = 4;
	public float wakeDuration = 5.0f;
	public float wakeFrequency = 0.5f;
	public float WakeForwardOffset = 1;
	
	private int wakeLength = 10;
	private int pointKeys = 10;
	public YachtController yachtLink;
	
	public AnimationCurve widthCurve;
	
	public AnimationCurve wakeShape;
	public AnimationCurve wakeHeight;
	public AnimationCurve wakeAlpha;
	
	
	
	public float baseHeight;
	
	private float lastIndexTime = float.MinValue;
	
	public Renderer rend;
	
	private Mesh mesh;
	private float t;
	
	public AnimationCurve speedAlpha;
	private Vector3 WakeForward;
	
	private Quaternion quat;
	private Vector3[] centralVerts;
	private Vector2[] uv;
	private Color[] colors;
	
	private Color matFade;
	public Color matCol;
	public Material ourMat;
	public float fadeMin = 300;
	public float fadeMax = 600;
	protected Vector3[] verts;
	
	private Vector3 lineDirection,  tDir;
	
	public bool bWillFade;
	public bool bMakeWake;
	
	private float wakeStartTime = 0;
	// Use this for initialization
	
	void Awake () {

		// round up to nearest multiple of frequency
		wakeLength = Mathf.CeilToInt(wakeDuration / wakeFrequency);
		
		// Rotating the heading 90 degrees about up gives the sideways direction that spreads each
		// row.
		quat = Quaternion.AngleAxis(90, Vector3.up);
		
		rend = gameObject.GetComponent<Renderer>();
		
	}
	
	public void Start () {
		StartWake();
	}
	
	public void StartWake(){
		
		
		// Unsnapped start time; it anchors the UV scroll and the rewind check in Update.
		wakeStartTime = yachtLink.getRaceTime() ;
		
		centralVerts = new Vector3[wakeLength];
		pointKeys = wakeShape.keys.Length;
		verts = new Vector3[wakeLength*pointKeys];
		
		uv = new Vector2[wakeLength*pointKeys];
		colors = new Color[wakeLength*pointKeys];
		ourMat = GetComponent<Renderer>().sharedMaterial;
		matFade = new Color(matCol[0],matCol[1],matCol[2],0);
		CreateMesh();
	}
	
	private void CreateMesh(){
		
		
		// create new mesh
		
		print ("Created Mesh");
		
		mesh = new Mesh();
		
		// create 'central vertices' we'll use to construct width
		centralVerts = new Vector3[wakeLength];
		for (int i = 0; i < wakeLength; i++) {
			// Placeholder points 0.1 apart keep the first row directions from being zero-length.
			centralVerts[i] = new Vector3(0,0,-10+i*0.1f);
		}		
		
		// Vertices must exist before triangles are assigned, or Unity rejects the indices.
		CalculateVerts ();
		
		int wiWidth = pointKeys - 1; // width index
		// Two triangles per quad: 10 rows and 3 keys give 9*4*3 = 108 indices; one key makes the
		// loop step zero.
		int[] triangles = new int[(wakeLength-1)*(wiWidth*2)*3];
		
		// <,<+w,<+1   >,<+w-1,<+w
		
		
		
		for (int i = wiWidth*2*3, l = 0; l < triangles.Length/i; l++) {
			for (int j = 0; j < wiWidth; j++) {
				
				// Diagonals alternate by column: for 3 keys in row 0, quad 0 is 0,1,3 and 3,1,4
				// and quad 1 is 1,2,5 and 1,5,4, a zig-zag of splits.
				if (j%2 == 0) { // every other set of triangles needs to be flipped outwards		
					triangles[l*i + j*6] =  l*pointKeys + j;
					triangles[l*i + j*6+1] = l*pointKeys + 1 + j;
					triangles[l*i + j*6+2] = l*pointKeys + pointKeys + j;
					triangles[l*i + j*6+3] = l*pointKeys + pointKeys + j;
					triangles[l*i + j*6+4] = l*pointKeys + 1 + j;
					triangles[l*i + j*6+5] = l*pointKeys + 1 + pointKeys + j;
				} else {
					
					
					triangles[l*i + j*6] =  l*pointKeys + j;
					triangles[l*i + j*6+1] = l*pointKeys + 1 + j;
					triangles[l*i + j*6+2] = l*pointKeys + 1 + pointKeys + j;
					triangles[l*i + j*6+3] = l*pointKeys + j;
					triangles[l*i + j*6+4] = l*pointKeys + 1 + pointKeys + j;
					triangles[l*i + j*6+5] = l*pointKeys + pointKeys + j;
				}
				
				
			}
		}
		
		mesh.triangles = triangles;
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();	
		
			GetComponent<MeshFilter>().sharedMesh = mesh;
	}	
	


	
	
	private void CalculateVerts(){
		//called in Update, so we get a smooth animation of the wake
		
		float uvY = 0;
		
		// Pushes the ribbon along the heading from row 1 to row 0; at least two rows are required.
		WakeForward = (centralVerts[0] - centralVerts[1]).normalized * WakeForwardOffset;
		
		float speedAlphaLocal = speedAlpha.Evaluate(yachtLink.getBoatSpd()/speedScale);
		
		
		for (int i = 0; i < wakeLength; i++) {
			
			// find 'tangent' of central line using quaternions 
			if (i == 0) {
				lineDirection = (centralVerts[i+1] - centralVerts[i]).normalized;
				tDir = quat * lineDirection;
			} else {
				lineDirection = (centralVerts[i] - centralVerts[i-1]).normalized;
				tDir = quat * lineDirection;
			}
			
			t = (float)i/wakeLength;
			
			
			// White vertex colour whose alpha is wakeAlpha along the rows times the speed-based
			// alpha.
			Color col = new Color(1,1,1,wakeAlpha.Evaluate(t)*speedAlphaLocal);
			
			// Not wrapped, so it keeps growing: 40 seconds in, row 2 with frequency 0.5 gives (-1
			// + 40)/8 = 4.875, one texture unit per 8 seconds.
			uvY = (-i*wakeFrequency + (yachtLink.getRaceTime() - wakeStartTime)) / 8;
			
			
			for (int j = 0; j < pointKeys; j++) {
				
				float tempT = wakeShape[j].time;
				// Key time 0 lands at -tDir and 1 at +tDir, scaled by widthCurve and baseWidth;
				// wakeShape and wakeHeight lift the vertex.
				verts[i*pointKeys + j] = ( WakeForward + centralVerts[i] + (-tDir + (tDir*2*tempT))*widthCurve.Evaluate(t)*baseWidth + Vector3.up*baseHeight*wakeShape.Evaluate(tempT)*wakeHeight.Evaluate(t) );
				uv[i*pointKeys + j] = new Vector2(tempT,uvY);//UV mapping
				
				
				
				colors[i*pointKeys + j] = col;
				
				
			}
			
		}
		mesh.vertices = verts;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.RecalculateBounds();
	}
	
	// Update is called once per frame
	void Update () {
		
		
		if (bWillFade) {
			// Hidden above fadeMax or when race time is more than wakeDuration before
			// wakeStartTime; otherwise the tint fades to transparent between fadeMin and fadeMax.
			if (Camera.main.transform.position[1] > fadeMax || wakeStartTime > yachtLink.getRaceTime() + wakeDuration) {
				rend.enabled = false;
				bMakeWake = false;
			} else {
				ourMat.SetColor("_TintColor",Color.Lerp(matCol,matFade,Mathf.Clamp01((Camera.main.transform.position[1] - fadeMin)/(fadeMax-fadeMin))));
				rend.enabled = true;
				bMakeWake = true;
			}
		}
		
		
		// A disabled renderer is not visible, so hidden wakes skip the rebuild.
		if (bMakeWake && rend.isVisible) {
			
			if (centralVerts != null) {
				for (int i = 0; i < centralVerts.Length; i++) {
					// Every row samples the exact time i*wakeFrequency back, with no modal split.
					centralVerts[i] = yachtLink.getCurveStep(-i*wakeFrequency);
				}	
				CalculateVerts();
			}
			
		}
	}
	
}
