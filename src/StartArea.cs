/*
 * Draws a start line between two start buoys and three start-area lines from them at height 0.5,
 * fading them with race state read from the StateController found in Awake. Start builds four
 * child LineRenderers, and each Update calls interpolate to recompute the geometry and set
 * areaActive, then fades or hides the renderers. The start line's alpha follows the current leg.
 * The three area lines share one material, so a single alpha eases them in before the race clock
 * starts and drops linearly over lifetime seconds after it.
 */
using UnityEngine;

public class StartArea : MonoBehaviour {

	LineRenderer lineLink = null;
	LineRenderer line1 = null;
	LineRenderer line2 = null;
	LineRenderer line3 = null;

	Color lineLinkCol;
	Color line1Col;
	
	Renderer lineLinkRend;
	Renderer line1Rend;
	Renderer line2Rend;
	Renderer line3Rend;

	Vector3 thirdPos = new Vector3();
	Vector3 fourthPos = new Vector3();
	Vector3 fifthPos = new Vector3();

	public float startAreaAngle = 45;
	bool areaActive = false;
	StateController stateLink;

	Transform camTrans;

	public Material startLineMat;
	public Material startAreaMaterial;
	public float lifetime = 10;
	public float maxFade = 1;
	public bool inhibitStartL = false;
	public bool startArea = true;

	float invLifeTime;

	void Awake(){
		stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
		camTrans = Camera.main.transform;
	}

	public void Renew(){
		lineLinkCol.a = 0.0f;
		line1Col.a = 0.0f;
		areaActive = false;
	}

	public void HideLines(bool hide){
		inhibitStartL = hide;
	}

	public void HideStartArea(bool hide){
		startArea = !hide;
	}

	void Start () {

		// lifetime is read only here, so later inspector changes have no effect; a lifetime of 0
		// gives an infinite reciprocal.
		invLifeTime = 1 / lifetime;

		GameObject lineObj1 = new GameObject();
		lineObj1.name = "StartLine";
		lineObj1.transform.parent = transform;
		lineObj1.layer = 11;
		lineLink = lineObj1.AddComponent<LineRenderer>();
		lineLinkRend = lineLink.GetComponent<Renderer>();
		// Writing sharedMaterial changes the material asset itself, so every renderer using
		// startLineMat gets this grey and the later alpha changes.
		lineLinkRend.sharedMaterial = startLineMat;
		lineLinkRend.sharedMaterial.SetColor("_Color",Color.grey);
		lineLinkCol = lineLinkRend.sharedMaterial.color;
		lineLinkCol.a = 0;
		lineLinkRend.sharedMaterial.color = lineLinkCol;
		lineLink.SetVertexCount(2);
		lineLink.SetWidth(2f,2f);

		GameObject lineObj2 = new GameObject();
		lineObj2.name = "StartAreaLine1";
		lineObj2.transform.parent = transform;
		lineObj2.layer = 11;
		line1 = lineObj2.AddComponent<LineRenderer>();
		line1Rend = line1.GetComponent<Renderer>();
		line1Rend.sharedMaterial = startAreaMaterial;
		line1Col = line1Rend.sharedMaterial.color;
		line1Col.a = 0;
		line1Rend.sharedMaterial.color = line1Col;
		line1.SetVertexCount(2);
		line1.SetWidth(2f,2f);

		GameObject lineObj3 = new GameObject();
		lineObj3.name = "StartAreaLine2";
		lineObj3.transform.parent = transform;
		lineObj3.layer = 11;
		line2 = lineObj3.AddComponent<LineRenderer>();
		line2Rend = line2.GetComponent<Renderer>();
		// line2 and line3 share line1's material, so writing line1Col to it fades all three area
		// lines together.
		line2Rend.sharedMaterial = line1Rend.sharedMaterial;
		line2.SetVertexCount(2);
		line2.SetWidth(2f,2f);

		GameObject lineObj4 = new GameObject();
		lineObj4.name = "StartAreaLine3";
		lineObj4.transform.parent = transform;
		lineObj4.layer = 11;
		line3 = lineObj4.AddComponent<LineRenderer>();
		line3Rend = line3.GetComponent<Renderer>();
		line3Rend.sharedMaterial = line1Rend.sharedMaterial ;
		line3.SetVertexCount(2);
		line3.SetWidth(2f,2f);
	}

	void calcThirdPos(Vector3 RCBoat, Vector3 BuoyPos){

		float x = RCBoat.x;
		float y = RCBoat.y;
		float z = RCBoat.z;
		
		float x0 = BuoyPos.x;
		float y0 = BuoyPos.y;
		float z0 = BuoyPos.z;
			
		float x1 = (x - x0)*(x - x0);
		float y1 = (y - y0)*(y - y0);
		float z1 = (z - z0)*(z - z0);

		float tang1 = Mathf.Tan(startAreaAngle*Mathf.PI/180);

		float lambda = Mathf.Sqrt(x1 + y1 + z1)/(2*Mathf.Sqrt((x1+z1)*tang1*tang1));

		thirdPos = new Vector3((x+x0)/2+lambda*(z-z0), (y+y0)/2, (z+z0)/2+lambda*(x0-x) );

	}

	/// <summary>
	/// Projects the buoy onto the line through RCBoat along unitV. Example: RCBoat (0,0,0), Buoy
	/// (10,0,0) and unitV (0.6,0,0.8) give a dot of 6 and thirdPos (3.6,0,4.8).
	/// </summary>
	void calcThirdPos2(Vector3 RCBoat, Vector3 BuoyPos, Vector3 unitV){
		
		thirdPos = RCBoat + Vector3.Dot(unitV, BuoyPos - RCBoat)*unitV;
		
	}
	
	/// <summary>
	/// lineDir runs from the buoy to thirdPos; fourthPos lies twice that from the buoy and fifthPos
	/// once that from RCBoat. With the example above, lineDir is (-6.4,0,4.8), fourthPos
	/// (-2.8,0,9.6) and fifthPos (-6.4,0,4.8).
	/// </summary>
	void calcPositions(Vector3 RCBoat, Vector3 BuoyPos){

		Vector3 lineDir = new Vector3();
		
		lineDir = thirdPos - BuoyPos;

		fourthPos = BuoyPos + 2*lineDir;

		fifthPos = RCBoat + 1.0f*lineDir;
		
	}

	void interpolate(){

		Vector3[] StartBuoysPos;
		
		// Wind rotation is converted from degrees to radians, and half the upwind lay-line angle
		// is added as returned; the vector is then (sin, 0, cos), measured from +Z toward +X.
		float phiWind = (stateLink.getWindRot())*Mathf.PI/180.0f + (stateLink.GetLayLinesAngleUW())/2.0f;
		
		Vector3 unitWindVec = new Vector3(Mathf.Sin(phiWind), 0.0f, Mathf.Cos(phiWind));

		if(!stateLink.isStartAreaReady()){
			
			areaActive = false;
			
			return;
			
		}
		
		// getStartlineBuoysPos must give at least two points: index 1 is used as RCBoat and index
		// 0 as the buoy. Any exception is logged, and this frame's positions are left as they
		// were.
		try{
			
			StartBuoysPos = stateLink.getStartlineBuoysPos();

			calcThirdPos2(StartBuoysPos[1], StartBuoysPos[0], unitWindVec);
			calcPositions(StartBuoysPos[1], StartBuoysPos[0]);
		}catch(System.Exception ex){
			
			Debug.Log(ex);
			
			return;

		}

		areaActive = true;

		// Width grows with camera distance to StartBuoysPos[1]: 500 units gives 2, while 100 units
		// gives 0.4, which is raised to the 0.5 floor.
		float lineSize = Mathf.Max(0.5f, Vector3.Distance(StartBuoysPos[1], camTrans.position)*0.004f);

		lineLink.SetWidth(lineSize, lineSize);
		line1.SetWidth(lineSize, lineSize);
		line2.SetWidth(lineSize, lineSize);
		line3.SetWidth(lineSize, lineSize);

		lineLink.SetPosition(0, new Vector3( StartBuoysPos[1].x, 0.5f, StartBuoysPos[1].z));
		lineLink.SetPosition(1, new Vector3( StartBuoysPos[0].x, 0.5f, StartBuoysPos[0].z));

		line1.SetPosition(0, new Vector3( StartBuoysPos[1].x, 0.5f, StartBuoysPos[1].z));
		line1.SetPosition(1, new Vector3( thirdPos.x, 0.5f, thirdPos.z));

		line2.SetPosition(0, new Vector3( StartBuoysPos[0].x, 0.5f, StartBuoysPos[0].z));
		line2.SetPosition(1, new Vector3( fourthPos.x, 0.5f, fourthPos.z));
		
		line3.SetPosition(0, new Vector3( StartBuoysPos[1].x, 0.5f, StartBuoysPos[1].z));
		line3.SetPosition(1, new Vector3( fifthPos.x, 0.5f, fifthPos.z));
	}

	void fadeStartLine(float fadeFactor){

		if(stateLink.getCurrentLeg() < 2 && stateLink.numLegs() != 0){

			lineLinkRend.enabled = true;
			
			if(lineLinkRend.sharedMaterial.color.a < maxFade){
				
				lineLinkCol.a = Mathf.Lerp (lineLinkCol.a, maxFade, 2 * fadeFactor);
				
				lineLinkRend.sharedMaterial.color = lineLinkCol;
												
			} 
								
		}else if(Mathf.Approximately(lineLinkRend.sharedMaterial.color.a,0) || stateLink.getCurrentLeg() > 1){
			
			// Reached when the material alpha is about 0 or the race is past leg 1, so from leg 2
			// on the line is hidden at once. The fade-out below runs only with no legs, a leg
			// below 2 and alpha not yet near 0.
			lineLinkRend.enabled = false;

		}else{

			lineLinkCol.a = Mathf.Lerp (lineLinkCol.a, 0, fadeFactor);
			
			lineLinkRend.sharedMaterial.color = lineLinkCol;

		}
	}

	void fadeLines(float fadeFactor){

		if(stateLink.getRaceElapsedTime() < 0 && stateLink.numLegs() != 0){

			line1Rend.enabled = true;
			line2Rend.enabled = true;
			line3Rend.enabled = true;
			
			if(line1Rend.sharedMaterial.color.a < maxFade){
				
				line1Col.a = Mathf.Lerp (line1Col.a, maxFade, fadeFactor);
				
				line1Rend.sharedMaterial.color = line1Col;
			} 
			
		}else{

			// Alpha falls linearly after the start: with lifetime 10, an elapsed time of 4 gives
			// 0.6, and 10 or more gives 0, which hides the lines. With no legs and negative time
			// the value exceeds 1 and clamps to 1; maxFade does not cap this branch.
			float tempAlpha = Mathf.Clamp(1.0f  - invLifeTime*stateLink.getRaceElapsedTime() , 0.0f, 1.0f);

			if( Mathf.Approximately(tempAlpha, 0.0f) ){

				line1Rend.enabled = false;
				line2Rend.enabled = false;
				line3Rend.enabled = false;
				
			}else{

				line1Col.a = tempAlpha;
				line1Rend.sharedMaterial.color = line1Col;

				line1Rend.enabled = true;
				line2Rend.enabled = true;
				line3Rend.enabled = true;

			}
		}

	}

	void Update(){

		interpolate();

		if(areaActive){
			
			float fadeFactor = 0.1f*Time.deltaTime;

			// fadeStartLine runs first, but when startArea is false the branch below disables the
			// start line as well.
			if(!inhibitStartL){
				fadeStartLine(fadeFactor);
			}else{
				lineLinkRend.enabled = false;
			}

			if(startArea){
				fadeLines(fadeFactor);				
			}else{
				lineLinkRend.enabled = false;
				line1Rend.enabled = false;
				line2Rend.enabled = false;
				line3Rend.enabled = false;
			}
			
		}else{

			// Checking the start-line renderer and the first area line (the other two go with it)
			// avoids redundant writes; either may be shown while the other is hidden.
			if(lineLinkRend.enabled || line1Rend.enabled){
				
				lineLinkRend.enabled = false;
				line1Rend.enabled = false;
				line2Rend.enabled = false;
				line3Rend.enabled = false;
			}
			
		}
	}
}
