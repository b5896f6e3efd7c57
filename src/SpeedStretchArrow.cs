/*
 * Builds a flat six-vertex strip as a child of the boat, coloured like the yacht, and each
 * LateUpdate shows or hides it with the speed display setting, inhibits it in orbit modes 1 and 2,
 * and eases scale toward camera distance and length toward boat speed before rebuilding the
 * vertices. SpeedBillboard reads scale, arrowLength and GetBoatSpeed from it.
 */
using UnityEngine;

public class SpeedStretchArrow : UI_freeLabelBase {

	public SpeedUnit units;
	
	public float halfWidth = 1;
	public float arrowLength = 10;
	public float scale = 1;
	public Material mat;
	
	protected Mesh mesh;
	protected Fader arrowFader;
	protected Renderer rend; 
	protected YachtController yachtLink;
	protected Transform camTrans;

	public void Start () {
		
		camTrans = Camera.main.transform;
		yachtLink = GetComponent<YachtController>();
		
		GameObject obj = new GameObject ("SpeedArrow");
		obj.layer = 11;
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3 (0, .5f, 0);
		obj.transform.localRotation = Quaternion.identity;
		
		obj.AddComponent <MeshFilter> ();
		obj.AddComponent <MeshRenderer> ();
		
		arrowFader = obj.AddComponent <Fader> ();
		rend = obj.GetComponent <Renderer> ();
		rend.material = new Material(mat);
		rend.material.color = yachtLink.colour;
		
		mesh = new Mesh ();
		obj.GetComponent <MeshFilter> ().sharedMesh = mesh;
		
		calculateVerts();

		mesh.uv = new Vector2 [] {
				new Vector2(.25f,0), new Vector2(.75f,0),
				new Vector2(1f,0),new Vector2(1f,1),
				new Vector2(.75f,1), new Vector2(.25f,1),
				
			};
		
		// Two quads: head to split uses u 0.25 to 0.75, split to back uses 0.75 to 1, each
		// spanning v 0 to 1 across the width.
		mesh.triangles = new int [] {
			 0,1,4,0,4,5,
			 1,2,4,2,3,4,
			};



		mesh.RecalculateNormals ();
		
		setupLabel();
	}

	/// <summary>
	/// The strip runs from z 0 back to minus arrowLength times scale, with width 2 times halfWidth
	/// times scale, split two widths from the back; halfWidth 1, scale 1 and length 10 give cuts at
	/// 0, -8 and -10.
	/// </summary>
	public virtual void calculateVerts()
	{
float ourWidth = halfWidth * scale;
float arrowHead = 0f;
float arrowMid = (-arrowLength*scale + ourWidth*2f);
float arrowBase = (-arrowLength*scale);

		mesh.vertices = new Vector3 [] {
		new Vector3 (ourWidth,.5f,arrowHead), new Vector3 (ourWidth,.5f,arrowMid),
	  new Vector3 (ourWidth,.5f,arrowBase),new Vector3 (-ourWidth,.5f,arrowBase),
	  new Vector3 (-ourWidth,.5f,arrowMid), new Vector3 (-ourWidth,.5f,arrowHead)
	};
	}
	
	public void speedArrowsOn(bool b)
	{
		arrowFader.Display(b);
		bDisplay = b;
	}
	
	public virtual float GetBoatSpeed(SpeedUnit units) {
		return yachtLink.GetBoatSpeed(units);
	}

	public void LateUpdate() {

		speedArrowsOn(StateController.Instance.bBoatSpeedOn && yachtLink.spdLabVis);

		if(MouseOrbitZoom.mode == 2 || MouseOrbitZoom.mode == 1) {
			arrowFader.inhibitOn(true);
			bInhibit = true;
		} else {
			arrowFader.inhibitOn(false);
			bInhibit = false;
		}

		///BASE THIS ON SPEED AND DISTANCE FROM THE CAMERA
		if (rend.enabled)
		{
			// Each frame moves 20 percent of the remaining way; scale stays 1 until the camera is
			// 250 units away and aims at 4 at 1000.
			scale = Mathf.Lerp( scale, Mathf.Max(1f, Vector3.Distance(transform.position,camTrans.position)*0.004f), 0.2f);

			// Target length is speed times 5 plus 10, so speed 4 aims at 30.
			arrowLength = Mathf.Lerp(arrowLength, (yachtLink.getBoatSpd()*5+10), 0.2f);

			calculateVerts();
		}
	}
}
