/*
 * Draws a boat's wake as a flat ribbon mesh from position samples taken every setFrequency units
 * of race time. LateUpdate compares the newest sampled time with the yacht's current time. When
 * the two drift apart, it calls AddTrailPoint to add segments forward or rebuild old ones
 * backward, up to trailJumpFill per frame. AddTrailPoint moves a ring-buffer index, and
 * UpdateTrailPointVerts writes that slot's vertices. handleAlphas drives the shader offsets and
 * the fade. MakeStart must run first, because it creates the mesh and the arrays.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class TrailMeshLine : MonoBehaviour {

	public YachtController ourYachtController;
	
	public int trailNumPoints = 150;
	/// <summary>
	/// This caps how many points are added in one frame while catching up; with the defaults,
	/// refilling all 150 slots takes three frames.
	/// </summary>
	public int trailJumpFill = 50;

	public int trailPointSideCount = 10;
	
	public float trailPointRadius = 2f;
	private float trailPointThickness = 0.8f;

	public float trailOffset = -1.01f;
	
	private bool bFirstPoint = true;
	
	private float lastPointTime;
	private float lastUpdateTime = -1;
	private float timeDistance;
	private float currentTime;

	public float trailIn = 200f;
	public float trailMax = 2600f;

	public float setFrequency = 2f;
	
	float trailAlpha;
	float intendedAlpha;

	public float labelFadeDown = 0.33f;
	
	public StateController stateLink;

	private bool shouldSetBounds = true;

	public Color colour;
	
	private int trailPointVertCount;
	
	private Material mat;
	
	public Vector3[] verts;
	public Vector3[] normals;
	public Vector2[] uvs;
	public Vector2[] uv2s;
	public int[] tris;
	public Color[] cols;
	
	/// <summary>
	/// This is the ring-buffer slot last written: trailPointCurrent wrapped into
	/// 0..trailNumPoints-1.
	/// </summary>
	public int trailPoint0Idx;
	public int trailPointCurrent;
	
	/// <summary>
	/// Kept in -1..1. A reversal first passes through 0, so the call that reverses rewrites the
	/// same slot without moving.
	/// </summary>
	private int trailDirection;
	
	/// <summary>
	/// Race time of the newest sampled point. Starting at float.MinValue makes the first LateUpdate
	/// see a huge gap and pull this value into the data window.
	/// </summary>
	float floatingPointTime = float.MinValue;
	
	Vector3[] circle;
	Vector2[] circleUV;
	Quaternion quat;
	private Vector3 baseLineDir = Vector3.zero;
	private Vector3 lineDirection;
	private Vector3 basetDir = Vector3.zero;
	private Vector3 tDir;
	private Mesh mesh;
	
	void OnDestroy() {
		if (mesh) {
			// The mesh is built at runtime in MakeStart, so it is destroyed together with this
			// component.
			DestroyImmediate(mesh, true);
		}
	}
	
	// Use this for initialization
	void Start () {
        // The radius is scaled before MakeStart, so every vertex written afterwards uses the wider
        // ribbon.
        if (StateController.Instance.deviceType == StateController.enDeviceType.TABLET)
            trailPointRadius *= 1.5f;

		MakeStart(ourYachtController.colour);
	}

	public void MakeStart(Color col)
	{
		// Turning a horizontal direction 90 degrees about up gives the sideways vector that sets
		// the ribbon's width.
		quat = Quaternion.AngleAxis(90, Vector3.up);
		
		colour = col;
		
		stateLink = StateController.Instance;
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;

		// Each segment has six vertices: 0-2 across its older end (left, centre, right) and 3-5
		// across its newer end.
		trailPointVertCount = trailNumPoints * 6;
		
		SetCircle(trailPointSideCount, transform.position, trailPointRadius);
		
		verts = new Vector3[trailPointVertCount];
		uvs = new Vector2[trailPointVertCount];
		uv2s = new Vector2[trailPointVertCount];
		tris = new int[(trailNumPoints) * 3 * 4];
		normals = new Vector3[trailPointVertCount];
		cols = new Color[trailPointVertCount];
		
		for (int i = 0;i < trailPointVertCount;i++) {
			normals[i] = Vector3.up;
			cols[i] = col;
		}

		for (int i = 0;i < trailNumPoints;i++)
		{
			// These build the left quad 0-3-4-1 and the right quad 1-4-5-2, each split into two
			// triangles along the centre line.
			tris[i*12+0] = i*6 + 0;
			tris[i*12+1] = i*6 + 3;
			tris[i*12+2] = i*6 + 4;

			tris[i*12+3] = i*6 + 0;
			tris[i*12+4] = i*6 + 4;
			tris[i*12+5] = i*6 + 1;

			tris[i*12+6] = i*6 + 1;
			tris[i*12+7] = i*6 + 4;
			tris[i*12+8] = i*6 + 2;

			tris[i*12+9] = i*6 + 2;
			tris[i*12+10] = i*6 + 4;
			tris[i*12+11] = i*6 + 5;

		}

		float unit;
		for (int i = 0;i < trailNumPoints;i++)
		{
			// u runs along the ring: slot i spans i/(N+1) to (i+1)/(N+1), so with 150 points slot
			// 10 covers about 0.066 to 0.073.
			unit = (float)i / (float)(trailNumPoints + 1);

			// uv2.y is 1 on the centre vertices and 0 on the edges, which gives the shader a
			// coordinate across the ribbon.
			uv2s[i*6+0] = new Vector2(0.0f, 0f);
            uv2s[i*6+1] = new Vector2(0.0f, 1f);
			uv2s[i*6+2] = new Vector2(0.0f, 0f);

            uv2s[i*6+3] = new Vector2(0.0f, 0f);
			uv2s[i*6+4] = new Vector2(0.0f, 1f);
			uv2s[i*6+5] = new Vector2(0.0f, 0f);

			uvs[i*6+0] = new Vector2(unit, 0);
			uvs[i*6+1] = new Vector2(unit, 0);
			uvs[i*6+2] = new Vector2(unit, 0);

			uvs[i*6+3] = new Vector2(unit + 1f / (float)(trailNumPoints + 1), 0);
			uvs[i*6+4] = new Vector2(unit + 1f / (float)(trailNumPoints + 1), 0);
			uvs[i*6+5] = new Vector2(unit + 1f / (float)(trailNumPoints + 1), 0);
		}

		for (int i = 0;i < uv2s.Length;i++)
			verts[i] = new Vector3(0, 0, 0);

		// The triangles, UVs and colours are uploaded only here; UpdateMesh later replaces just
		// the vertices.
		InstantiateMesh();

	}
	
	protected void InstantiateMesh()
	{
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.uv2 = uv2s;
		
		mesh.colors = cols;
		mesh.triangles = tris;
		mesh.normals = normals;
		mesh.RecalculateBounds();
	}
	public void ToggleTrail (bool isOn) {
		if (isOn) {
			intendedAlpha = 1;
		}
		else {
			intendedAlpha = 0;
		}
	}
	
	protected void UpdateMesh()
	{
		mesh.vertices = verts;
		mesh.RecalculateBounds();
	}

	public void AddTrailPoint(Vector3 posA, Vector3 posB, Vector3 posC, int direction, bool visible, bool setBounds, bool bUpdate)
	{
		shouldSetBounds = setBounds;
		
		if (bUpdate) {
			shouldSetBounds = true;
		}

		// The material instance is fetched on the first point and tinted; handleAlphas touches
		// shader values only once it exists.
		if (!mat) {
			mat = GetComponent<Renderer>().material;
			mat.color = colour;
		}
		// After forward steps trailDirection is 1. A -1 call makes it 0, so the same slot is
		// rewritten; the next -1 call then starts moving backward.
		trailDirection = Mathf.Clamp(trailDirection + direction, -1, 1);
		
		trailPointCurrent += trailDirection;
		
		// Repeat also wraps negative counts: with 150 points, a count of -1 gives slot 149.
		trailPoint0Idx = Mathf.RoundToInt( Mathf.Repeat(trailPointCurrent, trailNumPoints));
		// This aligns the gradient with the newest slot. With 150 points, slot 75 and trailOffset
		// -1.01 give -(75/151)+1.01, about 0.513.
		mat.SetFloat("_gradOffset", -((float)trailPoint0Idx / (float)(trailNumPoints + 1)) - trailOffset);
		
		lastUpdateTime = ourYachtController.getRaceTime();

		UpdateTrailPointVerts(posA, posB, posC, trailPoint0Idx, trailPointCurrent, visible, trailDirection, direction);
	}
	
	protected void UpdateTrailPointVerts(Vector3 pos, Vector3 posB, Vector3 posC, int trailPoint, int trailPointCurrent, bool visible, int direction, int trueDirection)
	{
		int trailPointVertIdx = trailPoint * 6;

		// basetDir is the direction the previous forward segment used for its newer end. So
		// consecutive forward segments share identical vertices at posB and join without a gap.
		lineDirection = (pos - posB).normalized;
		baseLineDir = (posB - posC).normalized;
		tDir = quat * lineDirection;
		basetDir = quat * baseLineDir;
		
		float currPos = (float)trailPointCurrent/(float)trailNumPoints;
		
		if (direction < 0) {
			currPos = (float)(trailPointCurrent - trailNumPoints + 1) / (float)trailNumPoints;
		}
		if (direction > 0) {
			currPos = (float)(trailPointCurrent + trailNumPoints*2) / (float)trailNumPoints;
			int markOut2 = Mathf.RoundToInt( Mathf.Repeat(trailPoint + 1, trailNumPoints)) * 3;
			int markOut1 = Mathf.RoundToInt( Mathf.Repeat(trailPoint + direction * 2, trailNumPoints)) * 3;

		} else if (direction < 0) {
			currPos = (float)(trailPointCurrent - trailNumPoints*2) / (float)trailNumPoints;
			int markOut3 = Mathf.RoundToInt( Mathf.Repeat(trailPoint - 1, trailNumPoints)) * 3;
			int markOut4 = Mathf.RoundToInt( Mathf.Repeat(trailPoint - 2, trailNumPoints)) * 3;
		} else {
			if (trueDirection == -1) {
				currPos = (float)(trailPointCurrent - trailNumPoints + 1) / (float)trailNumPoints;
				int markOut5 = Mathf.RoundToInt( Mathf.Repeat(trailPoint, trailNumPoints)) * 3;

				currPos = (float)(trailPointCurrent - trailNumPoints*2) / (float)trailNumPoints;
				int markOut9 = Mathf.RoundToInt( Mathf.Repeat(trailPoint - 1, trailNumPoints)) * 3;

				currPos = (float)(trailPointCurrent - trailNumPoints + 1) / (float)trailNumPoints;
				int markOut10 = Mathf.RoundToInt( Mathf.Repeat(trailPoint + 1, trailNumPoints)) * 3;
				int markOut6 = Mathf.RoundToInt( Mathf.Repeat(trailPoint - 2, trailNumPoints)) * 3;

			}
			if (trueDirection == 1) {
				currPos = (float)(trailPointCurrent - 1) / (float)trailNumPoints;
				int markOut7 = Mathf.RoundToInt( Mathf.Repeat(trailPoint - 1, trailNumPoints)) * 3;

				currPos = (float)(trailPointCurrent + 1) / (float)trailNumPoints;
				int markOut8 = Mathf.RoundToInt( Mathf.Repeat(trailPoint + 1, trailNumPoints)) * 3;

				currPos = (float)(trailPointCurrent + 1) / (float)trailNumPoints;
				int markOut11 = Mathf.RoundToInt(Mathf.Repeat(trailPoint + 2, trailNumPoints)) * 3;
			}
		}


		// On the first point, the first trailNumPoints*3 vertices are placed at pos. Those
		// vertices then sit there, not at the origin, until their slots are written.
		if (bFirstPoint) {
			for (int i = 0;i < trailNumPoints * 3;i++)
				verts[i] = pos;

			bFirstPoint = false;
		}


		verts[trailPointVertIdx + 3] = pos - tDir * trailPointRadius;
		verts[trailPointVertIdx + 4] = pos;
		verts[trailPointVertIdx + 5] = pos + tDir * trailPointRadius;

		verts[trailPointVertIdx + 0] = posB - basetDir * trailPointRadius;
		verts[trailPointVertIdx + 1] = posB;
		verts[trailPointVertIdx + 2] = posB + basetDir * trailPointRadius;

        UpdateMesh();

	}
	
	void SetCircle(int pntCount, Vector3 location, float rad)
	{
		// Entries 0..pntCount-1 form an outer ring at rad, and the rest form an inner ring inset
		// by trailPointThickness. Ten sides give 36-degree steps; div is in radians.
		circle = new Vector3[pntCount * 2];
		circleUV = new Vector2[pntCount * 2];
		
		float div = 360f / pntCount * Mathf.Deg2Rad;
		for (int i = 0;i < pntCount;i++)
		{
			circleUV[i] = new Vector2(0.5f + Mathf.Sin(i * div)/2, 0.5f + Mathf.Cos(i * div)/2);

			circleUV[i + pntCount] = new Vector2(0.5f + (0.3f * Mathf.Sin(i * div)/2), 0.5f + (0.3f * Mathf.Cos(i * div)/2));
			circle[i] = new Vector3(rad * Mathf.Sin(i * div), 0, rad * Mathf.Cos(i * div));
			circle[i + pntCount] = new Vector3((rad - trailPointThickness) * Mathf.Sin(i * div), 0, (rad - trailPointThickness) * Mathf.Cos(i * div));
		}

	}
	
	void handleAlphas()
	{
		
		if (StateController.Instance.bTrailsOn) {
			intendedAlpha = 1f;
		}
		else {
			intendedAlpha = 0f;
		}

		if (mat) {
			float camHeight = Camera.main.transform.position[1];
			// With the defaults, a camera at height 1500 gives (1500-200)/2600 = 0.5, so
			// _texOffset is -0.5. At height 200 or below, the renderer is off.
			if (camHeight > trailIn) {
				mat.SetFloat("_texOffset", Mathf.Lerp(-1f, 0f, (camHeight - trailIn) / trailMax));
				gameObject.GetComponent<Renderer>().enabled = true;
			} else {
				mat.SetFloat("_texOffset", -1f);
				gameObject.GetComponent<Renderer>().enabled = false;
			}
		}


		// The alpha eases toward its target at a rate of 3 per second. The target is scaled down
		// to labelFadeDown while the boat's label is off.
		trailAlpha = Mathf.Lerp(trailAlpha, intendedAlpha * (ourYachtController.LabelOn()? 1 : labelFadeDown), Time.deltaTime * 3f);
		
		if (mat) {
			mat.SetFloat("_ForceAlpha", trailAlpha);
		}

		if (mat) {
			// This grows by one slot's u width for every two units of race time since the last
			// point, so the gradient creeps forward between samples.
			float funkOffset = (1f / (trailNumPoints + 1)) * (ourYachtController.getRaceTime() - lastUpdateTime) / 2f;
			mat.SetFloat("_gradOffset", -((float)trailPoint0Idx / (float)(trailNumPoints + 1)) - trailOffset - funkOffset);
		}
	}

	// Catchup functions
    // this should be happening for the history kits helps with bursty heavy load jitter

	void LateUpdate() {

		// Vertices are stored in world space, so the transform is kept at identity.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

		if (!ourYachtController.posCurves.bDataValid())
			return;

		currentTime = ourYachtController.getCurrentTime();
		timeDistance = ourYachtController.getCurrentTime() - floatingPointTime;

        int jumpCount = 0;
        
        // first things first, check if we need to dump all our point data. this happens if it's been too long?
		// or at the start?
		if (timeDistance > setFrequency ||
		   timeDistance < 0) {
			
			// if the catch up time is too distant we need to bomb it out
			if (floatingPointTime < ourYachtController.posCurves.getEarliestTime()) {
				floatingPointTime = ourYachtController.posCurves.getEarliestTime();
			}
			// If the newest point lags by more than the whole trail span, older points are
			// skipped. With the defaults it restarts 300 units back, so at most 150 forward steps
			// rebuild the trail.
			if (floatingPointTime < currentTime - (trailNumPoints * setFrequency)) {
				floatingPointTime = currentTime - trailNumPoints * setFrequency;
			}
            else if (floatingPointTime > currentTime + (trailNumPoints * setFrequency)) {
				// If the newest point is too far ahead, it is placed one interval beyond the span
				// so the backward loop rewrites the whole ring.
				floatingPointTime = currentTime + (trailNumPoints + 1) * setFrequency;
			}

			// We need to decide whether we're backwards or forwards
			
			if (ourYachtController.getCurrentTime() > floatingPointTime) {
				// Each step advances one interval and samples the new point with the two points
				// before it. bUpdate is set near the current time and on the second-to-last step
				// allowed.
				while (jumpCount < trailJumpFill && ourYachtController.getCurrentTime() - floatingPointTime > setFrequency) {
					floatingPointTime += setFrequency;

					AddTrailPoint(
					ourYachtController.posCurves.getPosition(floatingPointTime),
					ourYachtController.posCurves.getPosition(floatingPointTime - setFrequency),
					ourYachtController.posCurves.getPosition(floatingPointTime - setFrequency * 2f),
					1,
					true,
					false,
					Mathf.Abs(currentTime - floatingPointTime) < setFrequency || jumpCount + 2 == trailJumpFill
					);
 
					jumpCount++;
				}
			} else {
				
				// Going backward, the point written is the oldest one, trailNumPoints-1 intervals
				// behind floatingPointTime, with direction -1.
				while (jumpCount < trailJumpFill && ourYachtController.getCurrentTime() - floatingPointTime < -setFrequency) {
					
					// Once the trail window reaches before the earliest data, the point is passed
					// as not visible.
					if (floatingPointTime - trailNumPoints * setFrequency > ourYachtController.posCurves.getEarliestTime() ) {
						AddTrailPoint(
							ourYachtController.posCurves.getPosition(floatingPointTime - (trailNumPoints - 1) * setFrequency),
							ourYachtController.posCurves.getPosition(floatingPointTime - (trailNumPoints - 1) * setFrequency - setFrequency),
							ourYachtController.posCurves.getPosition(floatingPointTime - (trailNumPoints - 1) * setFrequency - setFrequency * 2f),
							-1,
							true,
							false,
							Mathf.Abs(currentTime - floatingPointTime) < setFrequency || jumpCount + 2 == trailJumpFill
							);
					} else {
						AddTrailPoint(
							ourYachtController.posCurves.getPosition(floatingPointTime - (trailNumPoints - 1) * setFrequency),
							ourYachtController.posCurves.getPosition(floatingPointTime - (trailNumPoints - 1) * setFrequency - setFrequency),
							ourYachtController.posCurves.getPosition(floatingPointTime - (trailNumPoints - 1) * setFrequency - setFrequency * 2f),
							-1,
							false,
							false,
							Mathf.Abs(currentTime - floatingPointTime) < setFrequency || jumpCount + 2 == trailJumpFill
							);
					}
					
					floatingPointTime -= setFrequency;
					
					jumpCount++;
				}
			}
		}

		handleAlphas();
	}
}
