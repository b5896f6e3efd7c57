/*
 * Tracks the squared distance from this object to the main camera, in the editor as well as in
 * play. Star_LODChild components ask it whether they are within LodDistance.
 */
using UnityEngine;

[ExecuteInEditMode]

public class Star_LODHandler : MonoBehaviour {
	/// <summary>
	/// Compared against a squared distance, so the default 200000 corresponds to about 447 units.
	/// </summary>
	public float LodDistance=200000;
	

	private float squareDistance;

	public Renderer[] texReplacements;

	public bool bHighLOD(){
		return squareDistance < LodDistance;

	}


	void Start () {
	
	}
	

	public void setYachtRenderTexture(RenderTexture tex){
		if (texReplacements == null || texReplacements.Length == 0)
			return;
		
		
		// Every renderer is given the first renderer's material, so all of them share the instance
		// that carries the new texture.
		texReplacements[0].material.mainTexture = tex;
		foreach(Renderer rend in texReplacements){
			rend.material = texReplacements[0].material;
		}
	}
	
	// Update is called once per frame
	void Update () {

		squareDistance = (transform.position - Camera.main.transform.position).sqrMagnitude;
		
	}
}
