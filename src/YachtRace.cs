/*
 * Holds the live state of one yacht race and answers geometry, timing and ordering questions about
 * it for the rest of the program. Incoming data arrives through the Add… and Update… methods,
 * often from a packet processor, and creates or updates yacht, buoy and wind-point objects
 * parented under this object. Each frame, Update advances wind and boundary to the race time held
 * by the attached TimeController. It then re-derives the current leg, re-sorts the yacht list into
 * race order and recomputes leg progress. Many queries read yachts[0] and yachts[1] and so depend
 * on that sort having run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;

public class YachtRace : MonoBehaviour {

	public static int TP52 = 1;
	public static int GP42 = 2;


	public bool bRemoveYachts = false;
	
	public TimeController RaceTimeLink;

	public GameObject prefab;

	public GameObject[] MIROVIAPrefab;

	public int ID;

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	private const int two23 = 8388608;
	
	public float courseAngle = 180.0f;

	private int windI=1;

	public const int UDEFSTAT = 0;
	public const int NORMSTAT = 1;
	public const int POSTSTAT = 2;
	public const int ABANSTAT = 3;
	public const int UNRELADV = 4;
	/// <summary>
	/// Holds one of the status codes above; UpdateRaceInformation stores incoming status bytes here
	/// directly, except 5, which becomes NORMSTAT.
	/// </summary>
	public int raceStatus = UDEFSTAT;

	public const int FLEET_RACING = 0;
	public const int MATCH_RACING = 1;
	
	public int raceFormat = MATCH_RACING;

	public bool speedTrials = false;

	public bool altMCPacketFormat = true;
	public int raceClass = 1;
	public const int MIROVIA=2;

	/// <summary>
	/// Reordered in place every frame by sortBoatOrder, so index 0 is the leader and index-based
	/// queries read race order, not arrival order.
	/// </summary>
	public List<YachtWrapper> yachts  = new List<YachtWrapper>();
	private List<BuoyWrapper> buoys = new List<BuoyWrapper>();
	/// <summary>
	/// Read only by the local wind fallback in updateWind; when a WindManager is present that path
	/// is not used.
	/// </summary>
	private List<WindData> winds = new List<WindData>();

	private List<WindPointWrapper> windPoints = new List<WindPointWrapper> ();

	public List<FreeLabelWrapper> freeLabels = new List<FreeLabelWrapper>();

	private AdvLineStates advLineStates = new AdvLineStates();
	
	public WindManager windManager;

	public float currentTargetWind = 180.0f;
	private float currentTargetWindSpeed = 10.0f;
	private Vector3 currentTargetWindDir = Vector3.zero;
	private Vector3 currentTargetWindPerp = Vector3.zero;
	public Vector3 currentLegVec = Vector3.forward;
	public Vector3 currentLegFullVec = Vector3.forward;

	public int currentLeg = 0;
	private float currentLegProgress = 0;
	private float currentLegDist = 0;
	private float currentLegLastDist = 0;
	public float maxCurrentMarkTime = 0;

	public int legs = 0;

	/// <summary>
	/// Static, so it counts yachts instantiated by every YachtRace instance together.
	/// </summary>
	private static int numYachts=0;

	public bool debugMode = false;

	private bool islandRace = false;

	private bool yachtsToRemove=false;

	/// <summary>
	/// Parallel to messageSizes: entry i of one goes with entry i of the other.
	/// </summary>
	public string[] messages = new string[]{string.Empty,string.Empty,string.Empty};
	public int[] messageSizes = new int[]{6,8,10};

	public TextureController texContr;

	private Vector3 blueBoatPos = new Vector3(0f,0f,0f),
					yellowBoatPos = new Vector3(0f,0f,0f);

	/// <summary>
	/// Index 0 is fixed to "regatta" by setKey, index 1 is the race header and index 2 the legend;
	/// all three are filled by setKey, lookupTitles or pushTitles.
	/// </summary>
	private string[] infoTitles = new []{string.Empty, string.Empty, string.Empty};
	/// <summary>
	/// Stored as [day, race, flight]; fleet racing uses [1, 1, flight]. WriteOutBinary reads index
	/// 2 for the file name.
	/// </summary>
	private int[] raceDayFlightNumber = new int[]{-1,-1,-1};

	public float approxLegTime = 600;

	public bool leaderboardNumbering = false;

	/// <summary>
	/// Cleared by setKey for non-fleet keys of 1000 or more; it gates the 5-second speed-label
	/// rotation in Update.
	/// </summary>
	private bool cycleLabels = true; 

	public string alternativeMode = string.Empty;

	public Texture2D whitePixel;

	public Dictionary<int, MediaInfo> mediaItems = new Dictionary<int, MediaInfo>();

	public float boatDataFrequency = 0.5f;

	public float SpeedTrialTime;
	public bool SpeedTrialClockVisible;

	private Vector2 MCOffset = new Vector2(5.33f, 43.25f);
	private float DEG2MET = 111194.695f;

	public PacketProcessor PackProcr {
		get { return packProcr; }
		set { packProcr = value; }
	}
	private PacketProcessor packProcr;

	public PacketProcessor WriteOutPackProcr {
		get { return writeOutPackProcr; }
		set { writeOutPackProcr = value; }
	}
	private PacketProcessor writeOutPackProcr;

		public CourseBoundary courseBdy = null;
		public Material courseBdyMat;

		public StateController stateLink;

		public bool AllowDistanceMeasure { get; set; }
		
		public int RaceStatus {
			get { return raceStatus; }
			set { raceStatus = value; }
		}

		public float MaxCurrentMarkTime{
				get {
						return maxCurrentMarkTime;
				}
		}

		public List<YachtWrapper> Yachts {
				get {
						return this.yachts;
				}
		}

		/// <summary>
		/// Matches on the team number and returns that yacht's label, or the literal text "null"
		/// when no yacht has that team.
		/// </summary>
		public string GetYachtID(int yachtEntry){
				foreach (YachtWrapper y in yachts)
						if (y.contr.team == yachtEntry) {
								return y.contr.teamLabel;
						}
				return "null";
		}

		public List<FreeLabelWrapper> FreeLabels {
				get { return freeLabels; }
		}

		public List<BuoyWrapper> Buoys {
				get { return this.buoys; }
		}

		public WindManager WindMgr {
				get {
						return windManager;
				}
		}

		public CourseBoundary Boundary {
				get {
						return courseBdy;
				}
		}

		private int spdLabCycleIdx = 0;
		float lastTime = 0.0f;

		/// <summary>
		/// Decodes the numeric race key into format, class, titles and day/race/flight numbers.
		/// Fleet example: key 123 gives flight 12 and class 3. Match example: key 1234 gives race
		/// 4, regatta 123, day 1, flight 23. Keys above 50000 are only divided by 10 and looked up
		/// as a regatta. The texture bank must exist before this runs, because the prefab is read
		/// from it.
		/// </summary>
		public void setKey(int key){
				this.ID = key;
				// Keys above 10000 enable distance measuring, so every key over 50000 has it on.
				this.AllowDistanceMeasure = (this.ID > 10000);
				//Now set the texture controller:
				GameObject textureBank = GameObject.Find(StateController.textureBankTag);
				// Tries the tag string as an object name first and falls back to a tag search.
				if (!textureBank)
						textureBank = GameObject.FindWithTag(StateController.textureBankTag);
				texContr = textureBank.GetComponent<TextureController>();
				prefab = texContr.prefab;

				if (StateController.forceFleetRacing)
						raceFormat = FLEET_RACING;
				else
						raceFormat = MATCH_RACING;

				int regNum = 0;
				int raceNum = 0;
				int dayNum = 0;
				int flightNum = 0;

				infoTitles [0] = "regatta";
				// The LV flag sends a forced fleet race down the match-key branch, where titles
				// come from lookupTitles.
				if (raceFormat == FLEET_RACING && !StateController.forceLVFleetRacing) {
						flightNum = key / 10;
						raceDayFlightNumber = new []{1, 1, flightNum};
						raceClass = key % 10;

						if (flightNum == 0)
								infoTitles [1] = "Practice Race";
						else
								infoTitles [1] = ("Race " + flightNum);
						infoTitles [2] = string.Empty;
				}
		
				else {
						if (key > 50000) { //Matchraces
								regNum = key / 10;
								lookupTitles(regNum);

								if (regNum == 5206 || regNum == 5221 || regNum == 5222)
									islandRace = true;

						}
						else {
								
								// Integer division: keys 0–999 keep label cycling on, and 1000 and
								// above turn it off.
								cycleLabels = key / 1000 == 0;

								raceNum = key % 10;
								regNum = key / 10;
								dayNum = regNum / 100;
								flightNum = regNum % 100;
								raceDayFlightNumber = new int[]{dayNum,raceNum, flightNum};

								infoTitles [1] = "Race " + flightNum;
								infoTitles [2] = string.Empty;
								// The lookup runs after the default "Race n" title is set, so a
								// matching config line overrides it and a miss leaves it in place.
								lookupTitles(key / 10); //check by key here
						}
				}

				if (StateController.Instance.bRunningSlave)
						nativeProxy.Instance.sendRaceName(infoTitles[1] + ";" + infoTitles[2]);
				
		}

		public void pushTitles(string header, string legend){
				this.infoTitles[1] = header;
				this.infoTitles[2] = legend;
		}

	/// <summary>
	/// Scans newline-separated lines of semicolon-separated fields. A line matches when field 0
	/// equals the key as text and it has at least four fields. Example:
	/// "5206;x;Header;Legend;speed_trials" sets titles 1 and 2 to Header and Legend and turns on
	/// speed trials. Returns true on the first match and false if no line matches.
	/// </summary>
	private bool lookupTitles(int key){

		Debug.Log("MatchInfoTitles Lookup Key" + key);
		// A non-empty index string on the texture controller takes precedence over the
		// configuration's match titles.
		var configIndex = (texContr.infoTitlesIndexString.Length>0) ? texContr.infoTitlesIndexString.Split('\n') : StateController.Instance.configLink.GetMatchInfoTitles().Split('\n');
		foreach (string indexEntry in configIndex) {
			string[] curLine = indexEntry.Split(';');
			if (curLine [0].Equals(key+"") && curLine.Length >= 4)
			{
				Debug.Log(curLine [0] + ";" + curLine [1] + ";" + curLine [2] + ";" + curLine [3]);
				infoTitles[1] = curLine[2];
				infoTitles[2] = curLine[3];
				if (curLine.Length > 4){
					alternativeMode = curLine[4];
					if (alternativeMode == "speed_trials")
						speedTrials = true;
				}
				return true;
			}
			
		}
			return false;
	}

	public string[] InfoTitles
	{
		get{
			return infoTitles;}
	}

	public bool isIslandRace(){
		return islandRace;
	}

	/// <summary>
	/// Measures legs between marks 0 through 4 and passes the same teamNames and speeds arrays to
	/// every yacht's PrintStats. Whatever those calls store there accumulates across all yachts.
	/// The output then reads index 4 as the overall entry and indices 0–3 as the per-mark entries.
	/// </summary>
	public void PrintStats()
	{
		float[] legLengths = new float[4];
		float[] speeds = new float[5];
		string[] teamNames = new string[5]{"","","","",""};

		string output = "Race Stats "+ infoTitles[1] + "\n";

		for(int j = 0; j < 4; j++)
		{
			legLengths[j] = Vector3.Distance(getMarkPos(j),getMarkPos(j+1));
		}

		foreach(YachtWrapper y in yachts)
		{
			output+=y.contr.PrintStats(legLengths, teamNames, speeds);
		}

		output += "\nMax Overall Avg speed for any leg:\n";
		output += "Team: " + teamNames[4] + " Speed: " + speeds[4] + "\n";
		
		output += "Max Avg Spds:\n\n";
		
		for(int mark = 0; mark < 4; mark++)
		{
			output +=  "Team: " + teamNames[mark] + " Mark: " + (mark+1) + " Speed: " + speeds[mark] + "\n";
		}

		Debug.Log(output);
	}
	
	public void WriteOutBinary(string folder, bool reduce)
	{
		writeOutPackProcr.Reduce = reduce;
		writeOutPackProcr.WriteBinary (this, FileLoadManager.Instance.FormDownLoadFileString(folder, "RID_" + ID +"_Race"+ raceDayFlightNumber[2] + "_"+RaceTimeLink.raceStartDateAndTime.ToString("dd-MM-yy_HH-mm")+".bin",false).Replace("file://",string.Empty));
		string racelistTemp = FileLoadManager.Instance.FormDownLoadFileString(folder, "RacesListTemp.dat",false).Replace("file://",string.Empty);
		
		// The append flag is true, so each call adds another block rather than replacing the list.
		using (StreamWriter sw = new StreamWriter(racelistTemp, true)) {
			sw.WriteLine("DataFile" + "\t= " + ("RID_" + ID +"_Race"+ raceDayFlightNumber[2]  + "_"+RaceTimeLink.raceStartDateAndTime.ToString("dd-MM-yy_HH-mm")+".bin"), false);
			sw.WriteLine("Race" + "\t\t= " + (""));
			sw.WriteLine("RaceNameA" + "\t= " + (""));
			sw.WriteLine("RaceNameB" + "\t= " + (""));
			sw.WriteLine("RaceInfoA" + "\t= " + (""));
			sw.WriteLine("RaceInfoB" + "\t= " + (""));
			sw.WriteLine("RaceInfoC" + "\t= " + (""));
			DateTime dt = RaceTimeLink.raceStartDateAndTime;
			sw.WriteLine("Date" + "\t\t= " + dt.ToString("MMMM dd"));
			sw.WriteLine("DayOfWeek" + "\t= " + dt.ToString("dddd"));
			sw.WriteLine("Time" + "\t\t= " + dt.ToString("HH:mm"));
			sw.WriteLine("Y1" + "\t\t= " + ("0\n"));
		}
	}

	public int[] RaceDayFlightNumber{
		get
		{
			return raceDayFlightNumber;
		}

	}

	public string[] getMessages(){
		return messages;
	}
	
	public int[] getMessageSizes(){
		return messageSizes;
	}

	public int getStatus(){
		return this.raceStatus;
	}

	public Vector3 getBlueBoatPos(){
		return blueBoatPos;
	}

	public Vector3 getYellowBoatPos(){
		return yellowBoatPos;
	}


	public void signalRemoveYacht(){
		yachtsToRemove=true;
	}
	/// <summary>
	/// Removes only the first yacht reporting itself invalid, destroys its GameObject and resets
	/// the main camera's view to -1. Other invalid yachts stay until the next signal.
	/// </summary>
	private void removeYacht(){
		for(int i = 0; i < yachts.Count; i++)
		{
			YachtWrapper y = yachts[i];
			
			if(y.contr.isInvalid())
			{
				yachts.RemoveAt(i);
				Destroy(y.trans.gameObject);
			Camera.main.GetComponent<MouseOrbitZoom>().setView(-1);
				return;
			}
		}
	}

	public int getAdvLineState(){
		return advLineStates.getState(RaceTimeLink.raceTime);
	}

	/// <summary>
	/// The current leg is the highest leg any yacht has reached. Two overrides apply under normal
	/// status: before the start it is forced to 0, and after the start it is bumped to 1 while no
	/// yacht has left leg 0.
	/// </summary>
	public void setCurrentLeg(){
		int maxLeg=0;
		foreach (YachtWrapper y in yachts){
			int curLeg = y.contr.getCurrentLeg();
			if (curLeg > maxLeg)
				maxLeg = curLeg;
		}
		if (raceStatus == YachtRace.NORMSTAT && RaceTimeLink.getRaceElapsedTime() < 0.0f)
						currentLeg = 0;
		else if (maxLeg==0 && raceStatus == YachtRace.NORMSTAT && RaceTimeLink.getRaceElapsedTime() > 0.0f)
			currentLeg = 1;
		else
			currentLeg = maxLeg;

	}

	public int getCurrentLeg(){
		return this.currentLeg;
	}

	void Awake () {
		RaceTimeLink = GetComponent<TimeController> ();
		stateLink = GameObject.FindWithTag ("Engine").GetComponent<StateController> ();
	}

	private int groupNumber = 7;
	/// <summary>
	/// Splits the yachts into groups and shows speed labels only for the group matching the cycle
	/// index. Example: 10 yachts give groups of floor(10/3)+1 = 4, covering indices 0–3, 4–7 and
	/// 8–9. The index then runs 0, 1, 2 and resets when 3×4 = 12 exceeds 10. Fewer than 14 yachts
	/// use count/3 + 1, 14–20 use count/3, and larger fleets use groups of seven.
	/// </summary>
	private void cycleSpdLabVis(){
		if(yachts.Count<14){
			groupNumber = Mathf.FloorToInt(yachts.Count/3f)+1;
		}
		else if(yachts.Count<21){
			groupNumber = Mathf.FloorToInt(yachts.Count/3f);
		}else{
			groupNumber = 7;
		}
		for(int i = 0; i<yachts.Count; i++){
			int groupNum = Mathf.FloorToInt(i/(float)groupNumber);
			yachts[i].contr.spdLabVis = (groupNum==spdLabCycleIdx);
		}

		spdLabCycleIdx++;
		if(spdLabCycleIdx*groupNumber>yachts.Count)
			spdLabCycleIdx = 0;

	}
	
	// Update is called once per frame
	void Update () {

		// Keeps the camera manager active in the 20 seconds around the start and near the end of
		// each leg.
		if (RaceTimeLink.getRaceElapsedTime () > -10.0f && RaceTimeLink.getRaceElapsedTime () < 10.0f)
						CameraManager.Instance.pingCamera ();
		if (currentLegProgress > 0.98f )
						CameraManager.Instance.pingCamera ();

		// Removal needs both the signal and the inspector switch; the signal is cleared only when
		// removal actually runs.
		if (yachtsToRemove && bRemoveYachts)
		{
			removeYacht();
			yachtsToRemove = false;
		}

		// A WindManager, once created by AddWindData, replaces the local interpolation path
		// entirely.
		if (windManager)
			windManager.PromptedUpdate(RaceTimeLink.raceTime);
			else
			updateWind ();
		updateBlueYellowPosn();
		if (courseBdy)
			courseBdy.PromptedUpdate(RaceTimeLink.raceTime);

		// The order matters. The leg is set first, then the sort puts the leader at index 0 for
		// calculateLegProgress. The mark-time maximum reads the leg just set. The single-yacht
		// branch below repeats the same steps.
		if(yachts.Count>1 && buoys.Count>1)
		{

			setCurrentLeg();
			sortBoatOrder();
			calculateLegProgress();
			calculateMaxCurrentMarkTime();
			try{
                // Before the start the vector points from mark 0 to mark 1. After the finish (leg
                // > legs) it reuses the last leg. Example: with legs = 5 and currentLeg = 6 it is
                // mark 5 minus mark 4. Any exception leaves the previous frame's vectors in place.
                if (currentLeg == 0)
                    currentLegVec = (getMarkPos(1) - getMarkPos(0));
                else if(currentLeg > legs)
                    currentLegVec = (getMarkPos(currentLeg-1) - getMarkPos(currentLeg-2));
                else
				    currentLegVec = (getMarkPos(currentLeg) - getMarkPos(currentLeg-1));
				// The full vector keeps the leg length; only currentLegVec is normalized to a unit
				// direction.
				currentLegFullVec = currentLegVec;
				currentLegVec.Normalize ();
			}catch(Exception e){}
		}
		else if(yachts.Count==1 && buoys.Count>1)
		{
			
			setCurrentLeg();
			sortBoatOrder();
			calculateLegProgress();
			calculateMaxCurrentMarkTime();
			try{
				if (currentLeg == 0)
					currentLegVec = (getMarkPos(1) - getMarkPos(0));
				else if(currentLeg > legs)
					currentLegVec = (getMarkPos(currentLeg-1) - getMarkPos(currentLeg-2));
				else
					currentLegVec = (getMarkPos(currentLeg) - getMarkPos(currentLeg-1));
				currentLegFullVec = currentLegVec;
				currentLegVec.Normalize ();
			}catch(Exception e){}
		}

		if(raceFormat == FLEET_RACING && cycleLabels){
					// Uses real time, so the label rotation keeps its 5-second pace whatever the
					// race playback speed.
					float sinceLastCycle = Time.realtimeSinceStartup - lastTime;

					if (sinceLastCycle > 5.0) {
							cycleSpdLabVis();
							lastTime = Time.realtimeSinceStartup;
					}
		}

	}

	/// <summary>
	/// Finds the latest rounding time of the last mark passed (currentLeg - 1) over all yachts.
	/// Values of 100000 or more are excluded, the same value that getMarkDelta treats as having no
	/// time. Starting from 0 means negative times never count, and the result stays 0 if nobody has
	/// a time.
	/// </summary>
	protected void calculateMaxCurrentMarkTime()
	{
		maxCurrentMarkTime = 0;
		foreach(YachtWrapper y in yachts)
		{
			if( y.contr.getMarkTime(currentLeg-1) > maxCurrentMarkTime 
			    && y.contr.getMarkTime(currentLeg-1) < 100000)
				maxCurrentMarkTime = y.contr.getMarkTime(currentLeg-1);

		}
	}

		/// <summary>
		/// Status 4 (UNRELADV) and any status code not listed fall to "Awaiting Data"; normal
		/// status shows nothing until the race clock turns positive.
		/// </summary>
		public string ElapsedTimeStr{
		get{
				float currentTime = RaceTimeLink.getRaceElapsedTime();
				string returnString = string.Empty;
				switch (raceStatus) {
				case NORMSTAT:
					if (currentTime>0f)
						returnString = raceElTimeToStr(currentTime);
					break;
				case POSTSTAT:
					returnString = "Postponed";
					break;
				case ABANSTAT:
					returnString = "Abandoned";
					break;
				case UDEFSTAT:
					returnString = string.Empty;
					break;
				default:
					returnString = "Awaiting Data";				
					break;
				}
				
				return returnString;
			}
		}

	/// <summary>
	/// The sign is dropped and hours appear only when non-zero. Example: 3725 s gives 1 h, 2 min, 5
	/// s and "1:02:05"; 125 s gives "02:05".
	/// </summary>
	public string raceElTimeToStr(float time){
		float tempTime=time;
		if (time < 0) {
			tempTime = -time;
		}
		int Hours = Mathf.FloorToInt (tempTime / 3600.0f);
		int Mins = Mathf.FloorToInt (tempTime % 3600.0f / 60.0f);
		int Secs = Mathf.FloorToInt (tempTime % 3600.0f % 60.0f);
		string timeString = Hours > 0 ? string.Format ("{0:0}", Hours) + ":" : string.Empty;
		timeString += string.Format ("{0:00}:{1:00}", Mins, Secs);
		return timeString;
	}

		/// <summary>
		/// Returns a sorted copy without touching yachts. Boats that can be placed come first, in
		/// order of their rounding time at mark currentLeg - 1. Unplaceable boats follow in
		/// boat-number order.
		/// </summary>
		public YachtWrapper[] sortMarkRoundingOrder()
		{
			List<YachtWrapper> ys = new List<YachtWrapper>(yachts);
			Comparison<YachtWrapper> ctn = 
				delegate(YachtWrapper y1, YachtWrapper y2) 
			{
				if(!y1.contr.bCanPlace && y2.contr.bCanPlace) return 1;
				else if (!y1.contr.bCanPlace && !y2.contr.bCanPlace)
				{
					return (y1.contr.boatNum.CompareTo(y2.contr.boatNum));
				}
				else if(y1.contr.bCanPlace && !y2.contr.bCanPlace) return -1;
				return (y1.contr.getMarkTime(currentLeg-1)).CompareTo(y2.contr.getMarkTime(currentLeg-1));
			};
		
			ys.Sort(ctn);
			return ys.ToArray();
		}


		/// <summary>
		/// Same ordering rules as sortMarkRoundingOrder, but placed boats are ranked by their
		/// minimum speed-trial time, lowest first.
		/// </summary>
		public YachtWrapper[] SortSpeedTrialOrder()
		{
				List<YachtWrapper> ys = new List<YachtWrapper>(yachts);
				Comparison<YachtWrapper> ctn = 
					delegate(YachtWrapper y1, YachtWrapper y2) 
				{
						if(!y1.contr.bCanPlace && y2.contr.bCanPlace) return 1;
						else if (!y1.contr.bCanPlace && !y2.contr.bCanPlace)
						{
								return (y1.contr.boatNum.CompareTo(y2.contr.boatNum));
						}
						else if(y1.contr.bCanPlace && !y2.contr.bCanPlace) return -1;
						return y1.contr.GetMinSpeedTrialTime().CompareTo(y2.contr.GetMinSpeedTrialTime());
				};
			
				ys.Sort(ctn);
				return ys.ToArray();
		}

		/// <summary>
		/// Sorts the shared list in place: placeable boats first, ordered by higher race progress,
		/// then smaller distance to the mark, then boat number. Unplaceable boats go last by boat
		/// number. The final boat-number tie-break gives equal boats a fixed order from frame to
		/// frame.
		/// </summary>
		private void sortBoatOrder() {

			Comparison<YachtWrapper> dv = 
				delegate(YachtWrapper y1, YachtWrapper y2) 
			{
				if(!y1.contr.bCanPlace && y2.contr.bCanPlace) return 1;
				else if (!y1.contr.bCanPlace && !y2.contr.bCanPlace)
				{
					return (y1.contr.boatNum.CompareTo(y2.contr.boatNum));
				}
				else if(y1.contr.bCanPlace && !y2.contr.bCanPlace) return -1;

				if(y2.contr.getRaceProgress().CompareTo(y1.contr.getRaceProgress()) == 0)
				{
						if (y1.contr.currentLegDistToMark.CompareTo(y2.contr.currentLegDistToMark) != 0)
								return (y1.contr.currentLegDistToMark.CompareTo(y2.contr.currentLegDistToMark));
						return (y1.contr.boatNum.CompareTo(y2.contr.boatNum));
				}
				return y2.contr.getRaceProgress().CompareTo(y1.contr.getRaceProgress());
			};
			
			yachts.Sort(dv);

		}


/// <summary>
/// Fallback wind model when no WindManager exists. With no samples it uses the course angle at 10,
/// and with one sample it holds that sample. Otherwise it interpolates linearly between the samples
/// around the race time. Example: samples at 60 s and 120 s with time 90 give remainder 0.5,
/// halfway between their angles and speeds.
/// </summary>
private void updateWind (){
	float newWind = 0.0f;
	float newWindSpeed = 90.0f;
	
	float time = 0.0f; 

		if (winds.Count == 0) {
				newWind = courseAngle;
				newWindSpeed = 10;
		} else if (winds.Count == 1) {
				newWind = winds[0].theta;
				newWindSpeed = winds[0].speed;
		} else {
				

				
				time = RaceTimeLink.raceTime;
				
				// windI persists between frames, so only a few steps are walked each call. The
				// upper bound Count-2 keeps windI+1 a valid index.
				while(windI < winds.Count-2 && time > winds [windI + 1].chron)
						windI++;
				while(windI > 0 && time < winds [windI].chron)
						windI--;
				float remainder = Mathf.Clamp (((time - winds [windI].chron) / (winds [windI + 1].chron - winds [windI].chron)), 0.0f, 1.0f);
				
				newWind = Mathf.Lerp (winds [windI].theta, winds [windI + 1].theta, remainder);
				newWindSpeed = Mathf.Lerp (winds [windI].speed, winds [windI + 1].speed, remainder);
		}
		// Using deltaTime as the lerp factor eases the displayed wind toward the target, covering
		// about 1/60 of the remaining gap per frame at 60 fps, instead of snapping.
		currentTargetWind = Mathf.LerpAngle (currentTargetWind, newWind, Time.deltaTime);
		currentTargetWindSpeed = Mathf.Lerp (currentTargetWindSpeed, newWindSpeed, Time.deltaTime);

		float rad = currentTargetWind * Mathf.PI / 180.0f;
		float radPerp = (currentTargetWind * Mathf.PI / 180.0f) + Mathf.PI / 2;
		
		// Sine on X and cosine on Z make 0° point along +Z and 90° along +X; the perpendicular is
		// the same formula rotated by a further 90°.
		currentTargetWindDir = new Vector3 (Mathf.Sin (rad), 0.0f, Mathf.Cos (rad));
		currentTargetWindPerp = new Vector3 (Mathf.Sin (radPerp), 0.0f, Mathf.Cos (radPerp));
	}

	/// <summary>
	/// Returns the angle of the last sample in list order whose time is before t. If the samples
	/// are in time order this is the most recent earlier sample; it is 0 when none precede t.
	/// </summary>
	public float GetWindAngleAtTime(float t){
		float returnAngle = 0.0f;
		for (int i=0; i<winds.Count; i++){
			if (t > winds[i].chron)
				returnAngle = winds[i].theta;
		}
		return returnAngle;
	}

		/// <summary>
		/// Projects each placeable boat onto vec and returns the projections with the largest and
		/// smallest dot product, in that order. The first boat seeds both ends through firstFlag.
		/// With no placeable boats both entries stay at the zero vector.
		/// </summary>
		public Vector3[] getWidestBoatsPosAlongVector(Vector3 vec)
		{
			Vector3[] returnedPos = new Vector3[]{Vector3.zero,Vector3.zero};
			float[] maxDists = new float[]{0.0f,0.0f};
			bool[] firstFlag = new bool[]{false, false};
			foreach(YachtWrapper y in yachts)
			{
				if (y.contr.bCanPlace){
					Vector3 proj = Vector3.Project(y.trans.position, vec);
					float dist = Vector3.Dot(vec, proj);
					
					if(dist > maxDists[0] || !firstFlag[0])
					{
						returnedPos[0] = proj;
						maxDists[0] = dist;
						firstFlag[0] = true;
					}
					if(dist < maxDists[1] || !firstFlag[1])
					{
						returnedPos[1] = proj;
						maxDists[1] = dist;
						firstFlag[1] = true;
					}
				}
			}
			return returnedPos;
		}

		public float getWindRot(){
				if (windManager)
						return windManager.WindAngle;
				else
						return currentTargetWind;
		}

		public float getWindRotAtTime(float thisTime){
			if (windManager)
				return windManager.GetWindAtTime(thisTime);
			else
				return currentTargetWind; 
		}

	/// <summary>
	/// Piecewise angle in degrees from the smoothed wind speed, continuous at the breaks. For
	/// example, speed 5 gives 48, speed 9 gives 40, speed 13 gives 36 and speed 19 gives 34.
	/// </summary>
	public float GetLayLinesAngle () {
		if (currentTargetWindSpeed < 9f) {
			return (40 + (9 - currentTargetWindSpeed) * 2);
		} else if (currentTargetWindSpeed < 13) {
			return (36 + (13 - currentTargetWindSpeed));
		}else{
			return (36 + (13 - currentTargetWindSpeed)/3);
		}
	}

	public float GetLayLinesAngleUW () {
		if (windManager)
			return windManager.LLAngleUW;
		// Doubles the degree value and converts it to radians; 40° becomes 80°, about 1.396 rad.
		return 2 * GetLayLinesAngle () * Mathf.PI / 180;
	}

	public float GetLayLinesAngleDW () {
		if (windManager)
			return windManager.LLAngleDW;
		// Scales the degree value by 1.3 before converting; 40° becomes 52°, about 0.908 rad.
		return 1.3f  * GetLayLinesAngle () * Mathf.PI / 180;
	}

	public Vector3 getWindDirVector () {
		if (windManager)
			return windManager.WindDir;
		return currentTargetWindDir;
	}

	public Vector3 getWindPerpVector () {
		if (windManager)
			return windManager.WindPerp;
		return currentTargetWindPerp;
	}

	/// <summary>
	/// After the finish the target is held at the finish mark (ID legs) instead of a mark ID past
	/// the end.
	/// </summary>
	public Vector3 getTargetMarkPos(){
		if(currentLeg>legs)
		{
			return getMarkPos(legs);
		}
		return getMarkPos(currentLeg);
	}

	public Vector3 getPrevMarkPos(){
		if(currentLeg>legs)
		{
			return getMarkPos(legs-1);
		}
		// With currentLeg 0 this looks up mark ID -1, which gives the zero vector unless a buoy
		// has that ID.
		return getMarkPos(currentLeg-1);
	}

	public float getLegProg(){
		return currentLegProgress;
	}
	
	public float getCourseLength(){
		Vector3[] ends = getLegEnds();
			return Vector3.Distance(ends[0],ends[1]);

	}

	/// <summary>
	/// Same leg-end rules as getLegEnds but for a given leg. Leg 0 gives marks 0 and 1, a leg past
	/// the finish repeats the last leg, and otherwise the ends are marks leg-1 and leg.
	/// </summary>
	public Vector3[] getEndsAtLeg(int thisLeg){
		if(thisLeg == 0)
		{
			return new Vector3[]{getMarkPos(thisLeg),getMarkPos(thisLeg+1)};
		}else if(thisLeg>legs)
		{
			return new Vector3[]{getMarkPos(thisLeg-2),getMarkPos(thisLeg-1)};
		}else{
			return new Vector3[]{getMarkPos(thisLeg-1),getMarkPos(thisLeg)};
		}
	}
	public Vector3[] getLegEnds()
	{
		if(currentLeg == 0)
		{
			return new Vector3[]{getMarkPos(currentLeg),getMarkPos(currentLeg+1)};
		}else if(currentLeg>legs)
		{
			return new Vector3[]{getMarkPos(currentLeg-2),getMarkPos(currentLeg-1)};
		}else{
			return new Vector3[]{getMarkPos(currentLeg-1),getMarkPos(currentLeg)};
		}
	}

	public BuoyWrapper getBuoy(int mark)
	{
		if(buoys.Count==0)
		{
			return null;
		}

		foreach(BuoyWrapper b in buoys)
		{
			if(b.contr.ID == mark)
				return b;
		}
		return null;
	}

	/// <summary>
	/// Matches the buoy's ID only; a missing mark returns the zero vector, which looks the same as
	/// a mark at the origin, so use getMarkBuoyExists when the difference matters.
	/// </summary>
	public Vector3 getMarkPos(int mark) 
	{
		if(buoys.Count==0)
		{
			return Vector3.zero;
		}

		foreach(BuoyWrapper b in buoys) {
			if(b.contr.ID == mark)
				return b.trans.position;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Leg 0 and legs with either end missing have length 0.
	/// </summary>
	public float GetLegLength(int leg){
		if (leg == 0){
			return 0.0f;
		}else{
			if(getMarkBuoyExists(leg-1) && getMarkBuoyExists(leg)){
				return (getMarkPos(leg) - getMarkPos(leg-1)).magnitude;
			}else{
				return 0.0f;
			}
		}
	}

	public bool getMarkBuoyExists(int mark)
	{
		foreach(BuoyWrapper b in buoys) {
			// Matches either the buoy's mark number or its ID, which is broader than the ID-only
			// match in getMarkPos.
			if(b.contr.GetMark() == mark || b.contr.ID == mark)
				return true;
		}
		return false;
	}

	public float getAngleToWind(float angleObj) 
	{
		// Repeat wraps the difference into 0–360, so an object at 10° with wind at 350° gives 20.
		return Mathf.Repeat(angleObj - getWindRot(), 360);
	}

	public float getAngleToWindAtTime(float angleObj, float thisTime) 
	{
		return Mathf.Repeat(angleObj - getWindRotAtTime(thisTime), 360);
	}

		public int numLegs()
		{
			return legs;
		}

		/// <summary>
		/// Picks the mark by leg: legs up to 2 use mark 1, up to 4 use mark 3, and up to 6 (when
		/// there are more than four legs) use mark 5. Past the finish it uses mark legs-1. Any
		/// other leg falls back to mark 1.
		/// </summary>
		public Vector3 getTopMark() {
			if(buoys.Count==0)
			{
				return Vector3.zero;
			}
			
			int mark = 1;
			if(getCurrentLeg()<=2)
			{
				mark = 1;
			}else if(getCurrentLeg() <= 4){
				mark = 3;
			}else if(getCurrentLeg() <=6 && numLegs()>4)
			{
				mark = 5;
			}

			//case for final leg when the current leg is the leg > legs
			if(getCurrentLeg()>legs)
			{
				mark = legs-1;
			}
			
			foreach(BuoyWrapper b in buoys) {
				if(b.contr.ID == mark){
						return b.trans.position;
				}
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Boat number 0 updates the blue position and 1 the yellow; if two yachts share a number,
		/// the one later in list order wins.
		/// </summary>
		public void updateBlueYellowPosn(){
			foreach (YachtWrapper y in yachts){
				if (y.contr.boatNum == 0)
					blueBoatPos = y.trans.position;
				if(y.contr.boatNum == 1)
					yellowBoatPos = y.trans.position;
			}
		}

		public float getCurrentLegDist() {
			return currentLegDist;
		}

		public float getCurrentLegLastDist() {
				return currentLegLastDist;
		}

		/// <summary>
		/// Same calculation as calculateLegProgress but from the first yacht's most recent recorded
		/// position. It also overwrites the shared leg-distance fields, and it returns the value
		/// instead of storing it.
		/// </summary>
		public float getActiveLegProg(){
			if(currentLeg ==0)
				return 0;
			try{
				Vector3 fullVec = (getTargetMarkPos() - getPrevMarkPos());
				Vector3 normVec = fullVec.normalized;
				Vector3 proj = UtilitiesCS.getProjPointOnVector(normVec, getPrevMarkPos(), yachts[0].contr.mostRecientPosition());
				float lgth = fullVec.magnitude;
				currentLegDist = (proj).magnitude;
				currentLegLastDist = Mathf.Max(lgth-currentLegDist,0);
				float temp = currentLegDist / lgth;
                if (Mathf.Approximately(lgth,0))
                    temp = 0;

				return temp;

			}catch(System.Exception e){
				return 0;
			}
	
		}
		/// <summary>
		/// Progress is the magnitude of the projection helper's result divided by the leg length.
		/// Example: 250 over a 1000 m leg gives 0.25 and a remaining 750 m, clamped at 0. A
		/// zero-length leg gives 0 instead of the division's NaN or infinity, and any exception
		/// also gives 0.
		/// </summary>
		public void calculateLegProgress(){
				if(currentLeg ==0)
				{
						currentLegProgress = 0;
						return;
				}
				try{
						Vector3 fullVec = (getTargetMarkPos() - getPrevMarkPos());
						Vector3 normVec = fullVec.normalized;
						Vector3 proj = UtilitiesCS.getProjPointOnVector(normVec, getPrevMarkPos(), yachts[0].trans.position);
						float lgth = fullVec.magnitude;
						currentLegDist = (proj).magnitude;
						currentLegLastDist = Mathf.Max(lgth-currentLegDist,0);
						float temp = currentLegDist / lgth;
						if (Mathf.Approximately(lgth,0))
                          temp = 0;
						currentLegProgress = temp; 

				}catch(System.Exception e){
						currentLegProgress=0;
				}

		}

		/// <summary>
		/// Needs at least one yacht; the second entry is null when only one exists.
		/// </summary>
		public YachtWrapper[] leadingBoats(){
			return new YachtWrapper[]{yachts[0], (yachts.Count > 1) ? yachts[1] : null}; 
		}

		/// <summary>
		/// Compares the trailing boat with currentLeg, which is the leader's leg, so this is true
		/// once the last boat has caught up to the leading leg.
		/// </summary>
		public bool allBoatsSameLeg(){
			if (yachts.Count == 0)
				return false;
			YachtWrapper lastYacht =  yachts[yachts.Count-1];
			if(lastYacht.contr.getCurrentLeg() == currentLeg)
				return true;
			return false;
		}

		public bool leadingBoatsSameLeg()
		{
			if(yachts.Count == 1)
				return false;
			return(yachts[0].contr.getCurrentLeg() == yachts[1].contr.getCurrentLeg());
		}

		public bool hasBoats()
		{
			return(yachts.Count>0);
		}

		public int boatCount()
		{
			return yachts.Count;
		}

		public bool hasBoat()
		{
			return (yachts.Count > 0);
		}

		public bool hasTopMark1(){
			return getMarkBuoyExists(1);
		}

		/// <summary>
		/// Indexed by boat number into a two-slot array, so it assumes boat numbers 0 and 1; with
		/// fewer than two yachts both speeds stay 0.
		/// </summary>
		public float[] getBoatSpds()
		{
			float[] boatSpds = new float[2];
			if(yachts.Count > 1)
			{
					foreach(YachtWrapper y in yachts)
					{
						boatSpds[y.contr.boatNum] = y.contr.getBoatSpd();
					}
					return boatSpds;
			}
			return boatSpds;

		}

		/// <summary>
		/// Like getBoatSpds, slots are indexed by boat number 0 and 1 and stay empty with fewer
		/// than two yachts.
		/// </summary>
		public string[] getTeams(){
			string[] teams = new string[]{string.Empty,string.Empty};
			if(yachts.Count>1){
				foreach(YachtWrapper y in yachts)
				{
					teams[y.contr.boatNum] = y.contr.teamName;
				}
				return teams;
			}
			return teams;
		}

		/// <summary>
		/// The start line is the pair of marks 0 and 100; getFinishLineBuoysPos uses the same +100
		/// pairing for the finish mark.
		/// </summary>
		public bool isStartAreaReady()
		{
			return (getMarkBuoyExists(0) && getMarkBuoyExists(100));
		}

		/// <summary>
		/// Returns the second-listed yacht's rounding time minus the first's. It returns 100000
		/// when either has none, and 0 with fewer than two yachts.
		/// </summary>
		public float getMarkDelta(int mark)
		{
			if(yachts.Count>1)
			{
				float blueTime = yachts[0].contr.getMarkTime(mark);
				float yellTime = yachts[1].contr.getMarkTime(mark);
				if(blueTime != 100000f && yellTime != 100000f)
					return yellTime-blueTime;
				else
					return 100000f;
			}
			return 0;
		}

		/// <summary>
		/// One slot per mark 0..legs, initialized to 100000 for no delta. Boats are chosen by boat
		/// number, not list order, and the result is boat 0's time minus boat 1's. Index or other
		/// errors are swallowed, leaving unfilled slots at 100000.
		/// </summary>
		public float[] getMarkDeltas()
		{
			float[] blueBoatMarks = new float[legs+1];
			float[] yellBoatMarks = new float[legs+1];
			float[] deltas = new float[legs+1];

			for(int i = 0; i < deltas.Length; i++)
			{
				deltas[i] = 100000f;
			}


			if(yachts.Count>1)
			{
				try
				{
					foreach(YachtWrapper yw in yachts)
					{
						if(yw.contr.boatNum == 0)
						{
							blueBoatMarks = yw.contr.getMarkTimes();
						}
						if(yw.contr.boatNum == 1)
						{
							yellBoatMarks = yw.contr.getMarkTimes();
						}
					}

					for(int i = 0; i < blueBoatMarks.Length; i++)
					{
						if(blueBoatMarks[i] != 100000f && yellBoatMarks[i] != 100000f)
						{
							deltas[i] = blueBoatMarks[i] - yellBoatMarks[i];
						}
					}

				}catch(System.Exception e){}
			}

			return deltas;
		}

		public Transform FindBuoyTrans(int key){
			foreach (BuoyWrapper y in buoys)
				if (y.contr.key == key)
					return y.trans;
			return null;
		}

		public Vector3[] getStartlineBuoysPos(){
			return new Vector3[]{getMarkPos(0), getMarkPos(100)};
		}
		
		public Vector3[] getFinishLineBuoysPos(){
			return new Vector3[]{getMarkPos(legs), getMarkPos(legs+100)};
		}
		
		/// <summary>
		/// With no yachts it returns 20, and with two it returns their distance. Otherwise it
		/// returns the diagonal of the axis-aligned box around all yachts, which is 0 for a single
		/// yacht.
		/// </summary>
		public float GetMaxDistance(){
				int i = 0;
				if(yachts.Count==0)
				{
						return 20f;
				}
				if(yachts.Count==2)
				{

						YachtWrapper v1 = yachts[0];
						YachtWrapper v2 = yachts[1];
						return (v1.trans.position - v2.trans.position).magnitude;
				}

				Vector3 maxes;
				Vector3 mins;

				YachtWrapper v = yachts[0];
				maxes = v.trans.position;
				mins = v.trans.position;
				
				i = 1;
				while(i < yachts.Count)
				{
					YachtWrapper vx = yachts[i];

					maxes = Vector3.Max(maxes, vx.trans.position);
					mins = Vector3.Min(mins, vx.trans.position);

					i++;
				}
				return (maxes - mins).magnitude;
		}

		/// <summary>
		/// The midpoint of the box around all buoys, which is not their average position; with two
		/// buoys it is their midpoint.
		/// </summary>
		public Vector3 getAC500Centre(){
				int i = 0;
				if(buoys.Count==0)
				{
						return Vector3.zero;
				}
				if(buoys.Count==2)
				{
						
						BuoyWrapper v1 = buoys[0];
						BuoyWrapper v2 = buoys[1];
						return ((v1.trans.position + v2.trans.position)/2.0f);
				}
				
				Vector3 maxes;
				Vector3 mins;
				
				BuoyWrapper v = buoys[0];
				maxes = v.trans.position;
				mins = v.trans.position;
				
				i = 1;
				while(i < buoys.Count)
				{
						BuoyWrapper vx = buoys[i];
						
						maxes = Vector3.Max(maxes, vx.trans.position);
						mins = Vector3.Min(mins, vx.trans.position);
						
						i++;
				}
				return ((maxes + mins)/2.0f);
		}

		/// <summary>
		/// Box centre of all yachts, unlike getCentreOfMass, which averages positions.
		/// </summary>
		public Vector3 getAverageCentre(){
			int i = 0;
			if(yachts.Count==0)
			{
				return Vector3.zero;
			}
			if(yachts.Count==2)
			{
				
				YachtWrapper v1 = yachts[0];
				YachtWrapper v2 = yachts[1];
				return ((v1.trans.position + v2.trans.position)/2.0f);
			}
			
			Vector3 maxes;
			Vector3 mins;
			
			YachtWrapper v = yachts[0];
			maxes = v.trans.position;
			mins = v.trans.position;
			
			i = 1;
			while(i < yachts.Count)
			{
				YachtWrapper vx = yachts[i];
				
				maxes = Vector3.Max(maxes, vx.trans.position);
				mins = Vector3.Min(mins, vx.trans.position);
				
				i++;
			}
			return ((maxes + mins)/2.0f);

		}

		/// <summary>
		/// Like GetMaxDistance, but it samples each yacht's position curve at the given time and
		/// boxes only the first thisMany in race order. thisMany 0 falls back to the
		/// current-position version.
		/// </summary>
		public float getTargetedDistance(int thisMany, float time)
		{
			if(thisMany == 0)
			{
				return GetMaxDistance();
			}
			int i=0;
			if(yachts.Count==0)
			{
				return 20f;
			}
			if(yachts.Count==2)
			{
				
				YachtWrapper v1 = yachts[0];
				YachtWrapper v2 = yachts[1];
				return (v1.contr.posCurves.getPosition(time) - v2.contr.posCurves.getPosition(time)).magnitude;
			}
			
			Vector3 maxes;
			Vector3 mins;
			
			YachtWrapper v = yachts[0];
			maxes = v.contr.posCurves.getPosition(time);
			mins = v.contr.posCurves.getPosition(time);
			
			i = 1;
			while(i < thisMany && i < yachts.Count)
			{
				YachtWrapper vx = yachts[i];
				
				maxes = Vector3.Max(maxes, vx.contr.posCurves.getPosition(time));
				mins = Vector3.Min(mins, vx.contr.posCurves.getPosition(time));
				
				i++;
			}
			return (maxes - mins).magnitude;
		}

		/// <summary>
		/// Centre of the box around the first thisMany yachts' curve positions at the given time.
		/// The loop starts at index 0, so the seeding yacht is counted again, which leaves the box
		/// unchanged.
		/// </summary>
		public Vector3 getAverageFirst(int thisMany, float time){
			if(thisMany == 0)
			{
				return getAverageCentre();
			}

			Vector3 maxes, mins;
			Vector3 workingPos = Vector3.zero;
			int i;

			if(yachts.Count==0)
			{
				return Vector3.zero;
			}
			if(yachts.Count==2)
			{
				
				YachtWrapper v1 = yachts[0];
				YachtWrapper v2 = yachts[1];
				return ((v1.contr.posCurves.getPosition(time) + v2.contr.posCurves.getPosition(time))/2.0f);
			}
			
			YachtWrapper v = yachts[0];
			maxes = v.contr.posCurves.getPosition(time);
			mins = v.contr.posCurves.getPosition(time);
			
			i = 0;
			while(i < thisMany && i < yachts.Count)
			{
				YachtWrapper vx = yachts[i];
				
				maxes = Vector3.Max(maxes, vx.contr.posCurves.getPosition(time));
				mins = Vector3.Min(mins, vx.contr.posCurves.getPosition(time));
				
				i++;
			}
			return ((maxes + mins)/2.0f);
			
		}
		
		public Vector3 getCentreOfMass()
		{
			if(yachts.Count==0)
			{
				return Vector3.zero;
			}
			Vector3 comTot = Vector3.zero;
			int num = 0;
			for(num = 0; num < yachts.Count; num++)
			{
				comTot += yachts[num].trans.position;
			}
			return comTot/((float)num);
		}

	//Updates

		public void UpdateRaceInformation(long startTime, float courseAngle, int numlegs, byte status){
				// startTime is seconds since the Unix epoch, e.g. 86400 gives 2 January 1970.
				System.DateTime raceStartTime = new System.DateTime (1970,1,1).AddSeconds (startTime);
				RaceTimeLink.SetRaceStartTime (raceStartTime);
				this.courseAngle = courseAngle;
				legs = numlegs;
				if (status == 5)
						RaceStatus = NORMSTAT;
				else
						RaceStatus = status;
			
		}

	
		/// <summary>
		/// Creates the WindManager on first use. Once the race status is known, its angle is seeded
		/// with the course angle so it does not start from a default. From then on Update uses the
		/// manager instead of updateWind.
		/// </summary>
		public void AddWindData(float speed, float heading, float time, float uwLLangle, float dwLLangle){
			if (!windManager) {
					windManager = this.gameObject.AddComponent<WindManager> ();
				if(raceStatus != UDEFSTAT)
					windManager.WindAngle = courseAngle;
		}
		windManager.Add (new WindData (speed, heading, time, uwLLangle, dwLLangle));
	}

	public void AddWindPointData(int BID, int state, float time, float X, float Y, float TWD, float TWS){
		
		bool found = false;
		
		Vector3 pos = new Vector3(X,0.2f,Y);
		
		// The first existing wind point that accepts the key takes the sample; only if none do is
		// a new one created, keyed with 1 as its second argument, and parented here.
		foreach (WindPointWrapper wW in windPoints){
			if (wW.contr.AddPosByKey(BID,state,pos,TWD,TWS,time))
				return;
		}

		GameObject windObj = (GameObject)Instantiate(texContr.windPrefab, pos, Quaternion.identity);

		WindPointWrapper wPW = new WindPointWrapper(windObj);
		windPoints.Add(wPW);
		wPW.contr.SetKey(BID,1);
		wPW.contr.AddPosByKey(BID,state,pos,TWD,TWS,time);
			wPW.trans.parent=this.transform;
		

	}

	public bool registerFreeLabel(GameObject labelBase, GameObject targetPrefab, UI_freeLabelBase labelController){
		FreeLabelWrapper freeLabel = new FreeLabelWrapper (labelBase, targetPrefab, labelController);
		freeLabels.Add (freeLabel);
		return true;
	}

	/// <summary>
	/// Offers the sample to each yacht until one claims the key. Forward samples extend the time
	/// controller's maximum to 3 s before the sample, while backward samples extend its minimum. An
	/// unclaimed key creates a new yacht whose prefab is chosen by bits 6–14 of BID; for example,
	/// BID 450 gives 450 &gt;&gt; 6 = 7.
	/// </summary>
	public void AddBoatData(byte PID, int BID, float time, float X, float Y, float Z, float heading, float heel, float pitch, byte sails, byte status, bool processForward, bool bStatusOnly = false, float speed = 0.0f, float distToLeader = 0.0f, float foilPercentage=0.0f){
		bool found = false;

		for (int i = 0; i < yachts.Count; i++) {

			if(processForward)
			{
				found = yachts[i].contr.AddPosByKey(BID, X, Y, Z, heading, heel, pitch, sails, time, status, speed, distToLeader,boatDataFrequency, bStatusOnly,foilPercentage);
				RaceTimeLink.setMaxTime(time - 3.0f);
			}
			else
			{
				found = yachts[i].contr.InsertPosByKey(BID, X, Y, Z, heading, heel, pitch, sails, time, status, speed, distToLeader,foilPercentage);
				RaceTimeLink.setMinTime(time);
			}
			if(found)
				break;
		}

		if(!found)
		{
			GameObject boatobj = (GameObject)Instantiate (texContr.getYachtPrefab((BID >> 6) & 0x1ff), new Vector3 (X, 0, Y), Quaternion.Euler (0f, heading +180f, 0f));
			boatobj.transform.localScale=Vector3.one;
			numYachts++;

			YachtWrapper yW = new YachtWrapper (boatobj);
			yachts.Add (yW);
			yW.trans.parent = this.transform;
			yW.contr.SetKey (BID);
			// The first sample of a new yacht uses zero Z, pitch and speed and a distance to
			// leader of 1000, not the values passed in.
			yW.contr.AddPosByKey(BID, X, Y, 0, heading, heel, 0.0f, sails, time, status, 0f, 1000f,boatDataFrequency, bStatusOnly,foilPercentage);
			// Only the first yacht gets the 3-second margin on the maximum time; later new yachts
			// move it to the sample time itself.
			if(yachts.Count>1)
				RaceTimeLink.setMaxTime(time);
			else
				RaceTimeLink.setMaxTime(time-3.0f);
			RaceTimeLink.setMinTime(time);
		}
	}

	public void AddMarkRoundTime(int BID, int mark, float time){
		// Recorded on the time controller even when no yacht claims the BID.
		RaceTimeLink.setMark(mark, time);

		foreach(YachtWrapper y in yachts){
			if(y.contr.AddMarkByBIDandKey(BID, mark, time))
				break;
		}

	}

	/// <summary>
	/// Each call hides old lines and the start area before updating. The buoy is updated if any
	/// existing buoy claims the ID, and otherwise a new one is created and keyed with its model.
	/// Visible legs are passed as -1, -1.
	/// </summary>
	public void AddBuoyData(int buoyID, int buoyStates, byte buoyModel, float buoyX, float buoyY, float time, float heading){
			stateLink.HideOldLines (true);
			stateLink.BroadcastMessage ("HideStartArea", true, SendMessageOptions.DontRequireReceiver);
			Vector3 pos = new Vector3(buoyX,0.2f,buoyY);
				
			foreach (BuoyWrapper bW in buoys){
				if (bW.contr.AddPosByKey(buoyID, buoyStates,pos, heading, time, -1, -1))
					return;
			}
					
				GameObject buoyObj = (GameObject)Instantiate(texContr.buoyPrefab, pos, Quaternion.identity);
					
				BuoyWrapper bW1 = new BuoyWrapper(buoyObj);
				buoys.Add(bW1);
				bW1.contr.SetKey(buoyID, buoyModel);
				bW1.contr.AddPosByKey(buoyID, buoyStates, pos, heading, time, -1 , -1);
				bW1.trans.parent = this.transform;
		}

		/// <summary>
		/// Same as the overload above but forwards the first and last visible legs to the buoy.
		/// </summary>
		public void AddBuoyData(int buoyID, int buoyStates, byte buoyModel, float buoyX, float buoyY, float time, float heading, int firstLegVisible, int lastLegVisible){
				stateLink.HideOldLines (true);
				stateLink.BroadcastMessage ("HideStartArea", true, SendMessageOptions.DontRequireReceiver);
				Vector3 pos = new Vector3(buoyX,0.2f,buoyY);
			
				foreach (BuoyWrapper bW in buoys){
						if (bW.contr.AddPosByKey(buoyID, buoyStates,pos, heading, time, firstLegVisible, lastLegVisible))
								return;
				}
			
				GameObject buoyObj = (GameObject)Instantiate(texContr.buoyPrefab, pos, Quaternion.identity);
			
				BuoyWrapper bW1 = new BuoyWrapper(buoyObj);
				buoys.Add(bW1);
				bW1.contr.SetKey(buoyID, buoyModel);
				bW1.contr.AddPosByKey(buoyID, buoyStates, pos, heading, time, firstLegVisible, lastLegVisible);
				bW1.trans.parent = this.transform;
		}

	/// <summary>
	/// Position-only update: no lines are hidden and the buoy gets state 0, heading -1, time 0 and
	/// visible legs -1, -1; a new buoy is keyed without a model.
	/// </summary>
	public void AddBuoyData(int buoyID, float buoyX, float buoyY){
		Vector3 pos = new Vector3(buoyX,0.2f,buoyY);
		
		int j = 0;
		bool found = false;
		while(!found && j<buoys.Count)
		{
			  found = buoys[j].contr.AddPosByKey(buoyID, 0, pos, -1f, 0f, -1, -1);
			j++;
		}
		
		if(!found)
		{
			GameObject buoyObj = (GameObject)Instantiate(texContr.buoyPrefab, pos, Quaternion.identity);
			
			BuoyWrapper bW1 = new BuoyWrapper(buoyObj);
			buoys.Add(bW1);
			bW1.contr.SetKey(buoyID);
			bW1.contr.AddPosByKey(buoyID, 0, pos, -1f, 0f, -1, -1);
			bW1.trans.parent = this.transform;
		}
	}

	public void AddAdvantageLineState(AdvLineState state){
		advLineStates.addState(state);
	}

	public void AddPenaltyData(int BID, float time, int number, int type){
		foreach(YachtWrapper y in yachts) {
			if(y.contr.AddPenaltyByKey(BID, number, time, type))
				break;
		}
	}
	public void AddPenaltyData(int BID, float time, int number, int type, float distance, float angle){
		foreach(YachtWrapper y in yachts) {
			if(y.contr.AddPenaltyByKey(BID, number, time, type, distance, angle))
				break;
		}
	}

	/// <summary>
	/// The boundary object is created lazily as a child on the first update, and the material is
	/// applied only if one is assigned.
	/// </summary>
	public void UpdateCourseBoundary(float time, Vector3[] boundaryPnts)
	{
		if(!courseBdy)
		{
			GameObject courseBdyObj = new GameObject("Course Boundary");
			courseBdyObj.transform.parent = this.transform;
			courseBdy = courseBdyObj.AddComponent<CourseBoundary>();
			if(courseBdyMat)
				courseBdy.SetMaterial(courseBdyMat);
		}
		courseBdy.UpdateBoundary(time, boundaryPnts);
	}

	public void drawTrajMarks(int type)
	{
		foreach (YachtWrapper y in yachts) {
			y.contr.drawTrajectoryMarks(type);
		}
	}

		public void ReceiveDataMessage(string message){

		}
	
		/// <summary>
		/// Returns false when no packet processor is set; otherwise the processor's own result.
		/// </summary>
		public bool processPacket(byte[] packet, bool processForward){
		if(packProcr!=null)
			return packProcr.ProcessPacket (this, packet, processForward);
		else return false;
	}

		/// <summary>
		/// Layout: bytes 0–3 are PID, requestor count, stream count and signal count. Each signal
		/// is a boat key, a channel count and that many channel bytes. Example: 3, 2, 5, 6 assigns
		/// channels 5 and 6 to boat 3 and advances the pointer by 4. A stream count of 0 marks the
		/// channels as audio.
		/// </summary>
		public bool ProcessAudioPacketV2(YachtRace race, byte[] packet, bool processForward){
			int PID = packet [0];
			int requestorQty = packet [1];
			int streamQty = packet [2];
			int qtySignals = packet [3];
			int ptr = 4;
			for (int i = 0; i< qtySignals; i++) {
					int boatKey = packet[ptr];
					int channelQty = packet[ptr+1];	
					int[] channel = new int[channelQty];
					for (int j = 0; j < channelQty; j++) {
							channel[j] = packet[ptr+2+j];
					}
					this.AssignBoatMediaChannels(race, boatKey, channel,streamQty == 0);
					ptr = ptr + channelQty + 2;
			}
			return true;
		}

	/// <summary>
	/// Stream i assigns channel i to the boat key at byte 3 + i, always as audio; a zero stream
	/// count returns at once.
	/// </summary>
	public bool ProcessAudioPacketV1(YachtRace race, byte[] packet, bool processForward){
		int PID = packet [0];
		int requestorQty = packet [1];
		int streamQty = packet [2];
		if (streamQty == 0)
						return true;
		for (int i = 0; i < streamQty; i++) {
			int[] channel = new int[]{i};
			int boatKey = packet[3+i];
			this.AssignBoatMediaChannels(race, packet[3+i], channel, true);
		}
		return true;
	}
	
	public bool videoExcludedDevice(){
		return false;
	}

	//Audio Media
	protected bool AssignBoatMediaChannels(YachtRace race, int thisBoat, int[] theseChannels, bool bIsAudio){
		// Not being live rejects everything, and video is also rejected on low-memory or excluded
		// devices. The next check then turns down any video that passed, so only audio continues.
		if (((SystemInfo.systemMemorySize < StateController.Instance.VideoMemoryLimit) || videoExcludedDevice()) && !bIsAudio || StateController.Instance.runMode != StateController.LIVE)
			return false;
		if (!bIsAudio)
			return false;
		// Creates an entry once per boat number. Boat 255 gets an unnamed white entry. Other boats
		// take a custom audioName, or else the first two characters of the team label, plus the
		// yacht's colour. With no matching yacht no entry is made, and the method still returns
		// true without updating channels.
		if (!mediaItems.ContainsKey (thisBoat)) {
				Color c = Color.white;
				string name = string.Empty;
				if (thisBoat == 255) {
						MediaInfo mI = new MediaInfo (thisBoat, string.Empty, Color.white);
						mediaItems.Add (thisBoat, mI);
				} else {
						foreach (YachtWrapper y in yachts) {
								if (y.contr.boatNum == thisBoat) {
										name = y.contr.getCustomValue ("audioName");
										if (name == string.Empty)
												name = y.contr.teamLabel.Substring (0, 2);
								
										c = y.contr.colour;
										MediaInfo mI = new MediaInfo (thisBoat, name, c);
										mediaItems.Add (thisBoat, mI);
								}
						}
				}
		}
		if (mediaItems.ContainsKey (thisBoat)) {
				mediaItems [thisBoat].updateChannels (theseChannels, bIsAudio);
		}

		return true;
	}

	public bool AddAudioStream(int boatKey, int thisChannel, bool bUpdate){
		if (!StateController.Instance.isLive())
				return false;
				return true;
	}

	private void updateAudioEntries(string url, string id, int thisChannel, string newName, Color newCol){
	}

	private string audioEntryPresent(string url, string id, int thisChannel){
		return "FALSE";
	}

	/// <summary>
	/// Each entry is sent an empty channel list before the dictionary is cleared.
	/// </summary>
	public void ClearAudioStreams(){
		foreach (MediaInfo mI in mediaItems.Values)
				mI.updateChannels (new int[0], true);
		mediaItems.Clear ();
	}
	
}
