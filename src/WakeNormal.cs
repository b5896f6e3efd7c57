/*
 * Draws a wake ribbon behind a yacht as a three-row mesh: a center polyline taken from
 * centralVerts, plus a row on each side offset perpendicular to it. Awake sizes the buffers from
 * wakeLength and links any child WakePhysical. Start links the parent YachtController, then builds
 * the mesh and its fixed triangle list. LateUpdate rewrites vertices and UVs every frame, and
 * catamaran and simpleCatWake choose which of three vertex builders runs.
 */
using UnityEngine;

public class WakeNormal : MonoBehaviour {
	public WakePhysical physicalWake = null;
	
	public bool catamaran =false;
	public float catwidth=1.0f;
	
	public bool simpleCatWake=false;
	
	private YachtController yachtLink;
	public Renderer rend=null;
	Mesh mesh =null;
	public Vector3[] centralVerts=null;
	public float[] heelAng=null;
	public float centralVel=0f;
	Vector3[] verts=null;
	Vector2[] uv=null;
	Vector2[] uv2=null;
	Color[] vertCols=null;
	
	
	public bool offsetZSeq=true;
	/// <summary>
	/// Shared by every instance: each wake using offsetZSeq takes the next value, so successive
	/// wakes sit at local y 0, 0.1, 0.2 and so on.
	/// </summary>
	static int rq=0;
	
	public float wakeWidthScale = 1.0f;
	public float waveAmplitude=0.5f;
	public int MAXLEN=16;
	float HeelCriticial = 1.2f;
	
	
	public int wakeLength=18;
	public bool showWakes = true;
	
	void OnDestroy()
	{
		if(mesh)
			DestroyImmediate(mesh,true);
		if(physicalWake)
			DestroyImmediate(physicalWake,true);
	}
	void Awake()
	{
		heelAng = new float[wakeLength];
		physicalWake = GetComponentInChildren<WakePhysical>();
		if(physicalWake)
		{
			physicalWake.ourWakeNormal = this;
			physicalWake.wakeLength = wakeLength;
			physicalWake.StartWake();
		}
		// Buffers hold three rows of wakeLength L: [0, L) is the center line, [L, 2L) one side and
		// [2L, 3L) the other; CreateMesh's triangle indices depend on this layout.
		verts = new Vector3[this.wakeLength*3];
		uv = new Vector2[this.wakeLength*3];
		uv2 = new Vector2[this.wakeLength*3];
		vertCols = new Color[this.wakeLength*3];
		rend = GetComponent<Renderer>(); // cache link
		GetComponent<Renderer>().enabled = false;
		if(offsetZSeq)
		{
			this.transform.localPosition = new Vector3(0,rq*0.1f,0);
			rq++;
		}
	}
	// Use this for initialization
	void Start () {
		// The parent must carry YachtController; CreateMesh reads its team and every vertex
		// builder reads its distTravelled.
		yachtLink=transform.parent.GetComponent<YachtController>();
		CreateMesh();
	}
	
	void CreateMesh()
	{
		if(!offsetZSeq)
		{
			Material mtl = GetComponent<Renderer>().material;
			mtl.renderQueue = 3000+yachtLink.team;
		}
		
		mesh = new Mesh();
		this.centralVerts = new Vector3[this.wakeLength];
		this.centralVel = 3.0f;
		// initialize the wake points with a shape you'd want   
		for (int i=0; i<wakeLength; i++)
			this.centralVerts[i] = new Vector3(0,0,-10.0f+i*0.1f);
		// Vertices are assigned before the triangle list so every index set below is within the
		// mesh's vertex array.
		if(catamaran)
			CalculateVertsWithFade();
		else
			CalculateVerts();
			
		// Twelve indices per segment, two triangles to each side row; because the loop starts at
		// 1, the first twelve entries stay zero.
		int[] triangles = new int[6*2*(this.wakeLength-1)];
		for (int i=1; i<this.wakeLength-1; i++)  //NOTE: indicies from 1 .. up to numPointsOnLine-2
			//to compensate for -1 index for first 1st point 
		{
			int k = i*2*6;
			
			// Segment i joins center i and i+1 with side vertices L+i and L+i+1, then with 2L+i
			// and 2L+i+1 in the opposite winding order.
			triangles[k] = i;
			triangles[k + 1] = this.wakeLength + i;
			triangles[k + 2] = this.wakeLength + 1 + i;
			
			triangles[k + 3] = i;
			triangles[k + 4] = this.wakeLength + 1 + i;
			triangles[k + 5] = i + 1;
					
			triangles[k + 6] = i;
			triangles[k + 7] = i + 2*this.wakeLength+1;
			triangles[k + 8] = i + 2*this.wakeLength;
					
			triangles[k + 9] = i;
			triangles[k + 10] = i + 1;
			triangles[k + 11] = i + 2*this.wakeLength+1;
		}
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		GetComponent<MeshFilter>().sharedMesh =mesh;
	}
	/// <summary>
	/// Constant-width variant: the side rows sit catwidth from the center line, and dv is not
	/// wrapped.
	/// </summary>
	void CalculateVerts2()
	{
		Vector3 tanget;
		int i=0;
		float dv=0;
		dv = 0;
		for(i=0;i<wakeLength;i++)
		{
			if(i==0)
				dv = yachtLink.distTravelled/26f;
			else
				dv -= (centralVerts[i]-centralVerts[i-1]).magnitude/26f; 
			uv[i] = new Vector2(dv,0.5f);
			uv2[i] = new Vector2(1.0f*i/(wakeLength-1),0.5f);
			
			verts[i]=centralVerts[i];
			if(i==0)
				tanget = (centralVerts[1]-centralVerts[0]).normalized;
			else if( (i<wakeLength-1) && (i>0) )
				tanget = (centralVerts[i+1]-centralVerts[i-1]).normalized;
			else
				tanget = (centralVerts[i]-centralVerts[i-1]).normalized;
			float len =0.2f*(centralVerts[wakeLength-1]- centralVerts[0]).magnitude;
			tanget = catwidth*new Vector3(-tanget.z,0,tanget.x);
			if(i>0)
			{
				verts[i+wakeLength]=(centralVerts[i-1]+centralVerts[i])* 0.5f + tanget;
				verts[i+2*wakeLength]=(centralVerts[i-1]+centralVerts[i])* 0.5f - tanget;
				
				uv[i+wakeLength] = new Vector2(dv-0.2f,1f);
				uv2[i+wakeLength] = new Vector2(1.0f*i/(wakeLength-1),1f);
				
				uv[i+2*wakeLength] = new Vector2(dv-0.2f,0);
				uv2[i+2*wakeLength] = new Vector2(1.0f*i/(wakeLength-1),0f);
			}
			
		}
		
		mesh.vertices = verts;
		mesh.uv = uv;
		mesh.uv2 = uv2;
		mesh.RecalculateBounds();
	}
	
	void CalculateVerts()
	{
		Vector3 tanget;
		int i=0;
		float diffV=0;
		i = 0;
		for(i=0;i<wakeLength;i++)
		 {
			// u starts at distTravelled/26 wrapped into [0, 2) and drops by each segment's
			// length/26 toward the tail; distTravelled 78 gives 3, which wraps to 1.
			if(i==0)
				diffV = Mathf.Repeat(yachtLink.distTravelled/26f,2);
			else
				diffV -= (centralVerts[i]-centralVerts[i-1]).magnitude/26f; 
				
			uv[i] = new Vector2(diffV,0.5f);
			// uv2.x runs from 0 at the head to 1 at the tail; v is 0.5 on the center row and 1 or
			// 0 on the side rows.
			uv2[i] = new Vector2(1.0f*i/(wakeLength-1),0.5f);
			
			verts[i]=centralVerts[i];
			// Uses a central difference inside the line and one-sided ones at the ends; needs
			// wakeLength of at least 2.
			if(i==0)
				tanget = (centralVerts[1]-centralVerts[0]).normalized;
			else if( (i<wakeLength-1) && (i>0) )
				tanget = (centralVerts[i+1]-centralVerts[i-1]).normalized;
			else
				tanget = (centralVerts[i]-centralVerts[i-1]).normalized;
			float len =0.2f* (centralVerts[wakeLength-1]- centralVerts[0]).magnitude;
			// Half-width is wakeWidthScale times len*0.25*i, capped at 5*i; a head-to-tail span of
			// 40 gives len 8, so i=3 yields 6.
			tanget = wakeWidthScale*Mathf.Clamp(len *0.25f*(i)  , 0,5*i) * new Vector3(-tanget.z,0,tanget.x);
			if(i>0)
			{
				// Side vertex i sits at the midpoint of center points i-1 and i; index 0 of each
				// side row is not written.
				verts[i+wakeLength]=(centralVerts[i-1]+centralVerts[i])* 0.5f + tanget;
				verts[i+2*wakeLength]=(centralVerts[i-1]+centralVerts[i])* 0.5f - tanget;
				
				uv[i+wakeLength] = new Vector2(diffV-0.2f,1f);
				uv2[i+wakeLength] = new Vector2(1.0f*i/(wakeLength-1),1f);
				
				uv[i+2*wakeLength] = new Vector2(diffV-0.2f,0);
				uv2[i+2*wakeLength] = new Vector2(1.0f*i/(wakeLength-1),0f);
			}
			
		}
		mesh.vertices = verts;
		mesh.uv = uv;
		mesh.uv2 = uv2;
		mesh.RecalculateBounds();
	}
	/// <summary>
	/// Same as CalculateVerts except that u is not wrapped and vertices get opaque white colors.
	/// </summary>
	void CalculateVertsWithFade()
	{
		Vector3 tanget;
		int i=0;
		float dv=0;
		dv = 0;
		for(i=0;i<wakeLength;i++)
		{
			if(i==0)
				dv = yachtLink.distTravelled/26f;
			else
				dv -= (centralVerts[i]-centralVerts[i-1]).magnitude/26f; 
			uv[i] = new Vector2(dv,0.5f);
			uv2[i] = new Vector2(1.0f*i/(wakeLength-1),0.5f);
			
			verts[i]=centralVerts[i];
			vertCols[i] = new Color(1,1,1,1);
			if(i==0)
				tanget = (centralVerts[1]-centralVerts[0]).normalized;
			else if( (i<wakeLength-1) && (i>0) )
				tanget = (centralVerts[i+1]-centralVerts[i-1]).normalized;
			else
				tanget = (centralVerts[i]-centralVerts[i-1]).normalized;
			float len =0.2f*(centralVerts[wakeLength-1]- centralVerts[0]).magnitude;
			tanget = wakeWidthScale*Mathf.Clamp(len *0.25f*(i)  , 0,5*i) * new Vector3(-tanget.z,0,tanget.x);
			if(i>0)
			{
				verts[i+wakeLength]=(centralVerts[i-1]+centralVerts[i])* 0.5f + tanget;
				verts[i+2*wakeLength]=(centralVerts[i-1]+centralVerts[i])* 0.5f - tanget;
				vertCols[i+wakeLength] = new Color(1,1,1,1);
				vertCols[i+2*wakeLength] = new Color(1,1,1,1);
				uv[i+wakeLength] = new Vector2(dv-0.2f,1f);
				uv2[i+wakeLength] = new Vector2(1.0f*i/(wakeLength-1),1f);
				
				uv[i+2*wakeLength] = new Vector2(dv-0.2f,0);
				uv2[i+2*wakeLength] = new Vector2(1.0f*i/(wakeLength-1),0f);
			}
			
		}
		
		mesh.vertices = verts;
		mesh.uv = uv;
		mesh.uv2 = uv2;
		mesh.colors = vertCols;
		mesh.RecalculateBounds();
	}
	
	void LateUpdate()
	{
		if(catamaran )
		{
			if(simpleCatWake )
				CalculateVerts2();
			else 
				CalculateVertsWithFade();
		}
		else
			CalculateVerts();
	}
	
}
