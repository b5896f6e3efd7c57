/*
 * Builds a six-vertex arrow mesh under this object and, every late frame, colours it by the wind
 * speed from the WindPointController on the same object. The arrow is shown only while wind
 * display is on and the wind point's current sample has state 1. Its fader is inhibited in camera
 * modes 1 and 2. The vertices, label, fader and scale fields come from SpeedStretchArrow.
 */
using UnityEngine;

public class WindStretchArrow : SpeedStretchArrow {
	
	protected WindPointController windLink;
	public Gradient colorGradient;
	/// <summary>
	/// The speed in the chosen units is divided by this value to pick a gradient colour. For
	/// example, 11.5 / 23 = 0.5 gives the gradient midpoint.
	/// </summary>
	float maxWind = 23.0f;
	
		
	public void Start(){		
		camTrans=Camera.main.transform;
		windLink = GetComponent<WindPointController>();
		windLink=GetComponent<WindPointController>();
		
		GameObject arrow = new GameObject("SpeedArrow");
		arrow.layer = 11;
		arrow.transform.parent = transform;
		arrow.transform.localPosition = new Vector3(0, 0.5f, 0);
		arrow.transform.localRotation = Quaternion.identity;
		arrow.AddComponent<MeshFilter>();
		arrow.AddComponent<MeshRenderer>();
		arrowFader=arrow.AddComponent<Fader>();		
		rend=arrow.GetComponent<Renderer>();
		rend.material = new Material(mat);
		mesh = new Mesh();
		arrow.GetComponent<MeshFilter>().sharedMesh = mesh;
		// The vertices must exist before the triangles are assigned, because Unity rejects
		// triangle indices past the vertex count.
		calculateVerts();
		mesh.uv = new Vector2[] { new Vector2(0.25f,0), new Vector2(0.75f,0), new Vector2(1 ,0), new Vector2(1,1),new Vector2(0.75f,1), new Vector2(0.25f,1)};
		// The four triangles share vertices 1 and 4 and join the six vertices into one arrow
		// shape.
		mesh.triangles = new int[] { 0, 1, 4, 0, 4, 5, 1, 2, 4, 2, 3, 4};
		mesh.RecalculateNormals();	
		setupLabel();
	}
	
	public void windArrowsOn(bool b){
		arrowFader.Display(b);
		bDisplay=b;
	}
	public void updateText(){
			float speed = windLink.GetSpeed(units);
			rend.sharedMaterial.color = colorGradient.Evaluate(speed / maxWind);
			arrowFader.setColor(colorGradient.Evaluate(speed / maxWind));
	}
	/// <summary>
	/// Reports wind speed wherever the base class asks for a boat speed.
	/// </summary>
	public override float GetBoatSpeed(SpeedUnit units)
    {
        return (windLink.GetSpeed(units));
    }
	public void LateUpdate()
	{
		windArrowsOn (StateController.Instance.bWindOn && windLink.shouldBeVisible ());
		if(MouseOrbitZoom.mode==2 || MouseOrbitZoom.mode==1){
				arrowFader.inhibitOn(true);
				bInhibit=true;
		}
		else {
				arrowFader.inhibitOn(false);
				bInhibit=false;
		}

		 // A hidden arrow skips recolouring and rebuilding its vertices.
		 if(rend.enabled == false)
			return;
		
			updateText();
			// Eases 20% per frame toward a scale of 0.004 per unit of camera distance, never below
			// 1. A camera 1000 units away gives a target of 4, and anything under 250 units gives
			// 1.
			scale = Mathf.Lerp(scale, Mathf.Max(1, Vector3.Distance(gameObject.transform.position, camTrans.position) * 0.004f), 0.2f);
			arrowLength=10;
			
			calculateVerts();
		
		
	}
}
