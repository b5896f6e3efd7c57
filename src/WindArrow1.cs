using System;
using UnityEngine;


[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[ExecuteInEditMode]
public class WindArrow1 : MonoBehaviour {
	
	Transform transformLink;
	
	/// Renderer caching
	Renderer rend;
	Mesh mesh;
	
	/// <param name="">Cached the wind rotational state angle. </param>
	public float windRot;
	
	/// Wave animation parameters
	float freqPert = 1.0f;
	public float waveAmplitude = 0.5f;
	public float arrSpeed = 1f;
	
	Vector3[] verts = new Vector3[34];
	
	/// <summary>
	/// Called by Unity internally
	/// </summary>
	void Awake()
	{
		this.transformLink = transform;
		
		// Generating a random visual effect
		freqPert = UnityEngine.Random.Range(1.0f, 2.0f);
	}
	
	// Use this for initialization
	void Start () {
		this.createMesh();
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
		// The left edge is x=-0.5 and the right edge x=+0.5, in rows 0.5 apart from z=-4 to z=4,
		// each shifted sideways by a sine wave.
		for(int i=0; i < 17; i++)
		{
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
	
	/// <summary>
	/// Unity Internal call back - update visuals
	/// </summary>
	void LateUpdate()
	{
//		move the arrow along the wind direction
		calculateVerts ();
		
		// Recover the rotation of the transform and throw away any local variance
		Vector3 rotAngles = this.transformLink.rotation.eulerAngles;
    	// windRot is used as given, with no 180 degree turn as in WindArrow.
    	rotAngles.y = this.windRot;
    	
    	// Set the rotation to the exact wind direction
		this.transformLink.rotation = Quaternion.Euler(rotAngles);
		this.transformLink.Translate (Vector3.forward * this.arrSpeed * Time.deltaTime);
	}
}
