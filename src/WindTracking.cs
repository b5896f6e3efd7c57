/*
 * Holds time-stamped wind samples (position, direction, speed, display state) for one wind point,
 * then each frame places the object and sets currentWindSpeed from race time. Samples come in
 * through AddPosByKey, which keeps only those matching this controller's key. Update takes one of
 * two paths. The data-controlled path builds a renderer holder once, then updates state and
 * visibility and interpolates between the samples around the current time. The standard path shows
 * only marks near the current leg and eases toward the latest passed sample. GetSpeed turns the
 * stored metres-per-second value into other units for WindStretchArrow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class WindPointPosRotTime : PosRotTime{
	public int state;

	/// <summary>
	/// The base speed argument is 0 and is replaced by the wind speed just below. The heading
	/// argument carries the wind direction.
	/// </summary>
	public WindPointPosRotTime(int state, float posX, float posY, float heading, float windSpeed, float t, bool dataPnt) : base (posX, posY, heading, 0.0f, 0, t, dataPnt)
	{
		this.state = state;
		this.speed = windSpeed;
	}
	
	int GetState()
	{
		return state;
	}
}

public class WindPointController : MonoBehaviour {
	private float moveSpeed = 5f;
	public float markerFade;
	public GameObject MarkIndentBase;
	private BuoyMarkIndent ourMarkIndent;
	/// <summary>
	/// The interpolation and state walks treat this list as ordered by chron.
	/// </summary>
	public List<WindPointPosRotTime> PRTArr = new List<WindPointPosRotTime>();
	private Vector3 targPos;
	private int sampleIndex = 0;
	private TimeController RaceTimeLink;
	private YachtRace raceLink;
	private Transform camTrans;
	private Vector3 centerOffset = Vector3.zero;
	private	BuoyHalo buoyHalo;
	private Renderer[] buoyLink;
	private bool firstPosDone = false;
	private bool inPos = false;
	private bool isBoat = false;
	private float targWindSpeed = 0.0f;
	public float currentWindSpeed = 0.0f;
	private Fader sfLineFade;
	public int key;
	public bool buoyDataControlled = false;
	public int model = 0;
	public bool updateStatesForFiles;
	public bool turnOffLast;
	public int buoyI = 0;
	public int displayState = 0;
	private float width = 0;
	private float length = 0;
	public List<WindPointPosRotTime> Positions
	{
		get
		{
			return PRTArr;
		}
	}
	public UI_LabelBuoy ourLabel = null;
	/// <summary>
	/// This is the lower sample used by Interpolate2, and shouldBeVisible and UpdateDisplay read
	/// the state at it. Because DataControlledUpdate calls UpdateDisplay before Interpolate2,
	/// visibility uses the index from the previous frame.
	/// </summary>
	public int idx = 0;
	private int haloRad;

	void Start () {
		RaceTimeLink = transform.parent.GetComponent<TimeController>();
        raceLink = transform.parent.GetComponent<YachtRace>();
		camTrans = Camera.main.transform;
	}
	public void SetKey(int key){
		this.key = key;
		// If a mark indent exists.
		if(ourMarkIndent)
		{
			
			// Update the mark indent's key.
			ourMarkIndent.Key = key;		
		}
	}
	/// <summary>
	/// Setting buoyDataControlled makes Update take DataControlledUpdate instead of StandardUpdate.
	/// </summary>
	public void SetKey(int key, int model) {
		buoyDataControlled = true;
		this.model = model;
		this.key = key;
		// If a mark indent exists.
		if(ourMarkIndent)
		{
			
			// Update the mark indent's key.
			ourMarkIndent.Key = key;		
		}
	}
    /// <summary>
    /// Assigns buoyLink, possibly as an empty array, so DataControlledUpdate runs this once and
    /// then moves on to the update steps.
    /// </summary>
    void dataControlledInstantiateBuoy(){
      GameObject newObject = new GameObject("dataBuoy");
      
      Color bColor = Color.white;
      bool loaded = false;

		Texture2D skin = null;

		width = 0;
		length = 0;
		
		centerOffset = Vector3.zero;

        newObject.transform.parent = this.transform;
        // This renames the parent, which is this controller's own object, not the new child.
        newObject.transform.parent.name = newObject.name;
        newObject.transform.localPosition = Vector3.zero;

		FloatingBob bob = newObject.AddComponent<FloatingBob>();
		bob.setParameters(2f, 2f, 0.75f, 1.25f, false);

		if (newObject.GetComponent<Renderer>()){
			buoyLink = new Renderer[1];
			buoyLink[0] = newObject.GetComponent<Renderer>();
        }
		else buoyLink = newObject.GetComponentsInChildren<Renderer>();

	}
	void InstantiateBuoy(){
		
		if(raceLink.numLegs() == 0) return;
		
		
	}
	public int ID
	{
		get{
			return key;
		}
	}
	/// <summary>
	/// The last two digits of the key, so 103 gives 3 and 101 gives 1.
	/// </summary>
	public int GetMark()
	{
		return key % 100;
	}

	/// <summary>
	/// The vector's z becomes the sample's second coordinate. The false result lets a caller offer
	/// the same sample to every controller until one accepts it.
	/// </summary>
	public bool AddPosByKey(int key, int state, Vector3 vec, float TWD, float TWS, float t)
	{
		if (key != this.key)
			return false;
		PRTArr.Add(new WindPointPosRotTime(state, vec.x, vec.z, TWD, TWS, t, true));
		return true;
	}

	/// <summary>
	/// The halo is toggled only for marks strictly between 0 and numLegs, and never for keys 101
	/// and 103.
	/// </summary>
	public void Display(bool b)
	{
		foreach(Renderer R in buoyLink) R.enabled = b;

		// If the wind point is The start or finish lines.
		if(key == 101 || key == 103){
			// Do not update the halo.
			return;
		}
		
		if(GetMark() > 0 && GetMark() < raceLink.numLegs()){
			buoyHalo.FadeHalo.Display(b);
		}
	}
	public void Interpolate2()
	{
		// Once every boat is on one leg beyond the last, the point stays where it is.
		if (raceLink.hasBoat() && raceLink.allBoatsSameLeg() && (raceLink.currentLeg > raceLink.numLegs()))
			return;
		if (PRTArr.Count == 1)
		{
			targPos = PRTArr[0].pos3();
			gameObject.transform.position = targPos;
			if (isBoat)
			{
				// A negative heading on a boat falls back to the race's wind rotation.
				if (PRTArr[0].theta >= 0)
				{
					gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, PRTArr[0].theta, gameObject.transform.eulerAngles.z);
				}
				else
				{
					gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, raceLink.getWindRot(), gameObject.transform.eulerAngles.z);
				}
			}
		}
		else if (PRTArr.Count > 1)
		{
			float chron = RaceTimeLink.raceTime;
			// The forward walk stops at Count-2 so that idx + 1 is always valid. The backward walk
			// lets race time rewind.
			while(idx < PRTArr.Count-2 && chron > PRTArr[idx + 1].chron){
                idx ++;
            }
            while(idx > 0 && chron < PRTArr[idx].chron)
            {
            	idx --;
            }

			// Samples at times 0 and 10 with chron 4 give 0.4. The clamp holds the first or last
			// sample outside their range. If both samples share chron's time, 0/0 gives NaN and
			// the checks below keep the previous values.
			float timeInt = Mathf.Clamp((chron - PRTArr[idx].chron)/
                                         (PRTArr[idx + 1].chron - PRTArr[idx].chron), 0, 1);

			Vector3 vec = Vector3.Lerp(PRTArr[idx].pos3(), PRTArr[idx + 1].pos3(), timeInt);
			if (!(float.IsNaN(vec[0]) || float.IsNaN(vec[1]) || float.IsNaN(vec[2])))
				gameObject.transform.position = vec;
			
			// LerpAngle takes the short way round, so 350 to 10 passes through 0.
			float ang = Mathf.LerpAngle(PRTArr[idx].theta, PRTArr[idx + 1].theta, timeInt);
			if (!float.IsNaN(ang))
				gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, ang, gameObject.transform.eulerAngles.z);

			float spd = Mathf.Lerp(PRTArr[idx].speed, PRTArr[idx + 1].speed, timeInt);
			if (!float.IsNaN (spd)) {
				currentWindSpeed = spd;
			}
		}
	
	}
	/// <summary>
	/// sampleIndex only moves forward, and the object snaps to sample 0 on the first call. Each
	/// frame then closes deltaTime × 5 of the remaining gap to the current sample, about 8% at 60
	/// fps. inPos stops the easing once x and z match, until a later sample is reached.
	/// </summary>
	public void Interpolate()
	{
		float chron = RaceTimeLink.raceTime;
		if (isBoat){
			gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, raceLink.getWindRot(), gameObject.transform.eulerAngles.z);
		}
		while (chron > PRTArr[sampleIndex].chron && sampleIndex < PRTArr.Count-2)
        {
            sampleIndex ++;
            inPos = false;
        }
		if(!firstPosDone)
		{
			targPos = PRTArr[0].pos3();
			gameObject.transform.position = targPos;
			targWindSpeed = PRTArr[0].speed;
			firstPosDone = true;
		}
		if (!inPos)
		{
			targPos = PRTArr[sampleIndex].pos3();
			targWindSpeed = PRTArr[sampleIndex].speed;
			currentWindSpeed = Mathf.Lerp(currentWindSpeed, targWindSpeed, Time.deltaTime * moveSpeed);
			gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, targPos, Time.deltaTime * moveSpeed);

			if (Mathf.Approximately(gameObject.transform.position.x, targPos.x))
			{
				if (Mathf.Approximately(gameObject.transform.position.z, targPos.z))
				{
					inPos = true;
				}
			}
		}
	}
	/// <summary>
	/// The first call only builds the holder, so samples take effect from the next frame.
	/// </summary>
	public void DataControlledUpdate(){
		if(buoyLink == null){
			dataControlledInstantiateBuoy();
			return;
		}
		
		if(PRTArr.Count > 0){
			UpdateState();
			UpdateDisplay();
			Interpolate2();
		}
	}
	/// <summary>
	/// With one sample, its state applies only after its time, and displayState is 0 before that.
	/// With more samples, buoyI walks to the sample around the race time. Before the first sample
	/// it stays at 0 and takes that sample's state.
	/// </summary>
	public void UpdateState()
	{
		float chron = RaceTimeLink.raceTime;
		WindPointPosRotTime posRotTime;
		displayState = 0;
		
		if(PRTArr.Count == 1){
            posRotTime = PRTArr[0];
            if(posRotTime.chron < chron) displayState = posRotTime.state;
            return;
        }

        while(chron > PRTArr[buoyI + 1].chron && buoyI < PRTArr.Count - 3)
            buoyI ++;
        while(chron < PRTArr[buoyI].chron && buoyI > 0)
            buoyI --;
        
        posRotTime = PRTArr[buoyI];
        displayState = posRotTime.state;

	}
	/// <summary>
	/// One m/s is 1.944 knots, 3.6 km/h or 2.23694 mph, so 10 m/s returns 19.44 in knots.
	/// </summary>
	public float GetSpeed(SpeedUnit unit)
    {
        switch (unit)
        {
            case SpeedUnit.KNOTS: return currentWindSpeed * 1.944f;
            case SpeedUnit.KPH: return currentWindSpeed * 3.6f;
            case SpeedUnit.MPS: return currentWindSpeed;
            case SpeedUnit.MPH: return currentWindSpeed * 2.23694f;
            case SpeedUnit.NONE: return currentWindSpeed;
            default: return 0;
        }
    }
	public bool shouldBeVisible(){
		return PRTArr[idx].state == 1 ? true : false;
	}
	public void UpdateDisplay(){
		if(PRTArr[idx].state == 1 && StateController.Instance.bWindOn){
			foreach(Renderer bRend in buoyLink) bRend.enabled = true;
		}
		else {
			foreach(Renderer bRend in buoyLink) bRend.enabled = false;
		}
	}
	void StandardUpdate(){
		if(buoyLink == null){
			InstantiateBuoy();
			return;
		}
		
		if(PRTArr.Count > 0){
            int leg = raceLink.getCurrentLeg();
            if(raceLink.isIslandRace() && GetMark() > 0 && GetMark() < raceLink.numLegs()){ 
                Display(false);
            }
            else if(leg == 0 && GetMark() < 2 || GetMark() == leg || GetMark() == leg - 1){
                Display(true);
                Interpolate();
            }
            else Display(false);
       }
    }
	void UpdateStatesForFiles(){
		// A first sample with state 1 is duplicated at the front with the same time, which shifts
		// every index by one. Update runs this once per raised flag.
		if(PRTArr[0].state == 1)
			PRTArr.Insert(0, new WindPointPosRotTime(PRTArr[0].state, PRTArr[0].positionX, 
			                                                          PRTArr[0].positionY, 
			                                                          PRTArr[0].theta, 
			                                                          PRTArr[0].speed, 
			                                                          PRTArr[0].chron,
			                                                          PRTArr[0].dataPnt));

	}
	void Update () {
		if(updateStatesForFiles){
			UpdateStatesForFiles();
			updateStatesForFiles = false;
		}
		if(buoyDataControlled) DataControlledUpdate();
		else StandardUpdate();
	}
}
