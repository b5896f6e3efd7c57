/*
 * Draws a wake ribbon behind a yacht as a grid mesh whose rows follow the yacht's recent path.
 * Start calls StartWake, which sizes the buffers from wakeDuration, wakeFrequency and the
 * wakeShape keys and has CreateMesh build the mesh once. Each LateUpdate then sets visibility and
 * fade from camera height, and populateCentralVerts samples one path point per row from yachtLink
 * before CalculateVerts rebuilds positions, UVs and colours. Subclasses override those three
 * methods and share the protected buffers.
 */
using UnityEngine;

public class wakeCurved : MonoBehaviour {
	public YachtController yachtLink;
	
	public AnimationCurve widthCurve;
	public AnimationCurve wakeShape;
	public AnimationCurve wakeHeight;
	public AnimationCurve wakeAlpha;
	public AnimationCurve wakeTextureBlend;

	public AnimationCurve speedAlpha;
	public float baseHeight;
	public float baseWidth = 0.6f;
	public float speedScale = 4;
	public float wakeDuration = 5.0f;
	public float wakeFrequency = 0.5f;
	public float WakeForwardOffset = 1;
	public bool reverseTris = true;

	protected int wakeLength = 10;
	/// <summary>
	/// pointKeys is the vertex count per row, so verts, uv and colors hold wakeLength*pointKeys
	/// entries, with row i starting at index i*pointKeys.
	/// </summary>
	protected int pointKeys = 10;

	
	public Renderer rend;

	protected Mesh mesh;

	protected float t;
	protected float lastIndexTime = float.MinValue;
	protected Vector3 WakeForward;
	protected Quaternion quat;
	protected Vector3[] centralVerts;
	protected Vector2[] uv;
	protected Color[] colors;
	
	protected Color matFade;
	public Color matCol;
	public Material ourMat;
	public float fadeMin = 300;
	public float fadeMax = 600;
	protected Vector3[] verts;
	protected Vector3 lineDirection, tDir;
	
	public bool bWillFade;
	public bool bMakeWake;
	protected float wakeStartTime ;

	public int blendZone = 1;
	public float textureTiling = 8;

	// Use this for initialization
	void Awake () {

		// round up to nearest multiple of frequency
		wakeLength = Mathf.CeilToInt(wakeDuration / wakeFrequency);

		// Rotating a horizontal heading 90 degrees about the up axis gives the sideways direction
		// used to spread each row.
		quat = Quaternion.AngleAxis(90, Vector3.up);
		
		rend = gameObject.GetComponent<Renderer>();

	}

	public void Start () {
		StartWake();
	}
	
	public void reStartWake (string level) {
		print ("Wake Level: " + level);
		// int.Parse throws FormatException on text that is not an integer; level 0 picks the full
		// length and any other integer half.
		if (int.Parse(level) == 0) {
			wakeLength = Mathf.CeilToInt(wakeDuration / wakeFrequency);
		} else {
			wakeLength = Mathf.CeilToInt(0.5f * wakeDuration / wakeFrequency);
		}
		StartWake();
	}
	
	public virtual void StartWake(){
		// wakeState 0 gives the full row count and any other state half: duration 5 and frequency
		// 0.5 give 10 rows or 5.
		if (StateController.Instance.wakeState == 0) {
			wakeLength = Mathf.CeilToInt(wakeDuration / wakeFrequency);
		} else {
			wakeLength = Mathf.CeilToInt(0.5f * wakeDuration / wakeFrequency);
		}
		// Snaps the start to the next multiple of wakeFrequency after the race time: 12.3 with
		// frequency 0.5 gives 12.3 + 0.5 - 0.3 = 12.5, and an exact 12.0 also gives 12.5.
		wakeStartTime = yachtLink.getRaceTime() + wakeFrequency - yachtLink.getRaceTime() % wakeFrequency ;

		centralVerts = new Vector3[wakeLength];
		pointKeys = wakeShape.keys.Length;
		verts = new Vector3[wakeLength*pointKeys];
		
		uv = new Vector2[wakeLength*pointKeys];
		colors = new Color[wakeLength*pointKeys];
		// sharedMaterial is shared by every renderer using it, so the tint set in LateUpdate
		// reaches them all.
		ourMat = GetComponent<Renderer>().sharedMaterial;
		matFade = new Color(matCol[0],matCol[1],matCol[2],0);
		CreateMesh();
	}

	public void CreateMesh(){
	
		
		// create new mesh
		mesh = new Mesh();

		// create 'central vertices' we'll use to construct width
		centralVerts = new Vector3[wakeLength];
		for (int i = 0; i < wakeLength; i++) {
			// Placeholder points 0.1 apart along z, so the row directions in the first
			// CalculateVerts are not zero-length.
			centralVerts[i] = new Vector3(0,0,-10+i*0.1f);
		}		
		
		// Vertices must be on the mesh before triangles, because Unity rejects indices beyond the
		// vertex count.
		CalculateVerts ();
		
		int wiWidth = pointKeys - 1; // width index
		// Each quad is two triangles of three indices: 10 rows and 3 keys give 9*4*3 = 108.
		// wakeShape needs at least two keys, or the loop step i is zero.
		int[] triangles = new int[(wakeLength-1)*(wiWidth*2)*3];
		
		// <,<+w,<+1   >,<+w-1,<+w
		
		
		
		for (int i = wiWidth*2*3, l = 0; l < triangles.Length/i; l++) {
			for (int j = 0; j < wiWidth; j++) {
				
				// For 3 keys in row 0, quad 0 here is 0,1,3 and 3,1,4, split along the 1-3
				// diagonal; the other branch gives 0,1,4 and 0,4,3. With reverseTris set every
				// quad takes the other branch.
				if (j%2 == 0 && !reverseTris) { // every other set of triangles needs to be flipped outwards		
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
	
	
	public virtual void CalculateVerts(){
		//called in LateUpdate, so we get a smooth animation of the wake
		
		float uvY = 0;

		// Pushes the whole ribbon along the heading from row 1 to row 0; at least two rows are
		// required.
		WakeForward = (centralVerts[0] - centralVerts[1]).normalized * WakeForwardOffset;

		float speedAlphaLocal = speedAlpha.Evaluate(yachtLink.getBoatSpd()/speedScale);

		float raceTimeModal = yachtLink.getRaceTime() - wakeStartTime;

		raceTimeModal = Mathf.Repeat(raceTimeModal, textureTiling);
		float blendRaceTimeModal = raceTimeModal;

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
			// Later rows use modal samples, so t advances by the elapsed part of a step and UV
			// time snaps to whole steps: 10 rows, frequency 0.5 and time 3.2 give row 3 t = 0.3 +
			// 0.2/5 = 0.34 and UV time 3.0.
			if (i > blendZone ) {
				t += (raceTimeModal % wakeFrequency)/(wakeLength * wakeFrequency);
				blendRaceTimeModal = (raceTimeModal - (raceTimeModal % wakeFrequency));
			}
			
			Color col = new Color(1,1,1,wakeAlpha.Evaluate(t)*speedAlphaLocal);

			// Row 3 at UV time 3.0 with tiling 8 gives (-1.5 + 3.0)/8 = 0.1875.
			uvY =  (-i*wakeFrequency + blendRaceTimeModal) / textureTiling;
			
			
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


	void LateUpdate () {
		
		if (StateController.Instance.wakeState < 2) {
			if (bWillFade) {
				// Hidden above fadeMax, a quarter of it in wakeState 1, or when race time is more
				// than wakeDuration before wakeStartTime.
				if (Camera.main.transform.position[1] > (StateController.Instance.wakeState == 1 ? fadeMax/4 : fadeMax) || wakeStartTime > yachtLink.getRaceTime() + wakeDuration) {
					rend.enabled = false;
					bMakeWake = false;
				} else {
					// Camera height 450 with the defaults gives (450-300)/300 = 0.5, halfway to
					// transparent.
					ourMat.SetColor("_TintColor",Color.Lerp(matCol,matFade,Mathf.Clamp01((Camera.main.transform.position[1] - fadeMin)/(fadeMax-fadeMin))));
					rend.enabled = true;
					bMakeWake = true;
				}
			}
			
			populateCentralVerts ();
			

		} else {
			rend.enabled=false;
			bMakeWake = false;
		}
		
	}

	public virtual void populateCentralVerts() {
		// With bWillFade off, bMakeWake keeps its Inspector value.
		if (bMakeWake && rend.isVisible) {
			if (centralVerts != null) {
				for (int i = 0; i < centralVerts.Length; i++) {
					if (i>blendZone)
						centralVerts[i] = yachtLink.getCurveStepModal(-i*wakeFrequency,wakeFrequency);
					else
						centralVerts[i] = yachtLink.getCurveStep(-i*wakeFrequency);
				}
				CalculateVerts();
			}
		}

	}
	
}
