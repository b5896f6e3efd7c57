/*
 * Animates one tracked yacht from time-stamped samples and reports its race state. Samples come in
 * through AddPosByKey or InsertPosByKey, which ignore other keys. Each sample is stored in PRTArr
 * and fed to posCurves. On each Update the race time is read from the parent YachtRace.
 * curveInterpolate then places, turns and heels the boat and drives sails, daggerboards and wakes,
 * and calculateProgress finds the leg and progress from the mark rounding times. Start or SetKey
 * must link the parent YachtRace before Update does any work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class YachtController : MonoBehaviour {

	public NGUI_LegendValues ourLegendEntry;
	public UI_LegendValues ourUILegendEntry;

	/// <summary>
	/// Found among the children in Awake; curveInterpolate calls yachtRotations on it each frame,
	/// so a child YachtAttitude is required.
	/// </summary>
	private YachtAttitude yachtActor;
	public Transform viewTarget;

	public List<customBoatData> customData = new List<customBoatData>();
	/// <summary>
	/// Refreshed by curveInterpolate and by the boatStatus getter; getFlying and getFlyPercentage
	/// read it, so they reflect the last of those calls.
	/// </summary>
	protected float currentTime;
	private bool bTrailOn = false;
    public bool showFoiling = false;
	public bool animateHeel = false;
	/// <summary>
	/// Set in Update from the transform's yaw before curveInterpolate turns the boat, so heel and
	/// daggerboards in a frame use the heading from the previous frame.
	/// </summary>
	protected float windAngle;
	public string flag = string.Empty;
	protected reciever_Sail[] sailCallItems;
	public GameObject[] frontMarkers;
	protected GameObject boatLabel;
	public TrailMesh boatTrail;
	public TrailMeshLine boatTrailLine;
	private WakePhysical wakePhysical;
	public Color colBlue = new Color (0.4756766f, 0.7745098f, 0.9058824f);
	public Color colYellow = new Color (0.9921569f, 0.8823529f, 0.4627451f);
	private bool invalidated = false;
	/// <summary>
	/// PRTArr index clamped in curveInterpolate; both trajectory drawers start their backward walk
	/// here.
	/// </summary>
	private int sampleIndex;
	private bool has3DLabel = false;
	private float boatRoll = 0f;
	/// <summary>
	/// Passed with the current time to posCurves.bShouldTimeOut; when that reports true the yacht
	/// is marked invalid and its removal is signalled.
	/// </summary>
	public float yachtTimeout = 120.0f;
	private bool mSpdLabVis = true; 
	private bool hoverSpdLabelVis = false;
	private bool mLabelSelected = false;
	/// <summary>
	/// Eased toward 0 or 1 by the LabelFade getter, and mHoverLabelFade by HoverLabelFade.
	/// </summary>
	private float mLabelFade = 0f;
	private float mHoverLabelFade = 0f;
	private TimeController RaceTimeLink;

	public int key;
	public int boatNum;
	public const int BLUE = 0;
	public const int YELLOW = 1;

	private daggerBoardAttitude[] daggerBoards;
	private wakeCurvedCat[] catWakes;

	int currentLeg = 0;
	public float currentLegDistToMark;    
	public float currentLegDistToPrevMark;
	public float currentLegProgress;
	public float currentRaceProgress;
    /// <summary>
    /// Holds the same array reference as markRoundTimes.marks at the time of each mark update.
    /// </summary>
    public float[] markRoundTimesCopy;

	/// <summary>
	/// Edge-triggered flags read in Update, reset to false, and turned into a penalty of count 1
	/// (add) or 0 (clear) at the current race time.
	/// </summary>
	public bool addPenalty;
	public bool clearPenalty;
	public List<PosRotTime> PRTArr = new List<PosRotTime>();
	/// <summary>
	/// Seconds of track history drawn by drawTrajectoryMarks, also used as the span of its alpha
	/// fade.
	/// </summary>
	public float trajHist = 300f;

    public bool spdLabVis { get { return mSpdLabVis; } set { mSpdLabVis = value; } }
    public bool labelSelected { get { return mLabelSelected; } set { mLabelSelected = value; } }
    public float labelFade { get { return mLabelFade; } set { mLabelFade = value; } }
    public float hoverLabelFade { get { return mHoverLabelFade; } set { mHoverLabelFade = value; } }

    /// <summary>
    /// Linear search where the first matching key wins; an absent key and an empty list both give
    /// string.Empty.
    /// </summary>
    public string getCustomValue(string targetKey)
	{
		if (customData.Count > 0)
		{
			for (int i = 0; i < customData.Count; i++)
			{
				if (customData[i].key == targetKey)
				{
					return customData[i].value;
				}
			}
		}
		return string.Empty;
	}

	public float getCurrentTime()
	{
		return currentTime;
	}
	
	public int RaceClass {
		get {
			return yachtRaceLink.raceClass;
		}
	}

	/// <summary>
	/// Set each frame from posCurves.getCurveSpeed; GetBoatSpeed treats it as metres per second,
	/// since MPS returns it unchanged.
	/// </summary>
	private float boatSpd, t;

	private Transform transformLink;
	private Vector3 lookTarget;
	private Quaternion lookRotation;
	public PRTCurves posCurves = new PRTCurves();
	private YachtRace yachtRaceLink;
	public bool calculateHeel = true;
	public int team = 1;
	public string teamName = string.Empty;
	public string teamAcr = string.Empty;
	public string legendHover = string.Empty;
	public string teamLabel = string.Empty;
	public Color colour = Color.red;
	public MarkRoundTimes markRoundTimes = new MarkRoundTimes();
	public PenaltiesArray penalties = new PenaltiesArray();
	private TextureController texContr;
	private StateController stateLink;
	private Mesh trajMesh;
	private Camera cam;
	private Transform camTrans;
	public Material trajMat;
	public Material lineMat;
	public float distTravelled;
    public Transform mastTip;

	private Vector3 forwardPosition;
	/// <summary>
	/// Used only when frontMarkers is empty, as the offset along the transform's negative forward
	/// axis.
	/// </summary>
	public float toFrontDist = 12.0f;

	private bool bMouseClick;
	private float clickTime;
	/// <summary>
	/// Longest gap in seconds between two click releases over the collider that still counts as a
	/// double click.
	/// </summary>
	private float doubleClickTime = 0.5f;


	public Transform TransformLink
	{
		get { return transformLink; }
	}

	public string Flag
	{
		get { return flag; }
		set { flag = value; }
	}
	
	public Vector3 MastTip {
        get { return (mastTip) ? mastTip.position : Vector3.zero; }
    }

	public List<PosRotTime> Positions {
		get { return PRTArr; }
	}

	/// <summary>
	/// Returns the most recient position in PackProcr x-z space
    /// Only guaranteed to work if the Yacht's race data is loaded and it is not PreBuilt
	/// </summary>
	/// <returns>
	/// Most recient position as a <see cref="Vector3"/>
	/// </returns>
	public Vector3 mostRecientPosition() {
		// The sample's positionY becomes the z component, mapping the data plane onto Unity's x-z
		// ground plane. At least one sample must exist.
		int lastIndex = PRTArr.Count;
		return new Vector3(PRTArr[lastIndex-1].positionX, 0, PRTArr[lastIndex-1].positionY);
	}


	/// <summary>
	/// Legend entries lose their whole GameObject, while the trails lose only their component.
	/// </summary>
	void OnDestroy()
	{
		if (ourLegendEntry)
		{
			Destroy(ourLegendEntry.gameObject);
		}
        
		if (ourUILegendEntry)
		{
			Destroy(ourUILegendEntry.gameObject);
		}
		
		if (boatTrail)
		{
			Destroy(boatTrail);
		}
		if (boatTrailLine)
		{
			Destroy(boatTrailLine);
		}
	}
	
	public void setBoatDetails(string newTeamName, string newTeamLabel, string newLegendHover, string newFlag)
	{
		this.teamName = newTeamName;
		this.teamLabel = newTeamLabel;
		this.legendHover = newLegendHover;
		this.Flag = newFlag;

		if (ourUILegendEntry != null)
		{

		}
	}

	public int ID
	{
		get {
			return key;
		}
	}

	/// <summary>
	/// In speed trials, mark times pair up as (0,1), (2,3)… run starts and ends, and the label
	/// fades in from 10 s before a start to 10 s after its end. With marks [100,160] and race time
	/// 95, run is true. Each read eases the stored fade by Time.deltaTime*2, so reading it more
	/// than once per frame speeds the fade.
	/// </summary>
	public float LabelFade {
		get {
			if (yachtRaceLink.speedTrials)
			{
				float raceTime = yachtRaceLink.RaceTimeLink.raceTime;
				bool run = false;
				// Integer division drops an unpaired last mark.
				for (int i = 0; i < markRoundTimes.marks.Length/2; i++)
				{
					if (raceTime >= getMarkTime((i*2)+0) - 10f && raceTime <= getMarkTime((i*2)+1) + 10f)
					{
						run = true;
					}
				}
				labelFade = Mathf.Lerp(labelFade, run ? 1.0f : 0.0f, Time.deltaTime * 2.0f);
			}
			else 
			{
				labelFade = Mathf.Lerp(labelFade, spdLabVis ? 1.0f : 0.0f, Time.deltaTime * 2.0f);
			}
			return labelFade;
		}
	}

	/// <summary>
	/// Uses the same window as LabelFade without easing; outside speed trials, hovering or
	/// selection forces the label on over spdLabVis.
	/// </summary>
	public bool LabelOn()
	{
		if (yachtRaceLink.speedTrials)
		{
			float raceTime = yachtRaceLink.RaceTimeLink.raceTime;
			bool run = false;
			for (int i = 0; i < markRoundTimes.marks.Length/2; i++)
			{
				if (raceTime >= getMarkTime((i*2)+0) - 10f && raceTime <= getMarkTime((i*2)+1) + 10f)
				{
					run = true;
				}
			}
			return run;
		}
		else 
		{
			if (hoverSpdLabelVis || labelSelected)
			{
				return true;
			}

			return spdLabVis;
		}
	}

	/// <summary>
	/// A selected label eases toward 1; otherwise it follows whether the cursor is over the boat.
	/// </summary>
	public float HoverLabelFade {
		get {
			if (!labelSelected)
				hoverLabelFade = Mathf.Lerp (hoverLabelFade, (hoverSpdLabelVis ? 1 : 0), Time.deltaTime * 2.0f);
			else
				hoverLabelFade = Mathf.Lerp (hoverLabelFade, (labelSelected ? 1 : 0), Time.deltaTime * 2.0f);       
			return hoverLabelFade;
		}
	}

	/// <summary>
	/// Uses the YachtRace's TimeController, while PenaltyDistance uses RaceTimeLink; Start takes
	/// both from the same parent.
	/// </summary>
	public int PenaltyCount 
	{
		get 
		{
			return penalties.GetCountAtTimeMIROVIA(yachtRaceLink.RaceTimeLink.raceTime);
		}
	}

	public Penalty PenaltyDistance
	{
		get
		{
			// A fresh Penalty is filled through the ref argument and returned.
			Penalty tmpPen = new Penalty();
			penalties.GetInterpolatedPenaltyAtTime(RaceTimeLink.raceTime, ref tmpPen);
			return tmpPen;
		}
	}

	void Awake() 
    {
		yachtActor = GetComponentInChildren <YachtAttitude>();
		sailCallItems = GetComponentsInChildren <reciever_Sail>();
		transformLink = transform;

		if(wakePhysical)
        {
			wakePhysical.StartWake();
        }

		GameObject engObj = GameObject.FindWithTag("Engine");
		if(engObj)
        {
			stateLink = engObj.GetComponent<StateController>();
		}

		// The materials are cloned so that setBoatNum can tint this boat without changing the
		// shared asset. setCircle builds the 8-segment rings used by drawTrajectoryMarks.
		createTrajMesh();
		if (trajMat)
			trajMat = new Material(trajMat);
        if (lineMat)
			lineMat = new Material(lineMat);

        cam = Camera.main;
		camTrans = Camera.main.transform;
		setCircle(8, 1.0f);
        
        // Unity mouse events such as OnMouseOver need a collider, so one sized around the hull is
        // added if none exists.
        if(GetComponent<Collider>() == null)
        {
            SphereCollider sc = gameObject.AddComponent<SphereCollider>();
            sc.radius = 15;
            sc.center = new Vector3(0, 10, 0.5f);
        }
	}


	/// <summary>
	/// Runs each frame while the cursor is over the collider. A press followed by a release counts
	/// as one click. If the previous click was under doubleClickTime earlier (e.g. 10.0 then 10.3
	/// s), the camera follows viewTarget, or this transform when viewTarget is unset. clickTime
	/// moves on every click, so a third quick click triggers again.
	/// </summary>
	public void OnMouseOver()
	{
		hoverSpdLabelVis = true;

		if (Input.GetMouseButtonDown(0))
		{
			bMouseClick = true;
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			if (bMouseClick)
			{
				bMouseClick = false;
				if (Time.time - clickTime < doubleClickTime)
				{
					if(viewTarget) {
						CameraManager.Instance.followTarget(viewTarget.transform, GetComponent<Collider>());
					} else {
						CameraManager.Instance.followTarget(transform, GetComponent<Collider>());
					}
				}
				
				clickTime = Time.time;
			}
		}		
	}

	/// <summary>
	/// Clears the pending press so a press here released elsewhere is not counted.
	/// </summary>
	void OnMouseExit()
	{
		hoverSpdLabelVis = false;
		bMouseClick = false;
	}
	
	public bool isInvalid() {
		return invalidated;
	}

	public float[] getMarkTimes() {
		return markRoundTimes.marks;
	}


	public float getMarkTime(int mark) {
		return markRoundTimes.getMark(mark);
	}

	
	/// <summary>
	/// Same start/end pairing as LabelOn but without the 10 s margin; both ends are inclusive.
	/// </summary>
	public bool OnSpeedTrialCourse {
		get
		{
			float raceTime = yachtRaceLink.RaceTimeLink.raceTime;
			bool run = false;
			for (int i = 0; i < markRoundTimes.marks.Length/2; i++)
			{
				if (raceTime >= getMarkTime((i*2)+0) && raceTime <= getMarkTime((i*2)+1))
				{
					run = true;
				}
			}
			return run;
		}
	}

	/// <summary>
	/// Time since the start of the last run that contains the race time. With marks [100,160] at
	/// race time 130 this gives 30, and outside every run it gives 0.
	/// </summary>
	public float ElapsedSpeedTrialTime {
		get {
			float elapsedTime = 0f;
			
			float raceTime = yachtRaceLink.RaceTimeLink.raceTime;
			for (int i = 0; i < markRoundTimes.marks.Length/2; i++)
			{
				float start = getMarkTime((i*2)+0);
				float end = getMarkTime((i*2)+1);
				if (raceTime >= start && raceTime <= end)
				{
					elapsedTime = raceTime - start;
				}
			}
			return elapsedTime;
		}
	}


	/// <summary>
	/// True once the race time passes the first mark, the start of the first run.
	/// </summary>
	public bool HasSpeedTrialTime {
		get {
			return markRoundTimes.marks.Length>0 && yachtRaceLink.RaceTimeLink.raceTime > markRoundTimes.getMark(0);
		}
	}

	/// <summary>
	/// Shortest finished run. Pairs with either time at or above 100000 are skipped, and 100000 is
	/// returned when none qualify. Runs (100,160) and (300,350) at race time 400 give 50.
	/// </summary>
	public float GetMinSpeedTrialTime() {
		float minimum = 100000;
		for (int i = 0; i < markRoundTimes.marks.Length/2; i++)
		{
			float start = getMarkTime((i*2)+0);
			float end = getMarkTime((i*2)+1);
			if (start < 100000 && end < 100000 && yachtRaceLink.RaceTimeLink.raceTime > end)
			{
				minimum = Mathf.Min(minimum, (end - start));
			}
		}
		return minimum;
	}

	/// <summary>
	/// Fixed at four legs using marks 0 to 4. legLengths needs four entries, and maxAvgSpeed_Leg
	/// and maxSpeedNames need five, where slot 4 holds the best of any leg. Those two arrays are
	/// updated in place, so calling this per yacht accumulates fleet bests. Speeds assume metres
	/// over seconds converted to knots. Leg times print as floor minutes and a float remainder, so
	/// 125.5 s prints "2:5.5".
	/// </summary>
	public string PrintStats(float[] legLengths, string[] maxSpeedNames, float[] maxAvgSpeed_Leg) {
		float[] legTimes = new float[4];
		float[] legAvgSpeeds = new float[4];
		float totalTime = 0;
		float totalLength = 0;
		
		string yachtString = teamName + "\n";
		for (int i = 0; i < legTimes.Length; i++) {
			legTimes[i] = markRoundTimes.getMark(i+1) - markRoundTimes.getMark(i+0);
			totalTime += legTimes[i];
			totalLength += legLengths[i];
			legAvgSpeeds[i] = (legLengths[i]/ legTimes[i]) * 1.9438444f; // We need knots
			
			if (legAvgSpeeds[i] > maxAvgSpeed_Leg[i]) {
				maxAvgSpeed_Leg[i] = legAvgSpeeds[i];
                maxSpeedNames[i] = teamName;
			}
			
			if (legAvgSpeeds[i] > maxAvgSpeed_Leg[4]) {
				maxAvgSpeed_Leg[4] = legAvgSpeeds[i];
                maxSpeedNames[4] = teamName;
			}
			
			yachtString += "M" + (i+1) + " Distance (nm): " + legLengths[i] * 0.539612f + " Time(m:s) " + Mathf.Floor(legTimes[i]/60) + ":" + (legTimes[i]%60) + " Avg Sp: (knots) " + legAvgSpeeds[i] + "\n";
		}
		
		yachtString += "Race Avg Speed (knots): " + (totalLength / totalTime) * 1.9438444f + "\n";

		return yachtString;
	}


	/// <summary>
	/// Logs every sample whose chron does not increase over the one before it.
	/// </summary>
	public void printTimes() {

		if (PRTArr.Count > 0)
		{
			for (int i = 1; i < PRTArr.Count; i++)
			{
				if (PRTArr[i].chron <= PRTArr[i-1].chron)
				{
					Debug.Log("i: " + i + " t: " + PRTArr[i].chron);
				}
			}		
		}
		Debug.Log ("Times End: ");
	}

	public void CalculateWindwardSpeeds() {
	}


	/// <summary>
	/// Links are taken from the parent, so a yacht without a parent keeps a null yachtRaceLink and
	/// Update does nothing.
	/// </summary>
	public void Start () {
		daggerBoards = gameObject.GetComponentsInChildren<daggerBoardAttitude>();
		catWakes = gameObject.GetComponentsInChildren<wakeCurvedCat>();

		if(!viewTarget)
			viewTarget = gameObject.transform;

		if (transform.parent)
		{
			RaceTimeLink = transform.parent.GetComponent<TimeController>();
			yachtRaceLink = transform.parent.GetComponent<YachtRace>();
		}
	}

	// Key is the integer version of the string data found in packProcr
	public void SetKey(int key) {
		this.key = key;
		if (!yachtRaceLink) {
			yachtRaceLink = transform.parent.GetComponent<YachtRace>();
		}
		yachtRaceLink.PackProcr.SetupYacht(this, key);		
	}

	/// <summary>
	/// 0 gives blue, 1 yellow and anything else white, always at alpha 0.9. trajMat must be
	/// assigned, since it is tinted without a check.
	/// </summary>
	public void setBoatNum(int num) {
		boatNum = num;
		 
		switch (boatNum) {
		case BLUE:
			colour = colBlue;
			break;
		case YELLOW: 
			colour = colYellow;	
			break;
		default:
			colour = Color.white;
			break;
		}

		colour.a = 0.9f;

		trajMat.color = colour;

	}
	
	public bool UpdateStatus(int key, byte status, float t) {
		return true;
	}

	/// <summary>
	/// Returns false for another key so a caller can offer each packet to every yacht. A full
	/// packet appends a sample and passes the new count to posCurves as its index. A status packet
	/// returns true even when no sample exists to change.
	/// </summary>
	public bool AddPosByKey(int key, float posX, float posY, float posZ, float rot, float heelAng, float pitch, byte sails, float t, byte status, float speed, float distToLeader, float dataFrequency, bool bStatusPacket, float foilPercentage) {

		if (key != this.key) {
			return false;
		} else {

			if (!bStatusPacket)
			{
				PRTArr.Add(new PosRotTime(posX, posY, posZ, rot, heelAng, pitch, sails, t, true, status, speed, distToLeader));
				posCurves.addCurves(t, PRTArr.Count, posX, posY, posZ, rot, heelAng, pitch, sails, foilPercentage);
			}
			else if (PRTArr.Count > 0)
			{
				// A status-only packet changes the latest sample in place. PosRotTime is copied on
				// read, so it is written back. Before the first sample there is none to change.
				PosRotTime prt = PRTArr[PRTArr.Count-1];
				prt.status = status;
				PRTArr[PRTArr.Count-1] = prt;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes the same path as a full packet in AddPosByKey; it appends and does not reorder by t.
	/// </summary>
	public bool InsertPosByKey(int key, float posX, float posY, float posZ, float rot, float heelAng, float pitch, byte sails, float t, byte status, float speed, float distToLeader, float foilPercentage) {
		
		if (key != this.key) {
			return false;
		} else {
			PRTArr.Add(new PosRotTime(posX, posY, posZ, rot, heelAng, pitch, sails, t, true, status, speed, distToLeader));
			posCurves.addCurves(t, PRTArr.Count, posX, posY, posZ, rot, heelAng, pitch, sails, foilPercentage);
		}
		return true;	
	}
	
	
	/// <summary>
	/// True only when the status at the current race time is 0; bCanPlace applies the same test.
	/// </summary>
	public bool bCamFollow {
		get {
            int boatStatus = this.boatStatus;
            if (boatStatus == 0)
            {
                return true;
            }
            else
			{
				return false;
			}
		}
	}

	public bool bCanPlace {
		get {
			int boatStatus = this.boatStatus;
			if (boatStatus == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Integer form of bCanPlace: 0 when placeable, 1 otherwise.
	/// </summary>
	public int iCanPlace
	{
		get
		{
			if (bCanPlace) return 0;
			return 1;
		}
	}

    public int boatStatus {
		get	{       
			// Reading this property also updates currentTime.
			currentTime = yachtRaceLink.RaceTimeLink.raceTime;
			// The curve index is clamped into PRTArr so a time outside the track still reads the
			// first or last sample. Before the first sample the status is 0.
			if (PRTArr.Count == 0)
				return 0;
			int i = Mathf.Clamp(posCurves.getIndex(currentTime), 0, PRTArr.Count-1);
            return (int)PRTArr [i].status;
		}
	}

	public Vector3 getForwardPosition() {
		return forwardPosition;
	}

	public float getRaceProgress()
	{
		return currentRaceProgress;
	}

	public int getCurrentLeg()
	{
		return currentLeg;
	}

	public float getCurrentLegDistToMark()
	{
		return currentLegDistToMark;
	}

	/// <summary>
	/// With markers, picks the one giving the smallest squared UtilitiesCS.getProjPointOnVector
	/// result against markPos along progressVec; ties keep the earlier marker.
	/// </summary>
	void calculateFrontMarker(Vector3 progressVec, Vector3 markPos) 
	{
		if (frontMarkers.Length == 0) 
		{
			forwardPosition = transformLink.position - transformLink.forward * toFrontDist;
		} else {
			float minDist = float.MaxValue;
			foreach (GameObject go in frontMarkers) {
				float newDist = UtilitiesCS.getProjPointOnVector(progressVec, markPos, go.transform.position).sqrMagnitude;
				if (newDist < minDist)
				{
					forwardPosition = go.transform.position;
					minDist = newDist;
				}
			}
		}
	}

	/// <summary>
	/// Sets the leg to one past the highest mark whose time has passed: marks [50,200,400] at race
	/// time 250 give leg 2. Distances are measured from forwardPosition, so this must follow
	/// curveInterpolate, which moves the transform.
	/// </summary>
	void calculateProgress()
	{
		if (markRoundTimes == null)
		{
			currentLeg = 0;
		}
		
		float raceTime = RaceTimeLink.raceTime;
				
		int legCount = 0;

		// Without a tracked position there is no progress to compute yet.
		if (PRTArr.Count == 0)
			return;
		float firstTime = PRTArr[0].chron;

		if ( firstTime > raceTime)
		{
			currentRaceProgress = 0f;
			currentLegProgress = 0f;
			return;
		}

		for (int i = 0; i < markRoundTimes.marks.Length; i++)
		{
			if (raceTime > markRoundTimes.getMark(i))
			{
				legCount = i+1;
			}
		}
		
		currentLeg = legCount;
		
		// Before the first mark only the forward point is updated, measured toward mark 1 along
		// the wind.
		if (currentLeg == 0)
		{
			calculateFrontMarker(yachtRaceLink.getWindDirVector(), yachtRaceLink.getMarkPos(1));
			return;
		}

		Vector3 windVec = yachtRaceLink.getWindDirVector();
		Vector3 legPos = yachtRaceLink.getMarkPos(currentLeg);
		Vector3 prevLegPos = yachtRaceLink.getMarkPos(currentLeg-1);
		Vector3 legDir = (legPos - prevLegPos).normalized;

		// |cos| below 0.707 means the leg is more than 45° off the wind axis, a reach. Reaches are
		// measured along the leg; beats and runs are measured along the wind.
		bool useLeg = Mathf.Abs(Vector3.Dot(windVec, legDir)) < 0.707f;

		Vector3 progressVec = useLeg ? legDir : windVec;

		calculateFrontMarker(progressVec, legPos);

		currentLegDistToMark = UtilitiesCS.getProjPointOnVector(progressVec, legPos, forwardPosition).magnitude;
		currentLegDistToPrevMark = UtilitiesCS.getProjPointOnVector(progressVec, prevLegPos, forwardPosition).magnitude;
		float legLength = UtilitiesCS.getProjPointOnVector(progressVec, legPos, prevLegPos).magnitude;
		
		// A leg of 1000 with 250 left gives 0.75, so on leg 3 race progress is 2.75. Past the last
		// mark (legs+1) the leg progress is 0.
		currentLegProgress = (currentLeg == yachtRaceLink.legs+1)?0:Mathf.Clamp01(1f - currentLegDistToMark / (legLength));
		currentRaceProgress = (currentLeg-1) + currentLegProgress;
	}
	

	// Packages the Mark time from the data, will be helpful for penalisation
	public bool AddMarkByKey(byte key, int markNum, float markTime) {
		try
		{
			if (key != boatNum) {
				return false;
			} else {
				markRoundTimes.setMark(markNum, markTime);
				markRoundTimesCopy = this.markRoundTimes.marks;
			}
		}
		catch (System.Exception e)
		{
			Debug.Log ("Tried Marktime set: " + markNum + " Boat " + boatNum + " " + key + " time : " + markTime);
			Debug.Log (e);
			return false;
		}

		return true;
	}

	// Packages the Mark time from the data, will be helpful for penalisation
	public bool AddMarkByBIDandKey(int BID, int markNum, float markTime) {
		if (BID != key) {
			return false;
		} else {
			try
			{
				markRoundTimes.setMark(markNum, markTime);
				markRoundTimesCopy = this.markRoundTimes.marks;
			}
			catch (System.Exception e)
			{
				Debug.Log ("Tried Marktime set: " + markNum + " Boat " + boatNum + " " + key + " time : " + markTime);
				Debug.Log (e);
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// This overload matches boatNum; the two below match key.
	/// </summary>
	public bool AddPenaltyByKey(int key, int numPenal, float penalTime) {
		if (key != boatNum) {
			return false;
		} else {
			penalties.AddPenalty(new Penalty(numPenal, penalTime));
		}
		
		return true;
	}

	public bool AddPenaltyByKey(int key, int numPenal, float penalTime, int type) {
		if (key != this.key) {
			return false;
		} else 
		{
			penalties.AddPenalty(new Penalty(numPenal, penalTime, type));
		}
		
		return true;
	}

	public bool AddPenaltyByKey(int key, int numPenal, float penalTime, int type, float dist, float angle) {
		if (key != this.key) {
			return false;
		} else 
		{
			penalties.AddPenalty(new Penalty(numPenal, penalTime, type, dist, angle));
		}
		
		return true;
	}

	public float getBoatSpd() {
		return boatSpd;
	}

    /// <summary>
    /// Unknown units give 0.
    /// </summary>
    public float GetBoatSpeed(SpeedUnit unit)
    {
        switch (unit)
        {
            case SpeedUnit.KNOTS:
                return boatSpd * 1.944f;
            case SpeedUnit.KPH:
                return boatSpd * 3.60f;
            case SpeedUnit.MPS:
                return boatSpd;
            case SpeedUnit.MPH:
                return boatSpd * 2.23694f;
            default:
                return 0.0f;
        }
    }

	/// <summary>
	/// Curve position at race time plus the offset, expressed in this yacht's local space.
	/// </summary>
	public Vector3 getCurveStep(float thisOffset) {
		return transform.InverseTransformPoint(posCurves.getFlatPosition(yachtRaceLink.RaceTimeLink.raceTime + thisOffset));
	}

	public Vector3 getCurveStepModal(float thisOffset, float modal) {
		float shiftedTime = yachtRaceLink.RaceTimeLink.raceTime + thisOffset;
		// Snaps the time down to a multiple of modal: 107.3 with modal 5 gives 105. C# % keeps the
		// sign, so -7.3 gives -5. A modal of 0 gives NaN.
		shiftedTime -= shiftedTime%modal;
		return transform.InverseTransformPoint(posCurves.getFlatPosition(shiftedTime));
	}

	public float getCurveHeel(float thisOffset) {
		return getYachtHeel (yachtRaceLink.RaceTimeLink.raceTime + thisOffset);
	}

	public float getAltitudeModal(float thisOffset, float modal) {
		float shiftedTime = yachtRaceLink.RaceTimeLink.raceTime + thisOffset;
		shiftedTime -= shiftedTime%modal;
		return getAltitude(shiftedTime);
	}


	public bool getWakeVisibleModal(float thisOffset, float modal, bool bIsLeft) {
		float shiftedTime = yachtRaceLink.RaceTimeLink.raceTime + thisOffset;
		shiftedTime -= shiftedTime%modal;
		// getFoilDown takes an offset, so the snapped absolute time is turned back into one.
		return getFoilDown (shiftedTime - yachtRaceLink.RaceTimeLink.raceTime, bIsLeft, getFlyingAtTime(shiftedTime));
	}

    /// <summary>
    /// thisTime is an offset from race time, not an absolute time.
    /// </summary>
    public bool getFoilDown(float thisTime, bool bIsLeft, bool bIsFlying)
    {
        thisTime = yachtRaceLink.RaceTimeLink.raceTime + thisTime;

        bool returnBool = true;

        float windThreshold = 15f; // degrees
        float rot = posCurves.getRotation(thisTime); // here thisTime allows the wingFoil to time offset
        float ang = yachtRaceLink.getAngleToWindAtTime(thisTime, rot);

        if (ang > 0f && ang < 180f)
        {
            returnBool = bIsLeft;
        }
        else
        {
            returnBool = !bIsLeft;
        }

        if (ang > (360f - windThreshold) || ang < windThreshold || ang > (180f - windThreshold) && ang < (180f + windThreshold) || !bIsFlying)
        {
            returnBool = true;
        }

        return returnBool;
    }

	/// <summary>
	/// Same rule using the transform's current heading and flying state at currentTime.
	/// </summary>
	public bool getFoilDownNow(bool bIsLeft)
	{
		bool returnBool = true;

		float windThreshold = 15f; // degrees
		float ang = yachtRaceLink.getAngleToWind(transformLink.eulerAngles.y);

		if (ang > 0f && ang < 180f)
		{
			returnBool = bIsLeft;
		}
		else
		{
			returnBool = !bIsLeft;
		}
		
		if (ang > (360f-windThreshold) || ang < windThreshold || ang > (180f-windThreshold) && ang < (180f+windThreshold) || !getFlying())
		{
			returnBool = true;
		}
		
		return returnBool;
	}

	/// <summary>
	/// Synthetic-heel mode has no height data and returns 0.
	/// </summary>
	public float getAltitude(float time) {
		if (calculateHeel)
			return 0.0f;
		return posCurves.getAdditionalHeight (time);
	}


	public float getCurveHeelModal(float thisOffset, float modal) {
		float shiftedTime = yachtRaceLink.RaceTimeLink.raceTime + thisOffset;
		shiftedTime -= shiftedTime%modal;
		return getYachtHeel(shiftedTime);
	}
		
	/// <summary>
	/// Synthetic heel is sin(angle to wind)×-15°: 90° gives -15 and 270° gives +15. The 180° added
	/// matches the heading offset used in curveInterpolate.
	/// </summary>
	public float getYachtHeel(float time) {
		if (calculateHeel) {
			float yachtRot = posCurves.getRotation(time) + 180f;
			float angleOfWind = yachtRaceLink.getAngleToWind(yachtRot);
			float yachtRollByWind = Mathf.Sin(angleOfWind * Mathf.Deg2Rad);
			float heelMax = 15f;
			return yachtRollByWind * -heelMax;
		} else {
			return posCurves.getHeelAngle(time);
		}
	}

	public float getRaceTime() {
		if(yachtRaceLink != null) {
			return yachtRaceLink.RaceTimeLink.raceTime;
		} else {
			return 0;
		}
	}

	public bool getFlying() {
		return posCurves.getFlying(currentTime);
	}

	public bool getFlyingAtTime(float thisTime) {
		return posCurves.getFlying(thisTime);
	}

	public bool getFlyingAtOffset(float thisTime) {
		return posCurves.getFlying(yachtRaceLink.RaceTimeLink.raceTime + thisTime);
	}

	public float getFlyPercentage() {
		return posCurves.getFlyPercentage(currentTime);
	}


	/// <summary>
	/// Does nothing until posCurves has valid data. After a timeout the boat is still positioned
	/// this frame.
	/// </summary>
	public void curveInterpolate() {		

		if (!posCurves.bDataValid())
			return;

		currentTime = yachtRaceLink.RaceTimeLink.raceTime;

		
		if (posCurves.bShouldTimeOut(yachtTimeout, currentTime))
		{
			invalidated = true;
			if (has3DLabel){
				Destroy (boatLabel);
			}
			yachtRaceLink.signalRemoveYacht();
		}

		// The unclamped index goes to getSailID; sampleIndex keeps the clamped copy for PRTArr
		// reads.
		int index = posCurves.getIndex(currentTime);
		sampleIndex = Mathf.Clamp(index, 0, PRTArr.Count-1);
		transformLink.position = posCurves.getFlatPosition(currentTime);

		boatSpd = posCurves.getCurveSpeed(currentTime);
		float heelAngle = 0.0f;

        float rotation = posCurves.getRotation(currentTime);
        // A NaN rotation keeps the previous heading.
        if (!float.IsNaN(rotation))
        {
            transformLink.eulerAngles = Vector3.up * (180 + rotation);
        }

		if (calculateHeel)
		{
			heelAngle = Mathf.Sin(windAngle * Mathf.Deg2Rad);
			float heelMax = 15f;
			yachtActor.yachtRotations (heelAngle * -heelMax, 0.0f);
		}
		else
		{
			heelAngle = posCurves.getHeelAngle(currentTime);
			yachtActor.yachtRotations (-heelAngle, posCurves.getPitchAngle(currentTime));
		}
		
		byte sailNum =  posCurves.getSailID(index);
		foreach (reciever_Sail rs in sailCallItems) 
		{
			rs.Sail(sailNum);
		}

		float extraHeight =  posCurves.getAdditionalHeight(currentTime);


		if(yachtActor is CatamaranAttitude)
		{
			(yachtActor as CatamaranAttitude).instructedFoiling (extraHeight);
        }

		for (int c = 0; c < catWakes.Length; c++)
        {
			catWakes[c].instructedFoiling (extraHeight);
		}

		for (int c = 0; c < daggerBoards.Length; c++)
		{
			daggerBoards[c].instructedYachtRoll(-heelAngle);
			daggerBoards[c].windAngleControl(windAngle, getFlying());
		}
	}
		
	// Track mesh
	void createTrajMesh() {
		trajMesh = new Mesh (); 
		trajMesh.vertices = new Vector3[] { new Vector3(1, 0, 1),
											new Vector3(1, 0, -1),
											new Vector3(-1, 0, -1),
											new Vector3(-1, 0, 1)};
		trajMesh.uv = new Vector2[] { new Vector2(0, 0), 
									  new Vector2(1, 0), 
									  new Vector2(1, 1), 
									  new Vector2(0, 1)};
		trajMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		trajMesh.RecalculateNormals();
	}

	void updateTrajMesh(float w) {
		trajMesh.vertices = new Vector3[] { new Vector3(w, 0, w),
											new Vector3(w, 0, -w),
											new Vector3(-w, 0, -w),
											new Vector3(-w, 0, w)};
	}
	
	Vector3[] circle2;
	Vector3[] circle3;
	/// <summary>
	/// Builds pntCount+1 points so the last repeats the first and closes the loop. circle3 is 0.25
	/// wider, giving the band for type 1. Eight points step by 45°.
	/// </summary>
	void setCircle(int pntCount, float rad) {
		circle2 = new Vector3[pntCount + 1];
		circle3 = new Vector3[pntCount + 1];
		float angleStep = (360.0f / pntCount) * Mathf.PI / 180.0f;
		for(int i = 0; i <= pntCount; i++) 
		{
			circle2[i] = new Vector3(rad  * Mathf.Sin(i * angleStep), 0, rad * Mathf.Cos(i * angleStep));
			circle3[i] = new Vector3((rad + 0.25f) * Mathf.Sin(i * angleStep), 0, (rad + 0.25f) * Mathf.Cos(i * angleStep));
		}
	}
	
	
	/// <summary>
	/// Skipped when a boatTrail exists. Type 0 emits vertex pairs, fitting GL.LINES, and type 1
	/// emits four per segment, fitting GL.QUADS, inside the caller's GL.Begin. Sample 0 is never
	/// drawn, since the loop stops at index 0.
	/// </summary>
	public void drawTrajectoryMarks(int type) {

		if(boatTrail)
        {
			return;
        }

		colour.a = 0.9f;

		GL.Color(colour);

		int drawIndex = sampleIndex;
		float tot = PRTArr[sampleIndex].chron; 
			
		float lastT = tot;

		// Walks backward from sampleIndex until trajHist seconds of track are covered. Only every 8th
		// sample is drawn, except in race format 1 or forced fleet racing, where every sample is
		// drawn.
		for (float maxT = lastT - trajHist; (drawIndex > 0 && lastT > maxT); drawIndex--) 
		{
			if (drawIndex%8 == 0 || yachtRaceLink.raceFormat == YachtRace.MATCH_RACING || StateController.forceLVFleetRacing)
			{
				PosRotTime curPrt = PRTArr[drawIndex]; 
				Vector3 position = curPrt.pos3();
				lastT = curPrt.chron;

				// Older marks fade: with trajHist 300, a sample 150 s old gets alpha 0.5, capped
				// at 0.9. lastT changes only on drawn samples, so the stop test uses the last
				// drawn time.
				colour.a = Mathf.Clamp(1 - ((tot - lastT) / trajHist), 0, 0.9f);
				GL.Color(colour);

				if (type == 0) 
				{
					for (int p = 0; p < circle2.Length - 1; p++) {
						GL.Vertex(circle2[p] + position);
						GL.Vertex(circle2[p + 1] + position);
					}
				}

				
				if (type == 1) 
				{             
					for (int p = 0; p < circle2.Length - 1; p++) 
					{
						GL.Vertex(circle2[p] + position);
						GL.Vertex(circle3[p] + position);
						GL.Vertex(circle3[p + 1] + position);
						GL.Vertex(circle2[p + 1] + position);
					}
				}
				 
			}
		}
		
	}




	public void drawTrajMarks() {

		// Marks grow with camera height: at y=1000 the half-width is 3, never below 1.
		float camScale = Mathf.Max(1, 1 + (camTrans.position.y * 0.002f));
		updateTrajMesh(camScale);

		// Holding T hides these marks. The walk covers a fixed 300 s, every 8th sample, drawn 0.2
		// above the water on layer 1.
		if (!Input.GetKey(KeyCode.T))
		{
			int drawIndex = sampleIndex;
			for (float maxT = PRTArr[sampleIndex].chron; (drawIndex > 0 && PRTArr[drawIndex].chron > maxT - 300f); drawIndex--) 
			{
				if (drawIndex%8 == 0) 
				{
					PosRotTime curPrt = PRTArr[drawIndex]; 
			
					Graphics.DrawMesh(trajMesh, new Vector3(curPrt.positionX, 0.2f, curPrt.positionY), Quaternion.identity, trajMat, 1, cam);
				}
			}	
		}
	}

	
	/// <summary>
	/// Order matters: penalty flags first, then curveInterpolate moves the boat, then
	/// calculateProgress reads the new position.
	/// </summary>
	void Update()
	{
		if (!yachtRaceLink)
			return;
		windAngle = yachtRaceLink.getAngleToWind (transformLink.eulerAngles.y);

		if(addPenalty || clearPenalty)
        {
			if(addPenalty)
            {
				addPenalty = false;
				AddPenaltyByKey(key, 1, yachtRaceLink.RaceTimeLink.raceTime, 0);
            }
			if(clearPenalty)
            {
				clearPenalty = false;
				AddPenaltyByKey(key, 0, yachtRaceLink.RaceTimeLink.raceTime, 0);
            }
        }

		if (penalties.Count > 0) 
		{
			int openPen = penalties.GetCountAtTimeLV(RaceTimeLink.raceTime);
			if (openPen != -1 && texContr != null)  
			{

			}
		}
			
		
		curveInterpolate();
		calculateProgress();
	}
	
}
