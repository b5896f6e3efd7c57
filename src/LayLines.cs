/*
 * Draws two laylines that fan out downwind from the top mark, split by the upwind layline angle.
 * Start creates two line renderers that share one material, then places them once. interpolate
 * repositions the lines each frame and sets areaActive. Update shows the renderers and fades the
 * shared alpha up, or hides them at once. HideLines stops both, and Renew resets alpha and the
 * active flag.
 */
using UnityEngine;

public class LayLines : MonoBehaviour {
	
	LineRenderer line1;
	LineRenderer line2;
	Renderer line1Rend, line2Rend;
	StateController stateLink;
	
	Transform camTrans;
	
	Vector3 lay1dir, lay2dir;
	
	public float laylineLength = 300;
	
	public Material mat;
	
	private Color linesCol;
	private bool areaActive;
	
	public bool inhibit;
	
	void Awake() {
		stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
		camTrans = Camera.main.transform;
	}
	
	public void HideLines(bool hide) {
		inhibit = hide;
	}
	
	public void Renew() {
		linesCol.a = 0;
		areaActive = false;
	}
	
	void Start() {
		
		GameObject obj = new GameObject("LayLine1");
		obj.transform.parent = transform;
		obj.layer = 11;
		line1 = obj.AddComponent<LineRenderer>();
		line1Rend = line1.GetComponent<Renderer>();
		
		line1Rend.material = new Material(mat);
		line1.SetVertexCount(2);
		line1.SetWidth(2,2);
		
		obj = new GameObject("LayLine2");
		obj.transform.parent = transform;
		obj.layer = 11;
		line2 = obj.AddComponent<LineRenderer>();
		line2Rend = line2.GetComponent<Renderer>();
		
		// line2 shares line1's material, so a single colour write fades both lines.
		line2Rend.sharedMaterial = line1Rend.sharedMaterial;
		line2.SetVertexCount(2);
		line2.SetWidth(2,2);
		
		interpolate();
	}
	
	void interpolate(){
		// Races longer than four legs get no laylines once past leg 4.
		if(stateLink.numLegs() > 4 && stateLink.getCurrentLeg() > 4) {
			areaActive = false;
			return;
		}		
			
		Vector3 top = Vector3.zero;
		// An exception from getTopMark is handled like a missing mark: the lines are hidden.
		try {
			top = stateLink.getTopMark();
		}
		catch (System.Exception) {
			areaActive = false;
			return;
		}
		if(top == Vector3.zero)	{
				areaActive = false;
				return;
			}
		
		// Wind rotation is converted from degrees. a goes to Sin and Cos unconverted, so it must
		// already be in radians.
		float windRot = (stateLink.getWindRot() * Mathf.PI)/180;

		float a = stateLink.GetLayLinesAngleUW();
		
		// Width grows with camera distance, for example 4 at 1000 units, and never drops below
		// 0.5, which covers anything nearer than 125 units.
		float width = Mathf.Max(0.5f, Vector3.Distance(top, camTrans.position) * 0.004f);

		line1.SetWidth(width, width);
		line2.SetWidth(width, width);
		
		// Each direction is the negated unit vector at windRot plus or minus half of a. The two
		// lines sit symmetrically about the wind axis, a apart, just above the water at height
		// 0.2.
		lay1dir = -new Vector3(
			Mathf.Sin(windRot + a/2), 0.0f, Mathf.Cos(windRot + a/2)
			);
		
		lay2dir = -new Vector3(
			Mathf.Sin(windRot - a/2), 0.0f, Mathf.Cos(windRot - a/2)
			);
		
		line1.SetPosition(0, new Vector3(
			top.x, 
			0.2f, 
			top.z));
		line1.SetPosition(1, new Vector3(
			top.x + (lay1dir.x * laylineLength), 
			0.2f, 
			top.z + (lay1dir.z * laylineLength)
		));
		
		line2.SetPosition(0, new Vector3(
			top.x, 
			0.2f, 
			top.z));
		line2.SetPosition(1, new Vector3(
			top.x + (lay2dir.x * laylineLength), 
			0.2f, 
			top.z + (lay2dir.z * laylineLength)
		));
		areaActive = true;
	}
	
	void Update() {
		if(!inhibit)
		interpolate();
		if(areaActive && !stateLink.isIslandRace() && !inhibit) {
			if(!line1Rend.enabled) {
				line1Rend.enabled = true;
				line2Rend.enabled = true;
			}
			// Each frame alpha moves a fraction 0.1 times deltaTime of the way towards 0.8. It
			// stops once the material reaches 0.8.
			if(line1Rend.sharedMaterial.color.a < 0.8) {
				float s = 0.1f * Time.deltaTime; 
				linesCol.a = Mathf.Lerp(linesCol.a, 0.8f, s);
				line1Rend.sharedMaterial.color = linesCol;
				line2Rend.sharedMaterial.color = linesCol;
			}
		}
		else {
			if(line1Rend.enabled) {
				linesCol.a = 0;
				line1Rend.sharedMaterial.color = linesCol;
				line2Rend.sharedMaterial.color = linesCol;
				line1Rend.enabled = false;
				line2Rend.enabled = false;
			}
		}
	}
}
