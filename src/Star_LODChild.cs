/*
 * Swaps between detailed and simple renderers each frame: onRenderers are shown while baseLOD
 * reports high detail, and offRenderers otherwise.
 */
using UnityEngine;



public class Star_LODChild : MonoBehaviour {
	public Star_LODHandler baseLOD;

	public Renderer[] onRenderers;
	public Renderer[] offRenderers;

	public bool bHighLOD=true;


	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		// baseLOD must be assigned; its answer is copied into bHighLOD every frame.
		bHighLOD = baseLOD.bHighLOD();

		foreach(Renderer r in onRenderers){
			r.enabled = bHighLOD;
		}
		foreach(Renderer r in offRenderers){
			r.enabled = !bHighLOD;
		}
	}
}
