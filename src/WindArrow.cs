using System;
using UnityEngine;

/// <summary>
/// A single drifting wind arrow: a wavy 34-vertex strip that moves with the current wind direction
/// and fades out when its life or range runs out.
/// </summary>
public class WindArrow : MonoBehaviour {
	
	Transform transformLink;
	StateController stateLink;
	
	/// Renderer caching
	Renderer rend;
	Mesh mesh;
		
	/// Wave animation parameters
	float freqPert = 1.0f;
	public float waveAmplitude = 0.5f;
	float aliveTime;
	public float lifeTime = 30.0f;
	
	public float arrSpeed = 25.0f;
	
	public float maxDistance = 50000f;
	
	private Fader fade= null;
	bool dying=false;
	
	Vector3[] verts = new Vector3[34];
	
	/// <summary>
	/// Called by Unity internally
	/// </summary>
	void Awake()
	{
		this.transformLink = transform;
		
		stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
		
		rend = GetComponent<Renderer>();
		// Assigning the instance material makes a per-arrow copy, so one arrow's fade does not
		// change the others.
		rend.sharedMaterial = rend.material; // createing unique material per arrow
		
		fade = gameObject.AddComponent<Fader>();
		fade.setFadeScale( 0.5f) ;
		
		// Generating a random visual effect
		freqPert = UnityEngine.Random.Range(1.0f, 2.0f);
		
	}
	
	// Use this for initialization
	void Start () {
		this.createMesh();
		fade.Display(true);
	}
	
	public void Renew()
	{
		Destroy(gameObject, 0f);
	}
	
	void OnDestroy()
	{
		// The arrow's own mesh and material copy go with it.
		Destroy(this.mesh);
		Destroy(rend.sharedMaterial);
	}
	
	/// <summary>
	/// Creates an Arrow - uses two triangle strips.
	/// </summary>
	public void createMesh()
	{
		this.mesh = new Mesh();
		
		//Create geom
		this.calculateVerts();
		
		// Create UVs
		this.mesh.uv = new Vector2[]{	
			new Vector2(0,0), new Vector2(1f/16f, 0), new Vector2(2f/16f, 0), new Vector2(3f/16f,0), new Vector2(4f/16f, 0), 
			new Vector2(5f/16f,0), new Vector2(6f/16f, 0), new Vector2(7f/16f, 0), new Vector2(8f/16f,0), new Vector2(9f/16f, 0), 
			new Vector2(10f/16,0), new Vector2(11f/16,0), new Vector2(12f/16,0), new Vector2(13f/16,0),new Vector2(14f/16,0), 
			new Vector2(15f/16,0), new Vector2(16f/16,0), 
			
			new Vector2(1,1), new Vector2(15f/16f, 1), new Vector2(14f/16f, 1), new Vector2(13f/16f,1), new Vector2(12f/16f, 1),  
			new Vector2(11f/16f,1), new Vector2(10f/16f, 1), new Vector2(9f/16f, 1), new Vector2(8f/16f,1), new Vector2(7f/16f, 1), 
			new Vector2(6f/16,1), new Vector2(5f/16,1), new Vector2(4f/16,1), new Vector2(3f/16,1),new Vector2(2f/16,1), 
			new Vector2(1f/16,1), new Vector2(0/16f,1)
		};
		
		// Vertex i on the left edge (0..16) pairs with vertex 33-i on the right edge (17..33),
		// forming a strip of 32 triangles along the arrow.
		this.mesh.triangles = new int[]{
			0,1,33, 1,32,33, 1,2,32, 2,31,32, 2,3,31, 3,30,31, 3,4,30, 4,29,30, 4,5,29, 5,28,29, 5,6,28, 6,27,28, 6,7,27, 7,26,27, 
			7,8,26, 8,25,26, 8,9,25, 9,24,25, 9,10,24, 10,23,24, 10,11,23, 11,22,23, 11,12,22, 12,21,22, 12,13,21, 13,20,21, 13,14,20, 
			14,19,20, 14,15,19, 15,18,19, 15,16,18, 16,17,18
		};
		
		this.mesh.RecalculateNormals();
		
		GetComponent<MeshFilter>().sharedMesh = this.mesh;
	}
	
	void calculateVerts()
	{	
		float time;
		for(int i=0; i < 17; i++)
		{
			// The right edge uses phase 33-i, so both edges of a row wave together and the arrow
			// keeps its width of 1 while it bends.
			time = 0.38f*i + 4.0f * Time.time;
			verts[i]=new Vector3(-0.5f + this.waveAmplitude*Mathf.Sin(this.freqPert*time), 0.0f, -4.0f + i*0.5f);
		}
		
		for(int i=17; i < 34; i++)
		{
			time = 0.38f*(33-i) + 4.0f * Time.time;
			verts[i]=new Vector3(0.5f + this.waveAmplitude*Mathf.Sin(this.freqPert*time), 0.0f, 4.0f - (i-17)*0.5f);
		}
		
		this.mesh.vertices = verts;
	}
	
	void KillArrow()
	{
		fade.Display(false);
		dying = true;
	}
	/// <summary>
	/// Unity Internal call back - update visuals
	/// </summary>
	void LateUpdate()
	{
		// Destroyed only once the fade-out has finished, so the arrow does not vanish suddenly.
		if(dying && !fade.isRendering()) // we're fading out and done fading
			Destroy(gameObject);
		
		aliveTime+=Time.deltaTime;
		// Local position is measured from the Wind parent, which follows the fleet centre, so
		// drifting more than sqrt(maxDistance) from the fleet ends the arrow.
		if(aliveTime >lifeTime || transformLink.localPosition.sqrMagnitude >maxDistance)
			KillArrow();
		
		calculateVerts ();
		
		// Recover the rotation of the transform and throw away any local variance
		Vector3 rotAngles = this.transformLink.rotation.eulerAngles;
    	// The yaw is reset to the wind direction plus 180 every frame, so arrows turn as the wind
    	// shifts; Translate then moves them along their own forward axis.
    	rotAngles.y = this.stateLink.getWindRot() + 180f;
    	
    	// Set the rotation to the exact wind direction
		this.transformLink.rotation = Quaternion.Euler(rotAngles);
		this.transformLink.Translate (Vector3.forward * this.arrSpeed * Time.deltaTime);
	}
}
