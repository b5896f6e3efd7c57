using UnityEngine;

public class StretchArrow : SpeedStretchArrow
{
	public float clearance = 2f; //Distance in meters between the arrow and the yachts
	
	public Transform targ1;
	public Transform targ2;
	public Transform GOTran;
	public Transform labelTran;
	
	private float dist;
	
	private YachtRace raceLink;
	

	// Use this for initialization
	void Start () {
		//Create the label transform
		labelTran = new GameObject("DistanceLabelTransform").transform;
		
		//Get Race Object
		raceLink = transform.GetComponent<YachtRace>();
		
		//Create Distance Arrow GO
		GameObject arrowGO = new GameObject("DistanceArrow");
		arrowGO.transform.parent = transform;
		GOTran = arrowGO.transform;
		arrowGO.transform.position = new Vector3(2500,0.5f,-800);
		arrowGO.AddComponent<MeshFilter>();
		arrowGO.AddComponent<MeshRenderer>();
		
		arrowFader = arrowGO.AddComponent<Fader>();
		rend = arrowGO.GetComponent<Renderer>();
		rend.material = mat;
		
		//Setup Mesh
		mesh = new Mesh();
		arrowGO.GetComponent<MeshFilter>().sharedMesh = mesh;
		
		calculateVerts();
		
		//UVs
		mesh.uv = new Vector2[] {new Vector2(0,0), new Vector2(0.25f,0), new Vector2(0.75f,0), new Vector2(1f,0), new Vector2(1f,1f), new Vector2(0.75f, 1f), new Vector2(0.25f,1f), new Vector2(0,1f)};
		
		// Six triangles over eight vertices: a quad at each end and one in the middle, matching
		// the vertex order in calculateVerts.
		mesh.triangles = new int[] { 0, 1, 7, 1, 6, 7, 1, 2, 5, 1, 5, 6, 2, 3, 5, 3, 4, 5};
		
		mesh.RecalculateNormals();
		
		
		//Create Label
		setupLabel();
	}
	
	//Label Set up
	public override void setupLabel()
	{
		if (StateController.Instance.deviceType != StateController.enDeviceType.PHONE)
		{
			StateController.Instance.getActiveYachtRace().registerFreeLabel(labelTran.gameObject,labelPrefab,this);
		}
		else // ---- PHONE ----
		{
			StateController.Instance.getActiveYachtRace().registerFreeLabel(labelTran.gameObject,phoneLabelPrefab,this);
		}
	}
	
	//Set Display On or Off
	public void display(bool b){
		arrowFader.Display(b);
		bDisplay = b;
	}
	
	//Set the targets
	public void addTransforms(Transform[] tms){
		// Expects at least two entries; a null second entry keeps the previous targ2 rather than
		// clearing it.
		targ1 = tms[0];
		if(tms[1] != null){
			targ2 = tms[1];
		}
	}
	
	//Set the targets to the transforms of the yachts
	public void addTransforms(YachtWrapper[] tms){
		// The first entry is read without a null check, so a null first wrapper throws here.
		targ1 = tms[0].trans;
		if(tms[1] != null){
			targ2 = tms[1].trans;
		}
	}
	
	public override float getLabel(SpeedUnit units){
		return dist;
	}
	
	//recalculate Verticies
	public override void calculateVerts(){
		float w = halfWidth*scale;
		// The arrow is centred on the midpoint, so subtracting half the length leaves
		// clearance*scale metres short of each yacht; e.g. scale 1, clearance 2, length 20 gives
		// far = -8.
		float far =  (scale*clearance) - (arrowLength/2f);
		
		// The head extends 2w past the shaft end, giving a triangular tip as wide as the shaft is
		// long.
		float arrow = far + 2*w;
		float back = -arrow;
		float near = -far;
		
		mesh.vertices = new Vector3[] { new Vector3(-w, 0.5f, far), new Vector3(-w, 0.5f, arrow),  new Vector3(-w, 0.5f, back), new Vector3(-w, 0.5f, near), 
								     new Vector3(w, 0.5f, near), new Vector3(w, 0.5f, back), new Vector3(w, 0.5f, arrow), new Vector3(w, 0.5f, far)};
	}
	
	// Update is called once per frame
	void Update () {
			
	}
	
	void LateUpdate()
	{
		if(raceLink.hasBoats()){
			addTransforms(raceLink.leadingBoats());
		}
		
		//Update Display Status
		display(StateController.Instance.bDistanceArrowOn);
		
		if(rend.enabled)
		{	
			// Camera modes 1 and 2 inhibit the arrow through the fader while display state is
			// still tracked.
			if(MouseOrbitZoom.mode == 2 || MouseOrbitZoom.mode == 1){
				arrowFader.inhibitOn(true);
				bInhibit = true;
			} else {
				arrowFader.inhibitOn(false);
				bInhibit = false;
			}
			
			
			// If they're instantiated
			if (targ1 && targ2){
				GOTran.position = (targ1.position+targ2.position)/2f;
				labelTran.position = Vector3.Lerp(targ1.position,targ2.position,0.25f);
				
				arrowLength  = Vector3.Distance(targ2.position, targ1.position);
				// Grows the arrow with camera distance so it stays readable; below 250 m the scale
				// stays at 1.
				scale = Mathf.Max(1f, Vector3.Distance(GOTran.position, Camera.main.transform.position)*0.004f);
				
				//Recalculate the mesh vertices for the new length and scale
				calculateVerts();
				
				//Calculate angle
				Vector3 dif = (targ2.position - targ1.position);
				dist = dif.magnitude;
				// Acos gives 0..180 degrees from +z, so the sign of x picks the side; dist of zero
				// makes this NaN when both yachts coincide, and the rotation is then left as it was.
				float angle = Mathf.Acos(dif.z/dist)*180f/Mathf.PI;
				
				//rotate the Quaternion
				if(dif.x > 0){
					GOTran.rotation = Quaternion.Euler(0,angle,0);
				} else if(dist > 0f) {
					GOTran.rotation = Quaternion.Euler(0,180 - angle,0);
				}
			}
			
		}
	}
}
