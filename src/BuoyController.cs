/*
 * Places a race mark or boat model in the scene and moves it through time using a list of timed
 * position samples. Each frame, Update runs one of two paths. The data-controlled path builds the
 * model from a buoyEntries lookup by model number, then decodes each sample's state bits into
 * visibility, halo, laylines and a start/finish line. The older standard path picks a prefab by
 * key and shows it only near the current leg. Samples arrive through AddPosByKey, and race time
 * and leg data come from components that Start fetches from the parent. The first update on either
 * path only builds the model.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class buoyEntry
{
	public int dataRangeMin;
	public int dataRangeMax;
	public GameObject modelPrefab;
	public string name = "buoy";
	public Texture2D modelTexture;
	public Vector3 centerOffset = Vector3.zero;
	/// <summary>
	/// When set, the model is never tinted, only textured, and with a single sample its heading
	/// follows the sample angle or the wind.
	/// </summary>
	public bool bIsBoat;
	/// <summary>
	/// Offsets added at each quarter of the halo outline; when either is positive the halo becomes
	/// a rounded rectangle instead of a circle.
	/// </summary>
	public float width;
	public float length;
}

public class BuoyController : MonoBehaviour {
	
	/// <summary>
	/// Timed samples in the order added; the index walks in UpdateState and Interpolate2 assume
	/// chron rises along the list.
	/// </summary>
	public List<BuoyPosRotTime> PRTArr = new List<BuoyPosRotTime>();
	
	public float markerFade;
	
	public Transform SisterBuoy;
	
	public GameObject MarkIndentBase;
	private BuoyMarkIndent ourMarkIndent;
	
	private Vector3 targPos;
	/// <summary>
	/// Forward-only cursor used by Interpolate.
	/// </summary>
	private int sampleIndex;
	private TimeController RaceTimeLink;
	private YachtRace raceLink;
	private Transform camTrans;
	private Transform transformLink;
	
	private BuoyHalo buoyHalo;

	private Renderer[] buoyLink;
	
	public float moveSpeed = 5f;
	public BuoyLayLines layLinesLink;
	/// <summary>
	/// Interpolate snaps to the first sample once, then eases toward the current target until inPos
	/// marks it reached.
	/// </summary>
	bool firstPosDone = false;
	bool inPos = false;
	
	bool isBoat;
	
	//Start/Finish line
	private LineRenderer sfLineLink;
	private Fader sfLineFade;
	public Material sfLineMat; //material for start/finish line
	public Color startLineColor;
	public Color startLineRacingColor;
	
	
	//this is used to sort them out in Inspector...
	public int key;
	//true if we are creating buoys btacking their imfo from incoming data...
	public bool buoyDataControlled = false;
	/// <summary>
	/// Model number matched against buoyEntries ranges; set only through the two-argument SetKey.
	/// </summary>
	public int model;
	
	public GameObject RCBoatPrefab;
	public GameObject umpireBoatPrefab;
	public GameObject markerBoatPrefab;
	public GameObject buoyPrefab;
	
	public GameObject[] cylindricalBuoyPrefab;
	public GameObject[] donutBuoyPrefab;
	
	public Texture2D leisure_cat_tex;
	public Texture2D leisure_cat_tex_orange;
	public Texture2D leisure_cat_tex_green;
	public Texture2D marker_boat_tex_red;
	public Texture2D marker_boat_tex_yellow;
	
	
	private Transform startFinishLineOtherBuoy;
	
	/// <summary>
	/// One-shot request: Update rewrites sample visibility from leg times, then clears this flag.
	/// </summary>
	public bool updateStatesForFiles;
	/// <summary>
	/// When set, that rewrite also appends three hidden samples after the last one.
	/// </summary>
	public bool turnOffLast;
	
	/// <summary>
	/// Cursor into PRTArr kept by UpdateState between frames.
	/// </summary>
	public int buoyI;
	/// <summary>
	/// Bit set taken from the current sample: bit 0 visible, bits 1 to 4 layline sides, bits 5 to 7
	/// the halo radius in boat lengths, 0x100 start/finish line, 0x200 an estimated position.
	/// </summary>
	public int displayState;
	public const int VISIBLE =  0x1;
	public const int LL_UW_PORT = 0x2;
	public const int LL_UW_STAR = 0x4;
	public const int LL_DW_PORT = 0x8;
	public const int LL_DW_STAR = 0x10;
	public const int CIRCLE_2B = 0x20;
	public const int CIRCLE_3B = 0x40;
	public const int START_FINISH = 0x100;
	public const int POS_ESTIMATE = 0x200;

	public buoyEntry[] buoyEntries;

	public const int COMMITEE_BOAT = 0;
	public const int LEISURE_CAT = 1;
	public const int LEISURE_CAT_ORANGE = 2;
	public const int LEISURE_CAT_GREEN = 3;
	public const int MARKER_BOAT_RED = 4;
	public const int MARKER_BOAT_YELLOW = 5;
	
	public const int VOLVOBUOYA=11;
	public const int VOLVOBUOYB=12;
	
	public const int TETRAHEDRAL = 50;
	/// <summary>
	/// Also the key offset: keys 100 and up are the second buoy of a mark, paired with key minus
	/// 100.
	/// </summary>
	public const int CYLINDRICAL = 100;
	
	public Color[] colors;

	private float width;
	private float length;
	
	public UI_LabelBuoy ourLabel;
	public int idx;
	private int haloRad;
	/// <summary>
	/// A value of -1 on either bound means no leg limit.
	/// </summary>
	public int firstLegVisible = -1;
	public int lastLegVisible = -1;
	public bool colourBuoy = true;
	private Vector3 centerOffset = Vector3.zero;
	
	public List<BuoyPosRotTime> Positions { get { return (PRTArr); } }

	///// Use this for initialization
	void Awake () {
		transformLink = transform;
	}
	
	void Start () {
		// Both links come from the parent, so this object must sit under an object carrying
		// TimeController and YachtRace.
		RaceTimeLink = transform.parent.GetComponent<TimeController>();
		raceLink = transform.parent.GetComponent<YachtRace>();
		buoyHalo = GetComponent<BuoyHalo>();
		layLinesLink = GetComponent<BuoyLayLines>();
		layLinesLink.Race = raceLink;
		camTrans = Camera.main.transform;
		ourMarkIndent = GetComponent<BuoyMarkIndent>();
	}
	
	/// <summary>
	/// Changes the key used to match incoming samples and passes it to the mark indent when there
	/// is one; this form leaves the standard path in use.
	/// </summary>
	public void SetKey(int key){
		this.key = key;
		if (ourMarkIndent) {
		    ourMarkIndent.Key = key;
		}
	}
	
	/// <summary>
	/// Switches to the data-controlled path, whose model is chosen from buoyEntries by model number
	/// on the next update.
	/// </summary>
	public void SetKey(int key, int model){
		buoyDataControlled = true;
		this.model = model;
		this.key = key;
		if (ourMarkIndent) {
		    ourMarkIndent.Key = key;
		}
	}
	
	/// <summary>
	/// Builds a two-point line child on layer 11 with its own copy of sfLineMat, starting fully
	/// transparent and hidden by its fader until UpdateDisplay places and shows it.
	/// </summary>
	private void CreateStartFinishLine(){
		GameObject sfLine = new GameObject("StartFinishLine");
	
		
		sfLine.layer = 11;
		
		sfLine.transform.parent = (transform); //parent to this
		
		//Attach lineRenderer component, and load material
		
		sfLineLink = sfLine.AddComponent<LineRenderer>();
		sfLineLink.GetComponent<Renderer>().material = new Material(sfLineMat);
		Color c = sfLineLink.GetComponent<Renderer>().sharedMaterial.GetColor("_Color");
		c.a = 0;
		sfLineLink.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", c);
		sfLineLink.SetVertexCount(2);                                  
        sfLineLink.SetWidth(2f,2f);
   		//Attach Fader component:
		sfLineFade = sfLine.AddComponent<Fader>();
		sfLineFade.Display(false);
	}
	
	/// <summary>
	/// Uses the first buoyEntries row whose range holds model; with no match the empty placeholder
	/// stays, its renderer list is empty but not null, and no retry happens. The model gets a
	/// bobbing motion, and each non-shadow renderer gets its own material, tinted white for buoys
	/// when colourBuoy is set, otherwise given the row's texture if it has one.
	/// </summary>
	private void dataControlledInstantiateBuoy()
	{
		GameObject pickedBuoyPrefab = new GameObject("dataBuoy");;
		Color tempColor = Color.white;
		bool foundTexture = false;
		Texture2D tempTex = null;
		width = 0f;
		length = 0f;
		centerOffset = Vector3.zero;
		

		for (int i=0; i < buoyEntries.Length; i++){
			if (model >= buoyEntries[i].dataRangeMin && model <= buoyEntries[i].dataRangeMax){
				// The placeholder made above is destroyed before the prefab instance replaces it.
				Destroy(pickedBuoyPrefab);
				width = buoyEntries[i].width;
				length = buoyEntries[i].length;
				centerOffset = buoyEntries[i].centerOffset;
				pickedBuoyPrefab = Instantiate(buoyEntries[i].modelPrefab, Vector3.zero,Quaternion.Euler(0,180,0)) as GameObject;
				pickedBuoyPrefab.name = "Bouy_"+buoyEntries[i].name;
				isBoat = buoyEntries[i].bIsBoat;
				
				if (buoyEntries[i].modelTexture != null){
					tempTex = buoyEntries[i].modelTexture;
					foundTexture = true;
				}
				break;

			}
		}
		
		pickedBuoyPrefab.transform.parent = transform;
		// This controller's own object is renamed after the chosen model too.
		pickedBuoyPrefab.transform.parent.name = pickedBuoyPrefab.name;
		pickedBuoyPrefab.transform.localPosition = Vector3.zero;
		
		FloatingBob fb = pickedBuoyPrefab.AddComponent<FloatingBob>();
		fb.setParameters(2f,2f,0.75f, 1.25f, false);
		
		if (pickedBuoyPrefab.GetComponent<Renderer>()){
			buoyLink = new Renderer[1];
			buoyLink[0] = pickedBuoyPrefab.GetComponent<Renderer>();
		}else{
			buoyLink = pickedBuoyPrefab.GetComponentsInChildren<Renderer>();
		}
		
		foreach (Renderer r in buoyLink){
			if (!r.gameObject.name.Contains("shadow")){
				// Reading material creates a per-renderer copy, so tinting here leaves the
				// prefab's shared material unchanged.
				r.sharedMaterial = r.material;
				if (!isBoat && colourBuoy){
					r.sharedMaterial.color = tempColor;
				}else if (foundTexture){
					if (tempTex!=null)
						r.sharedMaterial.mainTexture = tempTex;
				}
			}
		}
		
	}
	
	/// <summary>
	/// Older model choice by key: keys 100 and numLegs+100 get the committee boat, all others the
	/// buoy prefab. Buoys are then coloured green for keys 0 and numLegs, yellow for other even
	/// keys, orange for odd keys below 100 and red for odd keys from 100. With 4 legs, key 103 is
	/// red and key 104 is a boat.
	/// </summary>
	private void InstantiateBuoy(){
		
		// Returns before buoyLink is set, so StandardUpdate retries on each frame until legs are
		// known.
		if (raceLink.numLegs() == 0)return;
			
		GameObject pickedBouyPrefab;
		
		//Check if this is the final buoy...
		if (key == CYLINDRICAL || key == raceLink.numLegs()+CYLINDRICAL){
			pickedBouyPrefab = Instantiate(RCBoatPrefab, Vector3.zero,Quaternion.Euler(0,180,0)) as GameObject;
			isBoat=true;
		}else{
			pickedBouyPrefab = Instantiate(buoyPrefab, Vector3.zero,Quaternion.Euler(0,180,0)) as GameObject;
		}
		
		pickedBouyPrefab.transform.parent = transform;
		pickedBouyPrefab.transform.localPosition = Vector3.zero;
		
		FloatingBob fb = pickedBouyPrefab.AddComponent<FloatingBob>();
		fb.setParameters(2f,2f,0.75f, 1.25f, false);
		
		if (pickedBouyPrefab.GetComponent<Renderer>()){
			buoyLink = new Renderer[1];
			buoyLink[0] = pickedBouyPrefab.GetComponent<Renderer>();
		}else{
			buoyLink = pickedBouyPrefab.GetComponentsInChildren<Renderer>();
		}
		
		foreach (Renderer r in buoyLink){
			r.sharedMaterial = r.material;
		}
	
		// Boats keep their prefab colours.
		if (isBoat) return;
		
		foreach (Renderer r in buoyLink){
			if (key == 0 || key == raceLink.numLegs())
				r.sharedMaterial.color = Color.green;
			else if (key % 2 == 0)
				r.sharedMaterial.color = Color.yellow;
			else if (key % 2 > 0)
				if (key < CYLINDRICAL)
					r.sharedMaterial.color = new Color(1f,138/255f,0f); //orange
				else
					r.sharedMaterial.color = Color.red;
		}
	}
	
	public int ID {
		get { return key; }
	}
	
	/// <summary>
	/// Mark number shared by both buoys of a pair; keys 3 and 103 both give 3.
	/// </summary>
	public int GetMark()
	{
		///We return the mod of the ID....
		return key % CYLINDRICAL;
	}
	
	/// <summary>
	/// Appends a sample only when key matches this buoy and returns whether it did. Only the x and
	/// z of vec are passed on, and every accepted sample overwrites the leg limits.
	/// </summary>
	public bool AddPosByKey(int key, int buoyStates, Vector3 vec, float heading, float t, int firstLegVisible=-1, int lastLegVisible=-1){
		if (key != this.key) {
			return false;
		}
		this.firstLegVisible = firstLegVisible;
		this.lastLegVisible = lastLegVisible;
		PRTArr.Add(new BuoyPosRotTime(buoyStates, vec.x, vec.z, heading, t, true));
		return true;
		
	}
	
	//Turn on/off all buoy renderers:
	public void Display(bool b)
	{
		foreach (Renderer r in buoyLink){
			r.enabled = b;
		}
		
		if (key == 101 || key == 103)
         return;
		
		if (GetMark() > 0 && GetMark() < raceLink.numLegs()){
			buoyHalo.FadeHalo.Display(b);
		}
		
	}

	/// <summary>
	/// Sets the pose for the current race time, and does nothing once every boat is on the same leg
	/// past the last one. A single sample places the buoy directly, and boats then face the sample
	/// angle when it is non-negative, otherwise the wind. With more samples, position and heading
	/// are blended between the pair around the time: samples at 10 s and 20 s at time 12.5 s give a
	/// ratio of 0.25.
	/// </summary>
	public void Interpolate2()
	{
		if (raceLink.hasBoat() && raceLink.allBoatsSameLeg() && raceLink.currentLeg > raceLink.numLegs())
		{
		    return;
		}

		if (PRTArr.Count == 1)
		{
			//single data - assign directly:
			targPos = PRTArr[0].pos3();
			transformLink.position = targPos;
			if (isBoat) {
			    //definition of up is wind direction
			    if (PRTArr[0].theta >= 0){
			        transformLink.eulerAngles = new Vector3(transformLink.eulerAngles.x, PRTArr[0].theta, transformLink.eulerAngles.z);
			    }else{
					//otherwise set it to wind dir, since buoy didn't have a target angle
					transformLink.eulerAngles = new Vector3(transformLink.eulerAngles.x, raceLink.getWindRot(), transformLink.eulerAngles.z);
				}
			}
		}
		else if (PRTArr.Count > 1)
		{
			float t = RaceTimeLink.raceTime;
			// idx persists between frames; it steps forward while the next sample is already past,
			// stopping at Count-2 so idx+1 stays valid.
			while (idx < PRTArr.Count-2 && t > PRTArr[idx+1].chron)
			{
				idx++;
			}
			// Steps back when time moves earlier, but will not step past a sample flagged as an
			// estimated position.
			while (idx > 0 && t < PRTArr[idx].chron)
			{
				if ((PRTArr[idx].state & POS_ESTIMATE) > 0) {
				    break;
				}
				idx--;
			}
			// Clamped to 0..1, so times outside the pair hold the nearer end.
			float rat = Mathf.Clamp((t - PRTArr[idx].chron)/(PRTArr[idx+1].chron - PRTArr[idx].chron), 0.0f, 1.0f);
			
			Vector3 result = Vector3.Lerp(PRTArr[idx].pos3(), PRTArr[idx+1].pos3(), rat);
			
			// A NaN result is skipped, which keeps the previous pose.
			if (!float.IsNaN(result[0]) && !float.IsNaN(result[1]) && !float.IsNaN(result[2])){
			    transformLink.position = result;
			}
			
			float resultTheta = Mathf.LerpAngle(PRTArr[idx].theta, PRTArr[idx+1].theta, rat);
			if (!float.IsNaN(resultTheta)){
			    transformLink.eulerAngles = new Vector3(transformLink.eulerAngles.x, resultTheta, transformLink.eulerAngles.z);
			}
		}
	}
	
	/// <summary>
	/// Standard-path motion: boats face the wind, and the buoy eases toward the first sample whose
	/// time has not yet passed, capped at Count-2, instead of blending between samples.
	/// </summary>
	public void Interpolate()
	{
		//For intermediate time during a race, find interpolated position:
		float t = RaceTimeLink.raceTime;
		if (isBoat) transformLink.eulerAngles = new Vector3(transformLink.eulerAngles.x, raceLink.getWindRot(), transformLink.eulerAngles.z);
		// Only steps forward; scrubbing time backwards never moves sampleIndex back.
		while(t > PRTArr[sampleIndex].chron && sampleIndex < PRTArr.Count-2)
		{
			sampleIndex++;
			inPos = false;
		}
		if (!firstPosDone){
			targPos = PRTArr[0].pos3();
			transformLink.position = targPos;
			firstPosDone = true;
		}
		
		if (!inPos){
			targPos = PRTArr[sampleIndex].pos3();
			// Each frame covers deltaTime times moveSpeed of the remaining gap; at 50 fps with
			// speed 5 that is 10 percent.
			transformLink.position = Vector3.Lerp (transformLink.position, targPos, Time.deltaTime * moveSpeed);
			
			// Only x and z are compared; once reached, the position is left alone until
			// sampleIndex advances.
			if (Mathf.Approximately (transformLink.position.x, targPos.x) && 
				Mathf.Approximately (transformLink.position.z, targPos.z))
			{
				inPos = true;
			}
		}
	}
	
	/// <summary>
	/// The first call only builds the model. Later calls with samples run state, display, then
	/// pose, in that order, because UpdateDisplay reads the displayState that UpdateState writes.
	/// </summary>
	public void DataControlledUpdate()
	{
		if (buoyLink == null){
			dataControlledInstantiateBuoy();
			return;
        }
		
		if (PRTArr.Count > 0)
		{
			UpdateState();
			UpdateDisplay();
			Interpolate2();
		} // end if
	} // end update()
	
	
	/// <summary>
	/// With one sample, its state applies only after its time, and displayState stays 0 before
	/// that. With more samples, buoyI tracks the latest sample before the race time: times 0, 10
	/// and 20 at time 15 give the sample at 10. Before the first sample, the first sample's state
	/// is used.
	/// </summary>
	public void UpdateState() {
		
		float t = RaceTimeLink.raceTime;
		
		displayState = 0;
		
		BuoyPosRotTime datum;
		
		if (PRTArr.Count == 1)
		{
			datum = PRTArr[0];
			if (datum.chron < t) {
			    displayState = datum.state;
			}
		} else {
		    // Walks up to the last sample whose time has passed.
		    while(buoyI < PRTArr.Count-1 && t > PRTArr[buoyI + 1].chron)
			{
				buoyI++;
			}
        	while (t < PRTArr[buoyI].chron && buoyI > 0)
			{
				buoyI--;
			}
        	datum = PRTArr[buoyI];
        	displayState = datum.state;
		
		} // End if
		
	} // End function
	
	/// <summary>
	/// Same test as UpdateDisplay: the VISIBLE bit must be set and, when both leg limits are set,
	/// the current leg must lie within them.
	/// </summary>
	public bool shouldBeVisible() {
	    int leg = 1;
		if (firstLegVisible > -1 && lastLegVisible > -1) {
		    leg = (raceLink.currentLeg >= firstLegVisible && raceLink.currentLeg <= lastLegVisible) ? 1 : 0;
		}
	    return ((displayState & VISIBLE) > 0 && (leg & VISIBLE) > 0);
	}
	
	public int haloRadius {
	    get { 
		    return haloRad;
	    }
	}
	
	public bool bHasLaylines
	{
		get { return (layLinesLink.state != 0) ? true : false;}
	}
	
	/// <summary>
	/// Applies displayState to renderers, laylines, halo and start/finish line, hiding them all
	/// when the leg limits or the VISIBLE bit rule the buoy out.
	/// </summary>
	public void UpdateDisplay()
	{
		int leg = 1;
		if (firstLegVisible > -1 && lastLegVisible > -1) {
		    leg = (raceLink.currentLeg >= firstLegVisible && raceLink.currentLeg <= lastLegVisible) ? 1 : 0;
		}
		
		if ((displayState & VISIBLE) > 0 && (leg & VISIBLE) > 0) {
		    foreach (Renderer r in buoyLink) {
			    r.enabled = true;
		    }
		    if (raceLink.RaceStatus == 1){
			    // push legs to laylines unless yacht is racing
			    layLinesLink.state = (displayState & ~VISIBLE) | (displayState & leg);
		    }else{
			    // keep the port and star bits unset
			    layLinesLink.state = (displayState & ~VISIBLE);
		    }
		    
		    // The label is flagged only when the radius changes; state 0x41 gives haloRad 2.
		    if (haloRad != ((displayState >> 5) & 7)) {
			    haloRad = ((displayState >> 5) & 7);
			    if (ourLabel) {
			        ourLabel.bDataChanged = true;
			    }
		    }
		    if (haloRad > 0){
		        // Entries with a footprint get the rounded-rectangle halo, others a plain circle
		        // of haloRad boat lengths.
		        if (width > 0.0f || length > 0.0f){
					buoyHalo.setSquareCircle(haloRad, width, length, centerOffset);
		        } else{
		            buoyHalo.SetNBoatCircle(haloRad);
		        }
				
			    buoyHalo.FadeHalo.Display(true);
		    }else{
			    buoyHalo.FadeHalo.Display(false);
		    }
		    
		    //start/finish line handling....
        	if ((displayState & START_FINISH) > 0)
        	{
                // The other end is the buoy whose key is the same mark plus 100; if it is not
                // found, the line is left as it was.
                if (FindStartFinishOtherBuoy()) {
            	    if (!sfLineLink) CreateStartFinishLine();
	                float width = 1f;
                    // Width grows with camera distance at 0.004 per unit, with a floor of 0.5; 500
                    // units gives 2.
                    width = Mathf.Max(0.5f, Vector3.Distance(transformLink.position, camTrans.position) * 0.004f);
                    sfLineLink.SetWidth(width, width);
                    sfLineLink.SetPosition(0, transformLink.position + new Vector3(0, 0.5f, 0));
                    sfLineLink.SetPosition(1, startFinishLineOtherBuoy.position + new Vector3(0, 0.5f, 0));
                    sfLineFade.Display(true);
                    
                    //and start/finish line colours
                    if (ID == 0){
                        if (raceLink.RaceTimeLink.getRaceElapsedTime()>0){
                            sfLineLink.GetComponent<Renderer>().sharedMaterial.color = startLineColor;
                        }else{
                            sfLineLink.GetComponent<Renderer>().sharedMaterial.color = startLineRacingColor;
                        }
                    }else{
                        sfLineLink.GetComponent<Renderer>().sharedMaterial.color = startLineColor;
                    }
                }
        	}else{
            	if (sfLineLink) sfLineFade.Display(false);
            }
		}else{
		    foreach (Renderer r in buoyLink) {
			    r.enabled = false;
		    }
		    buoyHalo.FadeHalo.Display(false);
		    //If not visible, remove laylines anyway
		    //Turn off lay lines
		    layLinesLink.state = (displayState & ~VISIBLE) | (displayState & leg);
		    if (sfLineLink){
		        sfLineFade.Display(false);
		    }
		} // End if 
		
	} // End function
	
	/// <summary>
	/// Find sister buoy and assign
	/// </summary>
	private void FindSisterBuoy(){
		SisterBuoy = raceLink.FindBuoyTrans(key%CYLINDRICAL);
		if (SisterBuoy) {
			BuoyController bc = SisterBuoy.gameObject.GetComponent<BuoyController>();
			bc.SisterBuoy = gameObject.transform;
		}
	}
	
	/// <summary>
	/// Find start/finish line other end and assign.
	/// Returns true if in there, false if not
	/// </summary>
	
	public bool FindStartFinishOtherBuoy(){
	    // Cached after the first successful lookup; while missing, the lookup is retried on each
	    // call.
	    if (!startFinishLineOtherBuoy) {
		    startFinishLineOtherBuoy = raceLink.FindBuoyTrans(key%CYLINDRICAL + CYLINDRICAL);
		    return (!!startFinishLineOtherBuoy);
	    }
	    return true;
	}
	
	/// <summary>
	/// Old version
	/// </summary>
	private void StandardUpdate(){
		if (buoyLink == null){
			InstantiateBuoy();
			return;
        }
		
		if (PRTArr.Count > 0)
		{
			//island race handling
			int ic = raceLink.getCurrentLeg();
			//keep island buoy 100 visible at start of Island races
			//buoys 101..103 are just for finish times and should always be invisible
			if (raceLink.isIslandRace() && GetMark()>0 && GetMark() < raceLink.numLegs()) {
			    Display(false);
			    
			} else if ((ic == 0 && GetMark() < 2) || (GetMark() == ic || GetMark() == (ic-1)))
			{
				Display(true);
				Interpolate();
			} else {
				Display(false);
			}
		} // End if
	}
	
	/// <summary>
	/// Since we are reading the xml, we need to adjust the states based on when the race starts/stops
	/// </summary>
	private void UpdateStatesForFiles(){
		if (firstLegVisible == -1 || lastLegVisible == -1) {return;}
		
		float averageTimeAtFirstLeg = raceLink.RaceTimeLink.getTimeAtMark(Mathf.Max(firstLegVisible-1,0));
		// Past the last leg the end time is set to 100000, which keeps the buoy visible until
		// then.
		float averageTimeAtLastLeg = lastLegVisible <= raceLink.numLegs() ? raceLink.RaceTimeLink.getTimeAtMark(Mathf.Max(lastLegVisible,0)) : 100000f;
		
		if ((PRTArr[0].state & VISIBLE) > 0 && firstLegVisible > -1) {
			PRTArr.Insert(0, new BuoyPosRotTime(PRTArr[0].state & ~VISIBLE, PRTArr[0].positionX, PRTArr[0].positionY, PRTArr[0].theta, 
			    averageTimeAtFirstLeg < PRTArr[0].chron ? averageTimeAtFirstLeg : PRTArr[0].chron, PRTArr[0].dataPnt));
		}
		foreach (BuoyPosRotTime d in PRTArr) {
			if (d.chron <= averageTimeAtFirstLeg || d.chron >= averageTimeAtLastLeg) {
				d.state &= ~VISIBLE;
			} else {
				d.state |= VISIBLE;
			}
		}
		if (turnOffLast) {
		    // Three hidden samples one second apart go after the end.
		    float lastTime = averageTimeAtLastLeg > PRTArr[PRTArr.Count - 1].chron ? averageTimeAtLastLeg : PRTArr[PRTArr.Count - 1].chron + 1f;
		    PRTArr.Add(new BuoyPosRotTime((PRTArr[PRTArr.Count - 1].state & ~VISIBLE), 
				PRTArr[PRTArr.Count - 1].positionX, PRTArr[PRTArr.Count - 1].positionY, PRTArr[PRTArr.Count - 1].theta, lastTime, PRTArr[PRTArr.Count - 1].dataPnt));
		    PRTArr.Add(new BuoyPosRotTime((PRTArr[PRTArr.Count - 1].state & ~VISIBLE), 
				PRTArr[PRTArr.Count - 1].positionX, PRTArr[PRTArr.Count - 1].positionY, PRTArr[PRTArr.Count - 1].theta, lastTime + 1f, PRTArr[PRTArr.Count - 1].dataPnt));
		    PRTArr.Add(new BuoyPosRotTime((PRTArr[PRTArr.Count - 1].state & ~VISIBLE), 
				PRTArr[PRTArr.Count - 1].positionX, PRTArr[PRTArr.Count - 1].positionY, PRTArr[PRTArr.Count - 1].theta, lastTime + 2f, PRTArr[PRTArr.Count - 1].dataPnt));
		}
		lastLegVisible = -1;
		firstLegVisible = -1;
	}
	
	/// Update is called once per frame
	void Update () {	
		if (updateStatesForFiles) {
		    UpdateStatesForFiles();
		    updateStatesForFiles = false;
		}
		if (key >= CYLINDRICAL && !SisterBuoy) {
		    if (key < CYLINDRICAL * 2) {
			    //don't find sister buoy if we are a finish time buoy
				FindSisterBuoy();
		    }
		}
		if (buoyDataControlled) {
			DataControlledUpdate();
		} else {
		    StandardUpdate();
		}

	} //End function
} // End class
