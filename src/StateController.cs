/*
 * Coordinates race viewing in a Unity scene through one StateController exposed as the static
 * Instance. Start picks the phone or tablet GUI and registers the instance, and StartUp links the
 * server and config components and may begin a live load. runModeShared and runModePushed both
 * find or build a texture bank, wait for its coordinates, derive UTM offsets, load terrain, choose
 * a packet processor, then start post-race or live playback and wait for an active race with
 * boats. processPacket handles control packets itself and routes race packets to YachtRace
 * objects, creating new ones kept sorted by race ID. Most getters forward to the active race, with
 * fixed defaults when none is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

public class StateController : MonoBehaviour {

	public bool bRunningSlave = false;
	public bool bNeedsIntegration = false;
	/// <summary>
	/// Assigned in Start and read through Instance. The load coroutines also go through Instance
	/// rather than this.
	/// </summary>
	private static StateController instance;

	/// <summary>
	/// setGUI only ever chooses PHONE or TABLET; WEB is never assigned in this class.
	/// </summary>
	public enum enDeviceType
	{
		PHONE = 0,
		WEB = 1,
		TABLET = 2,
	};

	public enDeviceType deviceType = enDeviceType.PHONE;

	public GameObject phoneGUI;
	public GameObject tabletGUI;
	public GameObject webGUI;
	public PostRacesMenuItem lastLoadedRace;

	public float coroutineProgress = 0.0f;
	public float fileDLProg = 0.0f;
	
	public TextAsset testXMLFile;

	
	#region MainControllerParams
	public bool newRaceAvaliable = false;
	public int newRaceID = -1;
	public bool legSliderButtonOn = false;
	/// <summary>
	/// Holds MODENOTSET, LIVE or POSTRACE. purgeAll drops it back to MODENOTSET, so any load that
	/// purges races passes through that value before setting its own mode.
	/// </summary>
	public int runMode = -1;
	/// <summary>
	/// POSTRACE and MIROVIA share the value 1. runMode is compared against POSTRACE, LIVE and
	/// MODENOTSET, while MIROVIA is the race-class fallback in getRaceClass.
	/// </summary>
	public static int POSTRACE=1,
	MODENOTSET=-1,
	LIVE=0,
	MIROVIA=1;
	/// <summary>
	/// processPacket drops every race packet whose race ID equals this value. The default of -1
	/// only matches if the packet processor reports that ID.
	/// </summary>
	public int skipRace = -1;
	
	/// <summary>
	/// processPacket keeps this list ordered by ascending race ID and caps it at maxRaces. When
	/// full, purge removes index 0, which is the lowest ID.
	/// </summary>
	public List<GameObject> yachtRaces = new List<GameObject>();
	public GameObject racePrefab;
	public Vector3 coastlineTarget = new Vector3(0.0f, 1500.0f, 0.0f);
	public float windDirection = 0.0f;
	public int activeRaceID;
	public static bool waterPlaneLocSet = false;
	public static int raceMode;
	public static int LVUITTON;
	public static bool forceFleetRacing = false;
	public static bool forceLVFleetRacing = false;
	
	/// <summary>
	/// Names the texture bank GameObject. Lookups try GameObject.Find by name first and fall back
	/// to FindWithTag, which is why CreateCacheTextureBank renames new banks to this tag.
	/// </summary>
	public static string textureBankTag = string.Empty;
	
	private bool bTerrainActive = true;
	
	private float terrainMemoryLimit = 642.0f;
	private float videoMemoryLimit = 642.0f;
	
	public string splashScreenMessage = string.Empty;
	
	#endregion
	
	#region RaceVetting
	/// <summary>
	/// Race IDs whose packets processPacket discards; only the keys matter. Entries come from purge
	/// and from the live class filter, and purgeAll clears them so those IDs can create races
	/// again.
	/// </summary>
	private System.Collections.Hashtable purgedRIDs = new System.Collections.Hashtable();
	#endregion
	
	#region OverlayInfos

	/// <summary>
	/// Bit set built from the overlayInfo flags below. resetOverlayInfos sets it to 2|4|16|64 = 86,
	/// leaving wind (1), distance (8) and speed (32) off.
	/// </summary>
	public static byte overlayInfosState;
	public const byte 
	overlayInfoWind = 1,
	overlayInfoAdvL = 2,
	overlayInfoLabels = 4,
	overlayInfoDist = 8,
	overlayInfoAdvD = 16,
	overlayInfoSpeed = 32,
	overlayInfoTrails = 64;

	#endregion
	
	#region ActiveYachtRace
	/// <summary>
	/// Null when no race is selected. Most getters test it with Unity's object truth test, so a
	/// destroyed race also reads as absent and yields the fallback value.
	/// </summary>
	private YachtRace activeYachtRace;
	/// <summary>
	/// Index of the active race in yachtRaces. It is shifted whenever processPacket inserts before
	/// it or purge removes an earlier entry.
	/// </summary>
	public int activeYRIndex;
	#endregion
	
	#region PostRacesList
	/// <summary>
	/// Rebuilt by createPostRaceLookup; its entries are cast back to MatchEntry when a data file is
	/// chosen. It is set to null while a list download runs.
	/// </summary>
	public MatchEntriesArray postRaces = new MatchEntriesArray();
	#endregion
	
	#region ServerWork	
	private ServerData serverLink;
	public StartupConfig configLink;
	private string postRaceServ = string.Empty;
	private string postRaceDir = string.Empty;
	private string liveRaceDir = string.Empty;
	private string eventDirectory = string.Empty;
		
	/// <summary>
	/// Load progress marker. The coroutines set it to "LOADING" or "LIVELOADING",
	/// runModeSharedBreak sets "BREAK", and a finished load resets it to "NULL".
	/// </summary>
	public string postRaceState = "NULL";
	private MouseOrbitZoom camControl;
	public GameObject terrainLink;
	public string loadedUnderwaterAsset = string.Empty;
	public string loadedTerrain = "";
	public ActivateDeactivate terrainActive;
	public bool loadingPostRace = false;
	
	#region RaceLoadBuffer
	/// <summary>
	/// Copies of the last runModePushed request. In this class they are read only by the log line
	/// written when a live push is rejected.
	/// </summary>
	private string loadingTBT, loadingEvF, loadingHeader, loadingTitle, loadingPRS;
	private bool bLoadingIsLive = false;
	#endregion
	
	#region MAIN_MENU_WORK
	/// <summary>
	/// Upper bound on yachtRaces before processPacket purges one. setRunModeLive overwrites it from
	/// the texture bank.
	/// </summary>
	public int maxRaces = 2;
	#endregion
	
	#endregion
	
	#region PacketProcessor
	/// <summary>
	/// Handed to every YachtRace created in processPacket, and used there to read race IDs. Each
	/// load replaces it with the bank's processor or the configured default.
	/// </summary>
	private PacketProcessor packetProcessor = null;
	private PacketProcessor writeOutPacketProcessor = null;
	#endregion
	
	#region LiveRaceWork
	public WWW postMatchWWW = null;
	#endregion
	
	#region TextureBackTag
	public TextureController textureBank=null;
	private string mDataPath = string.Empty;
	private string mboatPatchXML = string.Empty;
	/// <summary>
	/// UTM easting and northing of the texture bank origin, set by calculateOffsets and read
	/// through offsetX and offsetY.
	/// </summary>
	private double mOffsetX = 0,
				   mOffsetY = 0;
	private int mOffsetZone = 0;
	#endregion
	
	public string SplashScreenMessage
	{
		get
		{
			return splashScreenMessage;
		}
	}
	
		
	public static StateController Instance
	{
		get
		{
			return instance;
		}
	}
	
	public float TerrainMemoryLimit
	{
		get
		{
			return terrainMemoryLimit;
		}
		set
		{
			terrainMemoryLimit = value;
		}
	}
	
	public float VideoMemoryLimit
	{
		get
		{
			return videoMemoryLimit;
		}
		set
		{
			videoMemoryLimit = value;
		}
	}

	public bool setTerrainActive
	{
		set
		{
			bTerrainActive = value;
			// With an ActivateDeactivate link, the flag just toggles it. Without one, setting true
			// starts a terrain load and setting false only records the flag.
			if (terrainActive != null)
			{
				if(bTerrainActive)
					terrainActive.ToggleActive();
				else
					terrainActive.setOff();
			}
			else if(bTerrainActive)
				callLoadTerrain(); // start up load delay
		}
		
		get
		{
			return bTerrainActive;
		}
		
	}
	
	public string dataPath 
	{
		set
		{
			mDataPath = value;
		}
		
		get
		{
			return mDataPath;
		}
	}
	
	public string getBoatPatchXML
	{
		get
		{
			return mboatPatchXML;
		}
	}
	
	public void calculateOffsets(float lat, float lon, int xzone)
	{
		// Converts the bank's GPS origin to UTM and stores easting, northing and zone for offsetX,
		// offsetY and offsetZone. The zone goes in by ref, so the stored zone is whatever the
		// converter leaves in it. The zone letter is computed but not kept.
		Debug.Log("TexBankOfs: " + lat + " " + lon + " " + xzone);
		
		double eastOfs, northOfs;
		
		int zoneLetter = 0;
		
		UTMConverter.latlon2utm(lat, lon, 361, ref xzone, ref zoneLetter, out eastOfs, out northOfs);
		
		mOffsetX = eastOfs;
		mOffsetY = northOfs;
		mOffsetZone = xzone;
		
	}
	
	public double offsetX
	{
		get
		{
			return mOffsetX;
		}
	}
	
	public double offsetY
	{
		get
		{
			return mOffsetY;
		}
	}
	
	public int offsetZone
	{
		get
		{
			return mOffsetZone;
		}
	}

	#region AppSettings
	
	protected int mWakeState = 0;
	
	public int wakeState {
		get {
			return mWakeState;
		}
		set {
			mWakeState = value;
		}
	}

	public void setWakeResolution(float toThis)
	{
		// Casting truncates toward zero, so 2.9 becomes wake state 2.
		mWakeState = (int)toThis;
	}
	
	protected bool trailsOn = true;
	protected bool windOn = false;
	protected bool advantageOn = true;
	protected bool labelsOn = true;
	protected bool advantageDistOn = true;
	protected bool boatSpeedOn = false;
	protected bool distanceArrowOn = false;
	protected bool ladderBnOn = false;
	protected bool m_showSettingsMenu = false;
	protected bool m_showLeaderboard = true;
	
	public bool bTrailsOn
	{
		set
		{
			trailsOn = value;
		}
		
		get
		{
			return trailsOn;
		}
	}
	
	public bool bWindOn
	{
		set
		{
			windOn = value;
		}
		
		get
		{
			return windOn;
		}
	}
	
	public bool bAdvantageOn
	{
		set
		{
			advantageOn = value;
		}
		
		get
		{
			return advantageOn;
		}
	}
	
	public bool bLabelsOn
	{
		set
		{
			labelsOn = value;
		}
		
		get
		{
			return labelsOn;
		}
	}
	
	public bool bAdvantageDistOn
	{
		set
		{
			advantageDistOn = value;
		}
		
		get
		{
			return advantageDistOn;
		}
	}
	
	public bool bBoatSpeedOn
	{
		set
		{
			boatSpeedOn = value;
		}
		
		get
		{
			return boatSpeedOn;
		}
	}
	
	public bool bDistanceArrowOn
	{
		set
		{
			distanceArrowOn = value;
		}
		
		get
		{
			return distanceArrowOn;
		}
	}
	
	public bool bLadderOn
	{
		set
		{
			ladderBnOn = value;
		}
		
		get
		{
			return ladderBnOn;
		}
	}
	
	public bool bShowLeaderboard
	{
		set
		{
			m_showLeaderboard = value;
		}
		
		get
		{
			return m_showLeaderboard;
		}
	}

	
	public bool bShowSettingsMenu
	{
		set
		{
			m_showSettingsMenu = value;
		}
		
		get
		{
			return m_showSettingsMenu;
		}
	}
	
	#endregion
	
	private bool bMethodLoading = false;
	
	public bool methodLoading
	{
		set
		{
			bMethodLoading = value;
		}
		
		get
		{
			return bMethodLoading;
		}
	}
	
	public string getRaceDir()
	{
		// Live mode reads the configured live folder. Every other mode, including MODENOTSET,
		// returns postRaceDir, which may be empty.
		if (runMode == LIVE)
			return configLink.liveEventFolder;
		else
			return postRaceDir;
	}
	
	public string PostRaceDir
	{
		get
		{
			return postRaceDir;
		}
	}

	// Use this for initialization
	public void StartUp () {

		// StartUp runs only when called; Unity does not invoke it as it does Start. runModeShared
		// runs synchronously up to its first yield, so the processor assignments below happen
		// first and are then replaced by the coroutine once it resolves the texture bank.
		serverLink = GetComponent<ServerData>();
		// Requires an object tagged StartupConfig that carries a StartupConfig component.
		configLink = GameObject.FindWithTag("StartupConfig").GetComponent<StartupConfig>();
		
		if (configLink.startLiveAuto && configLink.Loaded)
		{
			Debug.Log("Starting RunModeLive from Boot");
			StartCoroutine(runModeShared(null, true));
		}
		
		packetProcessor = PacketProcessor.GetPacketProcessor(StartupConfig.Instance.packetProcessorType);
		writeOutPacketProcessor = PacketProcessor.GetPacketProcessor(StartupConfig.Instance.writeOutPacketProcessorType);
	}

	//*****************************************GUI START LOGIC START **********************************//
	
	void setGUI () {

		//first we determine what kind of device it is tablet, phone or web application
		Debug.Log ("Setting GUI primary");
		// then we determine the size of the screen to work out if it is a phone or tablet based on android density calculation
		Debug.Log ("Calculating Android Screen Size");
		
		// Physical screen height in inches decides the layout. For example, 1920 px at 320 dpi
		// gives 6 in and selects TABLET, while 1280 px at 320 dpi gives 4 in and stays PHONE. An
		// unknown dpi of 0 yields Infinity or NaN, and both stay PHONE.
		float heightInInch = Screen.height / Screen.dpi;
		
		deviceType = enDeviceType.PHONE;

		
		if(heightInInch > 4.5 && !float.IsNaN(heightInInch) && !float.IsInfinity(heightInInch)) {
			deviceType = enDeviceType.TABLET;
		}
		Debug.Log("height: " + Screen.height + " dpi: " + Screen.dpi + " heightInInch: "+heightInInch);
		
		// if device is a tablet we get rid of the phone UI
		phoneGUI.SetActive((deviceType == enDeviceType.PHONE));
		tabletGUI.SetActive((deviceType == enDeviceType.TABLET));
		
		if (deviceType == enDeviceType.PHONE) {
			// SetMenu is sent to the handler's GameObject and all of its children.
			UI_MainMenuHandler handler = phoneGUI.GetComponentInChildren<UI_MainMenuHandler>();
			handler.BroadcastMessage("SetMenu");
		}
		else {
			UI_MainMenuHandler handler = tabletGUI.GetComponentInChildren<UI_MainMenuHandler>();
			handler.BroadcastMessage("SetMenu");
		}
		Debug.Log("GUISetup On Post");
		Debug.Log("height: " + Screen.height + " dpi: " + Screen.dpi + " heightInInch: "+Screen.height / Screen.dpi);
	}
	
	void Start()
	{
		Debug.Log ("Start Called");
		// setGUI runs before the duplicate-instance check, so each copy of this component lays out
		// its GUI.
		setGUI();
		
		if(Instance != null)
		{
			Debug.LogError("More than one copy of StateController.Instance");
			Destroy(this);
		}
		
		instance = this;
		
		// Overlay flags are static, so they are reset here and again at each race load.
		resetOverlayInfos();
	}
//*****************************************GUI START END END ***********************************//
	
	//**********************************SOUND FUNCTIONS BEIGN***************************************//
	public void ClearAudioStreams()
	{
		// Every race in yachtRaces must carry a YachtRace component; a missing one throws here.
		foreach(GameObject r in yachtRaces)
		{
			r.GetComponent<YachtRace>().ClearAudioStreams();
		}
	}
	public void resetOverlayInfos()
	{
		// Starting from zero, each OR adds one default flag: 0 → 2 → 6 → 22 → 86.
		overlayInfosState =  0;
		overlayInfosState |= overlayInfoAdvL;
		overlayInfosState |= overlayInfoLabels;
		overlayInfosState |= overlayInfoAdvD;
		overlayInfosState |= overlayInfoTrails;
	}
	//**********************************SOUND FUNCTIONS END***************************************//
	
	
	//********************************DISK WRITEOUT FUNCITON START**************************//
	public void ClearTempRacesListFile(string folder)
	{
		string loc = FileLoadManager.Instance.FormDownLoadFileString(folder, "RacesListTemp.dat", false).Replace("file://", string.Empty);
		
		using (StreamWriter writer = new StreamWriter(loc, false))
		{
			writer.Write(string.Empty);
		}
	}
	
	//********************************DISK WRITEOUT FUNCTION ENDS**************************//
		
	void Update()
	{
		// Debug keys write race data to disk. They run only outside the web player, and only while
		// a race is active.
		if (activeYachtRace && !Application.isWebPlayer)
		{
			if (Input.GetKeyDown(KeyCode.F1))
				activeYachtRace.WriteOutBinary(postRaceDir, false);
			
			if (Input.GetKeyDown(KeyCode.F2))
			{
				// F2 empties the temporary race list first, then writes every race with the flag
				// true. Each race has its own try block, so one failure is logged and the rest
				// still write.
				ClearTempRacesListFile(postRaceDir);
				foreach (GameObject r in yachtRaces)
				{
					try 
					{
						r.GetComponent<YachtRace>().WriteOutBinary(postRaceDir, true);
					} 
					catch (Exception ex) 
					{
						Debug.Log(ex.Message);
					}
				}
			}
		}
		
		if (activeYachtRace)
		{
			// Each key selects a team by its exact name for the camera; the camera does not change
			// when the active race has no such team.
			if (Input.GetKeyDown(KeyCode.Z))
			{
				MakeYachtTarget("PUM");
			}
			if (Input.GetKeyDown(KeyCode.X))
			{
				MakeYachtTarget("CPR");
			}
			if (Input.GetKeyDown(KeyCode.C))
			{
				MakeYachtTarget("AUH");
			}
			if (Input.GetKeyDown(KeyCode.V))
			{
				MakeYachtTarget("TEL");
			}
			if (Input.GetKeyDown(KeyCode.D))
			{
				MakeYachtTarget("GMA");
			}
			if (Input.GetKeyDown(KeyCode.F))
			{
				MakeYachtTarget("SAN");
			}
		}
	}

	private void MakeYachtTarget(string acr)
	{
		// Every match calls followTarget, so if two yachts share the acronym the last one in
		// Yachts ends up followed.
		foreach (YachtWrapper y in activeYachtRace.Yachts)
		{
			if (y.contr.teamName.Equals(acr))
			{
				CameraManager.Instance.followTarget(y.contr.viewTarget, y.contr.GetComponent<Collider>());
			}
		}
	}
	
	#region PostRaces
		private void LoadPostRaceDataFile(int idx)
	{
		// idx indexes configLink.menuItems directly; the server root and folder are stored before
		// the download reads them.
		postRaceServ = configLink.menuItems[idx].serverRoot;
		postRaceDir = configLink.menuItems[idx].eventFolder;

		StartCoroutine(LoadPostRaceDataFile());
	}
	
	public bool isLoadingPostRace()
	{
		return serverLink.isLoadingPostRace();
	}
	
	IEnumerator LoadPostRaceDataFile()
	{
		// Both fields must be non-empty. Otherwise the coroutine ends immediately and leaves
		// postRaces unchanged.
		if (postRaceServ == string.Empty || postRaceDir == string.Empty)
			yield break;
		
		// postRaces stays null until the download succeeds. On error it remains null and callers
		// that index it will fail.
		postRaces = null;

		postMatchWWW = new WWW(FileLoadManager.Instance.FormDownLoadFileString(postRaceDir, "RacesList.dat", true));
		
		yield return postMatchWWW;
		
		if (postMatchWWW.error != null)
		{
			Debug.Log(postMatchWWW.error);
			// postRaceDir is cleared, so the next load of this folder reloads the list.
			postRaceDir = string.Empty;
			yield break;
		}
		
		Debug.Log("Downloaded");

		// The text is split only on '\n', so Windows line endings leave a trailing '\r' on each
		// value except DataFile, which strips it.
		string[] dataFileLines = postMatchWWW.text.Split('\n');
		
		createPostRaceLookup(dataFileLines);
	}
	
	private void StartPostRaceDataFileDownload()
	{
		// Only starts the request. runModeShared polls postMatchWWW.isDone itself, and if this
		// guard returns, postMatchWWW still holds the previous request.
		if (postRaceServ == string.Empty || postRaceDir == string.Empty)
			return;
	
		postMatchWWW = new WWW(FileLoadManager.Instance.FormDownLoadFileString(postRaceDir, "RacesList.dat", true));
		Debug.Log(postMatchWWW.url);
	}
	
	private void monitor()
	{
		Debug.Log(postMatchWWW.progress);
	}
	
	private void createPostRaceLookup(string[] dataFileLines)
	{

		MatchEntry mtEnt = null;
		// Parses Key=Value lines with tabs removed; lines without '=' are skipped. A DataFile line
		// opens a new MatchEntry, later keys fill it, and only a Y1 line appends it. For example,
		// DataFile=a.bin, Race=3, Y0=1, Y1=2 adds one entry with dataFile "a.bin". Keys before the
		// first DataFile and entries lacking Y1 are dropped.
		postRaces = new MatchEntriesArray();
		
		for(int i = 0; i<dataFileLines.Length; i++)
		{
			dataFileLines[i] = dataFileLines[i].Replace("\t", string.Empty);
			// Only strSplit[1] is used, so text after a second '=' in a value is lost.
			string[] strSplit = dataFileLines[i].Split('=');
			
			if (strSplit.Length == 1)
				continue;
			
			if(strSplit[0] == "DataFile")
			{
				// Only the data file name loses spaces and carriage returns; every other value is
				// stored exactly as split.
				string fileLstNoSp = strSplit [1].Replace(" ", string.Empty);
				string fileLstClnd = fileLstNoSp.Replace("\r", string.Empty);
				
				mtEnt = new MatchEntry(fileLstClnd);
			}
			
			if(strSplit[0] == "Match" && mtEnt != null)
			{
				mtEnt.match = strSplit[1];
			}
			if(strSplit[0] == "Race" && mtEnt != null)
			{
				mtEnt.race = strSplit[1];
			}
			
			if(strSplit[0] == "RaceNameA" && mtEnt != null)
			{
				mtEnt.raceNameA = strSplit[1];
			}
			if(strSplit[0] == "RaceNameB" && mtEnt != null)
			{
				mtEnt.raceNameB = strSplit[1];
			}
			if(strSplit[0] == "RaceInfoA" && mtEnt != null)
			{
				mtEnt.raceInfoA = strSplit[1];
			}
			if(strSplit[0] == "RaceInfoB" && mtEnt != null)
			{
				mtEnt.raceInfoB = strSplit[1];
			}
			if(strSplit[0] == "RaceInfoC" && mtEnt != null)
			{
				mtEnt.raceInfoC = strSplit[1];
			}
			
			if(strSplit[0] == "Date" && mtEnt != null)
			{
				mtEnt.date = strSplit[1];
			}
			if(strSplit[0] == "DayOfWeek" && mtEnt != null)
			{
				mtEnt.dayOfWeek = strSplit[1];
			}
			if(strSplit[0] == "Time" && mtEnt != null)
			{
				mtEnt.startTime = strSplit[1];
			}
			
			if (strSplit[0] == "Y0" && mtEnt != null)
			{
				try 
				{
					// A non-numeric yacht value is swallowed, and the field keeps whatever
					// MatchEntry gave it.
					mtEnt.yacht0 = int.Parse(strSplit[1]);
				} 
				catch (Exception) 
				{
					
				}
			}
			
			if(strSplit[0] == "Y1" && mtEnt != null)
			{
				try 
				{
					mtEnt.yacht1 = int.Parse(strSplit[1]);
				} 
				catch (Exception) 
				{
					
				}
				// Appending here makes Y1 the record terminator. A second Y1 without a new
				// DataFile adds the same entry object again.
				postRaces.Add(mtEnt);
			}
		}
	}
	#endregion
	
	#region RaceControllerSpecifics
	public bool AllowDistanceMeasure
	{
		get
		{
			if (activeYachtRace)
				return activeYachtRace.AllowDistanceMeasure;
			else
				return false;
		}
	}
	
	public int getRaceStatus()
	{
		if (activeYachtRace)
			return activeYachtRace.raceStatus;
		else
			return -1;
	}
	
	public string getTextureBankTag()
	{
		return textureBankTag;
	}
	
	public void selectLiveRace(int race)
	{
		// Expects a current active race and a valid index: the old race is switched off before the
		// new one is looked up.
		activeYachtRace.gameObject.GetComponent<Active>().setActiveCurrently(false);

		activeYachtRace = yachtRaces[race].GetComponent<YachtRace>();
		activeYachtRace.gameObject.GetComponent<Active>().setActiveCurrently(true);
		
		activeYRIndex = race;
		activeRaceID = activeYachtRace.ID;
	}

	public void drawFleetInfo(int x0, int y0, float tm)
	{
	}
	
	public int getRunMode()
	{
		return runMode;
	}
	
	public int getRaceFormat()
	{
		if (activeYachtRace)
			return activeYachtRace.raceFormat;
		else
			return -1;
	}
	
	public void legIndexSelected()
	{
		if (activeYachtRace)
			activeYachtRace.gameObject.BroadcastMessage("DirectMorph", null, SendMessageOptions.DontRequireReceiver);
	}
	
	public int getRaceClass()
	{
		if (activeYachtRace)
			return activeYachtRace.raceClass;
		else 
			return MIROVIA;
	}
	
	public bool isIslandRace()
	{
		if (activeYachtRace)
			return activeYachtRace.isIslandRace();
		else 
			return false;
	}

	public void UpdateOrthoLabels()
	{
		if (activeYachtRace)
		{
			activeYachtRace.BroadcastMessage("PosOrthoLabels", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	
	public void setRunModeNotSet()
	{
		// Tears down in order: stop live data, destroy races, destroy terrain, then cancel the
		// texture bank's pending return. The bank tag is cleared only after the bank has been told
		// to cancel.
		serverLink.EndLive();
		if (yachtRaces.Count > 0)
			purgeAll();
		if (terrainLink)
		{
			Debug.Log("Destroying Terrain MODENOTSET");
			Destroy(terrainLink);
		}
		if ( textureBankTag != string.Empty){
			GameObject tbObject = GameObject.Find(textureBankTag);
			// Banks are located by GameObject name first and by tag second, matching how they are
			// named at creation.
			if(!tbObject)
			{
				tbObject = GameObject.FindWithTag( textureBankTag);
			}
			
			tbObject.GetComponent<TextureController>().cancelReturn();
			textureBankTag = string.Empty;
		}
		runMode = MODENOTSET;
	}
	
	public void setRunModeLive()
	{
		// Re-entry is blocked while already live or while a post-race load is running.
		// processPacket's type-1 packet calls setRunModeNotSet first so this guard does not stop a
		// restart.
		if (runMode == LIVE || serverLink.isLoadingPostRace() == true)
			return;
		
		ClearAudioStreams();
		resetOverlayInfos();

		if(yachtRaces.Count > 0)
			purgeAll();

		textureBankTag = configLink.liveTextureBank;
		StartCoroutine(loadPatchesLive(configLink.liveEventFolder));
		
		Debug.Log("Live TextureBank Tag: " + textureBankTag);
		// Unlike runModeShared, this path never builds the texture bank, so it must already exist
		// under the live tag or name.
		GameObject tbObject = GameObject.Find(textureBankTag);
		if(!tbObject)
		{
			tbObject = GameObject.FindWithTag( textureBankTag);
		}
		TextureController txBank = tbObject.GetComponent<TextureController>();
		Instance.calculateOffsets(txBank.gpsDataOrigin.x, txBank.gpsDataOrigin.y, txBank.gpsXZone);
		
		packetProcessor = PacketProcessor.GetPacketProcessor(StartupConfig.Instance.packetProcessorType);
		forceFleetRacing = txBank.fleetRacing;
		forceLVFleetRacing = txBank.lvFleetRacing;
		
		// Terrain is requested straight from the bank here, bypassing the bTerrainActive check in
		// callLoadTerrain.
		StartCoroutine(txBank.ReturnTerrain());
		
		this.maxRaces = txBank.getMaxLiveRaces();
		
		serverLink.StartLive();
		
		// waterPlaneLocSet is cleared so the next race repositions the water plane.
		runMode = LIVE;
		waterPlaneLocSet = false;
	}
	
	public IEnumerator loadPatchesLive(string dataFolder)
	{
		if (getBoatPatchXML.Length > 0)
		{
			// The patch file is fetched from eventDirectory, using the name CreateCacheTextureBank
			// read from the bank XML.
			WWW boatPatchDataWWW = new WWW(FileLoadManager.Instance.FormDownLoadFileString(eventDirectory, getBoatPatchXML, true));
			yield return boatPatchDataWWW;

			yield return null;
			
			// A download error is logged and the coroutine ends normally. Patch data is passed on
			// only when a PatchImport instance exists.
			if (boatPatchDataWWW.error != null)
			{
				Debug.Log("Boat Patch Return: " + boatPatchDataWWW.error);
				// try to continue by doing nothing, something will hopefully load
			}
			else if (boatPatchDataWWW.text != null && PatchImport.Instance != null)
			{
				PatchImport.Instance.setXMLData(boatPatchDataWWW.text);
			}
		}
		
	}
	
	
	
	public IEnumerator CreateCacheTextureBank(string dataFolder,string tag)
	{
		// Fetches <dataFolder>/<tag>/<tag>.xml. On failure the load is cancelled through
		// runModeSharedBreak, and callers detect this because no object named tag appears.
		WWW xmlwww = new WWW(FileLoadManager.Instance.FormDownLoadFileString(dataFolder + "/" + tag + "/" + tag + ".xml", true));
		
		Debug.Log(xmlwww.url);
		yield return xmlwww;
		
		if(xmlwww.error != null){
			Debug.Log("GetTBXML Error: " + xmlwww.error);
			Debug.Log("Expected TBXML url: " + xmlwww.url);

			runModeSharedBreak("Failed to retrieve setup XML");
			methodLoading = false;
			yield break;
		}
		
		
		//set XML here
		XMLParser parser = new XMLParser();
		XMLNode xml = parser.Parse(xmlwww.text);

		XMLNode baseNode = xml.GetNode("texturebank>0");
		
		//we are cacheing
		Instance.methodLoading = true;
		
		
		XMLNode bankprefab = baseNode.GetNode("bankprefab>0");
		GameObject newTextureBankObject = null; // We only create the prefab if it actually exists
		
		if (bankprefab != null)
		{
			// Chooses a bank prefab from StartupConfig.textureBanks whose trimmed name equals the
			// XML bankprefab name; the comparison is case-sensitive. With no match, the default
			// prefab is used below.
			string textureBankPrefabTag = bankprefab.GetValue("@name").ToString();
			// Lets see if we have a prefab match
			for (int i = 0;i < StartupConfig.Instance.textureBanks.Length;i++)
			{
				if (string.Compare(StartupConfig.Instance.textureBanks[i].name.Trim(), textureBankPrefabTag) == 0)
				{
					newTextureBankObject = Instantiate(StartupConfig.Instance.textureBanks[i], Vector3.zero, Quaternion.identity) as GameObject;
				}
			}
		}
		
		XMLNode customSettings = baseNode.GetNode("customsettings>0");
		
		if (customSettings != null)
		{
			bool flyTimes = false;
			
			string flytim = customSettings.GetValue("@flytime");
			
			if (flytim != null && flytim.Length > 0)
			{
				// Boolean.Parse accepts only true or false, ignoring case, and throws on any other
				// text, which ends this coroutine.
				flyTimes = Boolean.Parse(flytim);
				
				UI_MainMenuHandler.Instance.setFlyTimePanel(flyTimes);
			}

			string patchStr = customSettings.GetValue("@boatpatch");
			
			// A customsettings block without boatpatch clears the patch name. With no
			// customsettings block at all, the name from the previous bank is kept.
			if (patchStr != null)
			{
					mboatPatchXML = patchStr;
			}
			else
			{
				mboatPatchXML = string.Empty;
			}
		}
		
		// default it
		if (newTextureBankObject == null)
				newTextureBankObject = Instantiate(configLink.TextureBankPrefab, Vector3.zero, Quaternion.identity) as GameObject; 
		// note that namings exactly match tag names, only way to find it
		newTextureBankObject.name = tag;
		
		TextureController newTextureBank = newTextureBankObject.GetComponent<TextureController>();
		
		yield return null;
		// wait a frame sync before attempting to create here ok
		yield return StartCoroutine(newTextureBank.TextureControllerFromXml(baseNode, FileLoadManager.Instance.FormDownLoadFileString(dataFolder + "/" + tag + "/", false)));
		
		yield return null;
	}
	
	public void clearTextureBank(bool returnState)
	{
		Debug.Log("Called clearTextureBank");
		// With a bank present, dismantling it receives returnState. Otherwise only the
		// memory-clear coroutine runs, and it reports back when returnState is true.
		if (textureBank != null)
		{
			textureBank.dismantleTextureBank(returnState);
			textureBank = null;
		}
		else
			StartCoroutine(doMemoryClear(returnState));
	}
	
	public void runModeSharedBreak(string reason)
	{
		// Common cancel path: re-enables the menu buttons, clears methodLoading, shows a cancelled
		// message at full progress and marks the state BREAK.
		Debug.Log("runModeSharedBreak: " + reason);
		UI_MainMenuHandler.Instance.setMenuButtons = true; // re-enable buttons
		methodLoading = false;
		UI_MainMenuHandler.Instance.setHardLoadingDetails("Load Cancelled", 1.0f, true);
		postRaceState = "BREAK";
	}

	public IEnumerator runModeShared(PostRacesMenuItem mi, bool bIsLive)
	{
		// mi is null for the live path started from StartUp and required for post-race.
		// saveRunMode lets a failed race-list download restore the mode.
		ClearAudioStreams();
		
		int saveRunMode = runMode;
		
		if (!bIsLive)
			postRaceState = "LOADING";
		else
		{
			newRaceAvaliable = false;
			postRaceState = "LIVELOADING";
		}
		
		coroutineProgress = 0.0f;

		if (bIsLive)
		{
			// Live loads are refused while a post-race load is running. The NULL state set next is
			// overwritten by BREAK inside runModeSharedBreak.
			if (serverLink.isLoadingPostRace())
			{ // this prevents poor selectiog in the gui mashing in the races
				postRaceState = "NULL";
				runModeSharedBreak("Tried to select race while another was loading");
				yield break;
			}
			
			resetOverlayInfos();
			
			if(yachtRaces.Count > 0)
				purgeAll();
			
			textureBankTag = configLink.liveTextureBank;
			eventDirectory = configLink.liveEventFolder;
		}
		else
		{
			if(yachtRaces.Count > 0)
				purgeAll();
			
			textureBankTag = mi.eventCartridge;
			eventDirectory = mi.eventFolder;
		}
		
		GameObject tbObject = GameObject.Find(textureBankTag);
		
		// dataPath points at the bank folder, <eventDirectory>/<tag>/, for later asset loads.
		dataPath = FileLoadManager.Instance.FormDownLoadFileString(eventDirectory+"/"+textureBankTag+"/", false);
		
		
		if(!tbObject)
		{
			yield return StartCoroutine(CreateCacheTextureBank(eventDirectory, textureBankTag));
			
			yield return null;
			Debug.Log("Texture bank "+textureBankTag + " found");
			yield return null;
			tbObject = GameObject.Find(textureBankTag);
			// CreateCacheTextureBank has already cancelled the load.
			if (!tbObject)
				yield break;
		}

		// Decrement memory,
		if (Instance.textureBank != null)
		{
			// Do a sanity check
			Debug.Log("Checking texturebank: " + Instance.textureBank.name);
			// A bank under another name is dismantled before the new one is assigned; a bank with
			// the same name is reused as is.
			if (Instance.textureBank.name != textureBankTag)
			{
				Debug.Log("Removing texturebank: " + Instance.textureBank.name);
				Instance.textureBank.dismantleTextureBank(false);
			}		
		}

		Instance.textureBank = tbObject.GetComponent<TextureController>();
		
		if (!Instance.textureBank.bHasCoords) {
			// Coordinates load in a separate coroutine and the loop below polls for them. If
			// bHasCoords never becomes true, this load waits indefinitely.
			StartCoroutine(Instance.textureBank.getCoordsFile());
		}
		while (!Instance.textureBank.bHasCoords) {
			yield return null;
		}
		Debug.Log("Got TextureBank Coords");
		
		// Offsets must come after the coordinates, since they convert the bank's GPS origin.
		Instance.calculateOffsets(Instance.textureBank.gpsDataOrigin.x, Instance.textureBank.gpsDataOrigin.y, Instance.textureBank.gpsXZone);
		callLoadTerrain();
		
		
		//get the titles file here:
		WWW matchInfoTitlesWWW = new WWW(FileLoadManager.Instance.FormDownLoadFileString(eventDirectory, "MatchInfoTitles.txt", true));
		yield return matchInfoTitlesWWW;

		// A missing titles file is logged as an error, but the load continues with the bank's
		// existing titles.
		if(matchInfoTitlesWWW.error != null)
		{
			Debug.LogError(matchInfoTitlesWWW.error);
		}
		else
		{
			Instance.textureBank.infoTitlesIndexString = matchInfoTitlesWWW.text;
			
			Debug.Log("Set Match Info Titles from Server");
		}

		Debug.Log("Got MatchInfoTitles");
		
		forceFleetRacing = textureBank.fleetRacing;
		forceLVFleetRacing = textureBank.lvFleetRacing;
		

		// A bank that names its own packet processor overrides the configured default.
		if (textureBank.packetProcessorType != PacketProcessorType.NONE)
		{
			packetProcessor = Instance.textureBank.GeneratePacketProcessor;
		}
		else
		{
			packetProcessor = PacketProcessor.GetPacketProcessor(StartupConfig.Instance.packetProcessorType);
		}
		
		yield return null;
		Instance.textureBank.setLeaderboardGraphics();	
		
		// The race list is reloaded only for a post-race selection whose folder differs from the
		// current postRaceDir. Reselecting the same folder reuses postRaces.
		if (mi != null && 
		    mi.eventFolder != postRaceDir && mi.eventFolder != string.Empty &&
		    mi.serverRoot != string.Empty &&
		    bIsLive == false)
		{
			postRaceDir = mi.eventFolder;
			postRaceServ = mi.serverRoot;
			
			string[] dataFileLines;

			// A server root of exactly "Resources" reads RacesList from the bundled Resources
			// TextAsset instead of downloading it.
			if (postRaceServ == "Resources")
			{
				Debug.Log(mi.eventFolder + "/RacesList");
				dataFileLines = (Resources.Load(mi.eventFolder + "/RacesList", typeof(TextAsset) ) as TextAsset).text.Split('\n');
			}
			else
			{
				StartPostRaceDataFileDownload();
				while(!postMatchWWW.isDone)
				{
					// The list download fills the first tenth of coroutineProgress; a download
					// progress of 0.5 shows as 0.05.
					coroutineProgress = 0.1f * postMatchWWW.progress;
					yield return null;
				}
				
				yield return postMatchWWW;
				
				if (postMatchWWW.error != null)
				{
					Debug.LogError(postMatchWWW.error + " " +postMatchWWW.url);
					// purgeAll may already have set MODENOTSET, so the mode from before the load
					// is restored before cancelling.
					runMode = saveRunMode;
					postRaceDir = string.Empty;
					postRaceState = "NULL";

					runModeSharedBreak("Failed loading race list");

					yield break;
				}
				
				Debug.Log("GotPostRaceData");
				postRaces = null;
				
				dataFileLines = postMatchWWW.text.Split('\n');
			}
			
			createPostRaceLookup(dataFileLines);
		}
		
		// Boat patch data, named in the bank XML, is applied before the race loads. Errors are
		// only logged.
		if (getBoatPatchXML.Length > 0)
		{
			WWW boatPatchDataWWW = new WWW(FileLoadManager.Instance.FormDownLoadFileString(eventDirectory, getBoatPatchXML, true));
			yield return boatPatchDataWWW;
			
			yield return null;
			
			if (boatPatchDataWWW.error != null)
			{
				Debug.Log("Boat Patch Return: " + boatPatchDataWWW.error);
				// try to continue by doing nothing, something will hopefully load
			}
			else if (boatPatchDataWWW.text != null && PatchImport.Instance != null)
			{
				PatchImport.Instance.setXMLData(boatPatchDataWWW.text);
			}
		}
		
		if(!bIsLive)
		{
			// The post-race load always opens the last race-list entry; with five entries that is
			// index 4.
			int idxOfPostRace = 0;
			if (postRaces.Count > 0)
				idxOfPostRace = postRaces.Count-1;
			
			serverLink.prepareLoadPostRace();
			if (postRaceServ == "Resources")
				serverLink.LoadPostRace("Resources/"+eventDirectory+"/" + ((MatchEntry)postRaces[idxOfPostRace]).dataFile);
			else
				serverLink.LoadPostRace(FileLoadManager.Instance.FormDownLoadFileString(eventDirectory, ((MatchEntry)postRaces[idxOfPostRace]).dataFile, false));
			
			
			runMode = POSTRACE;
			
		}
		else
		{
			serverLink.StartLive();
			runMode = LIVE;
		}
		
		resetOverlayInfos();
		// Requested only after the mode is set; the final argument passed is 0.
		textureBank.startReturnOcean(eventDirectory, textureBankTag, 0);
		
		Debug.Log("CompletedRunModeShared");
		
		// Completion waits for packet handling to create an active race and then for it to have
		// boats. Live loads abandon the wait if runMode leaves LIVE, but post-race loads wait with
		// no limit.
		while (Instance.activeYachtRace == null)
		{
			yield return null;

			if (bIsLive && runMode != LIVE)
			{ // Cease load!
				yield break;
			}
		}
		
		while (instance.activeYachtRace.hasBoats() == false)
		{
			yield return null;

			if (bIsLive && runMode != LIVE)
			{ // Cease load!
				yield break;
			}
		}
		
		postRaceState = "NULL";
		
		// Either the UI or the NGUI main menu is closed, depending on which handler exists.
		if (UI_MainMenuHandler.Instance != null)
			UI_MainMenuHandler.Instance.mainMenuState = false;
		else
			NGUI_MainMenuHandler.Instance.mainMenuState = false;
			
		if (CameraManager.Instance != null)
			CameraManager.Instance.setCameraMode(3);
	}
	
	public void callLoadTerrain()
	{
		// Does nothing while terrain is switched off.
		if (bTerrainActive)
			StartCoroutine(loadTerrain());
	}
	
	IEnumerator loadTerrain()
	{
		if (textureBank != null)
		{
			// With no terrain, the bank loads one. With terrain whose file differs from the
			// bank's, it is destroyed and one frame passes so the deferred Destroy completes
			// before the replacement is requested. A matching file is left alone.
			if (!terrainLink)
			{
				StartCoroutine(textureBank.ReturnTerrain());
			}
			else if (loadedTerrain != textureBank.getTerrainFileName())
			{
				Destroy(terrainLink);
				yield return null;
				
				StartCoroutine(textureBank.ReturnTerrain());
			}
		}
	}
	
	public void pushRaceData(string textureBankTag, string eventFolder, string header, string legTitle, byte[] raceData, bool bIsLive)
	{
		// methodLoading is cleared before the pushed load starts.
		Instance.methodLoading = false;
		StartCoroutine(runModePushed(textureBankTag, eventFolder, header, legTitle, raceData, bIsLive));
	}
	
	public void pushStringRaceData(string textureBankTag, string eventFolder, string header, string legTitle, string stringData, bool bIsLive)
	{
		// The data must be valid Base64; Convert throws on anything else before a load begins.
		byte[] binData = Convert.FromBase64String(stringData);
		Instance.methodLoading = false;
		StartCoroutine(runModePushed(textureBankTag, eventFolder, header, legTitle, binData, bIsLive));
	}
	
	public IEnumerator runModePushed(string pushTextureBankTag, string pushEventFolder, string header, string legendTitle, byte[] raceData, bool bIsLive)
	{
		// Same sequence as runModeShared, but driven by pushed arguments and binary race data. The
		// tag and folder are set before any check, and races are purged even if a live push is
		// then rejected.
		ClearAudioStreams();
		
		
		Debug.Log("RunModePushed");
		
		textureBankTag = pushTextureBankTag;
		eventDirectory = pushEventFolder;
		
		int saveRunMode = runMode;
		
		if (bIsLive)
			postRaceState = "LIVELOADING";
		else
			postRaceState = "LOADING";
		
		coroutineProgress = 0.0f;
		
		if(yachtRaces.Count > 0)
			purgeAll();
		
		if (bIsLive)
		{
			if (serverLink.isLoadingPostRace())
			{ // this prevents poor selectiog in the gui mashing in the races
				postRaceState = "NULL";
				Debug.Log("PLS: " + loadingTBT + ", " + loadingEvF + ", " + loadingHeader + ", " + loadingTitle + ", PRS: " + loadingPRS + ", isLive: " + bLoadingIsLive);
				runModeSharedBreak("Tried to select race while another was loading");
				yield break;
			}
			
			resetOverlayInfos();
		}
		
		// Buffer the data
		loadingTBT = pushTextureBankTag;
		loadingEvF = pushEventFolder;
		loadingHeader = header;
		loadingTitle = legendTitle;
		bLoadingIsLive = bIsLive;
		loadingPRS = postRaceState;
		
		dataPath = FileLoadManager.Instance.FormDownLoadFileString(eventDirectory+"/"+textureBankTag+"/", false);
		
		GameObject tbObject = GameObject.Find(textureBankTag);
		
		
		if(!tbObject)
		{
			Debug.Log("Creating Texture Bank from XML");
			yield return StartCoroutine(CreateCacheTextureBank(eventDirectory, textureBankTag));
			
			yield return null;
			Debug.Log("Texture bank "+textureBankTag + " found");
			yield return null;
			tbObject = GameObject.Find(textureBankTag);
			// If building the bank failed, the coroutine ends without sending OK to the native
			// side.
			if (tbObject == null)
			{
				Debug.Log("Failed to create texture bank: " + textureBankTag);
				yield break;
			}
		}
		else
		{
			Debug.Log("Texture bank "+textureBankTag + " found in files");
		}
		
		// Decrement memory,
		if (Instance.textureBank != null)
		{
			// Do a sanity check
			Debug.Log("Checking texturebank: " + Instance.textureBank.name);
			if (Instance.textureBank.name != textureBankTag)
			{
				Debug.Log("Removing texturebank: " + Instance.textureBank.name);
				Instance.textureBank.dismantleTextureBank(false);
			}		
		}
		
		Instance.textureBank = tbObject.GetComponent<TextureController>();
		
		if (!Instance.textureBank.bHasCoords) {
			// Here the coordinate download is awaited directly, and the poll loop only covers a
			// bank that sets the flag later.
			yield return StartCoroutine(Instance.textureBank.getCoordsFile());
		}
		while (!Instance.textureBank.bHasCoords) {
			yield return null;
		}
		Debug.Log("Got TextureBank Coords: " + Instance.textureBank.gpsDataOrigin);
		
		Instance.calculateOffsets(Instance.textureBank.gpsDataOrigin.x, Instance.textureBank.gpsDataOrigin.y, Instance.textureBank.gpsXZone);
		
		callLoadTerrain();
		
		forceFleetRacing = textureBank.fleetRacing;
		forceLVFleetRacing = textureBank.lvFleetRacing;



		if (textureBank.packetProcessorType != PacketProcessorType.NONE)
		{
			packetProcessor = Instance.textureBank.GeneratePacketProcessor;
		}
		else
		{
			packetProcessor = PacketProcessor.GetPacketProcessor(StartupConfig.Instance.packetProcessorType);
		}
		
		Instance.textureBank.setLeaderboardGraphics();	
		
		
		if(!bIsLive)
		{			
			// runMode is set before the binary data is opened, and the open is awaited, so
			// post-race data is in place before OK is sent.
			runMode = POSTRACE;
			serverLink.prepareLoadPostRace();
			yield return StartCoroutine(serverLink.openBinaryFile(raceData));
			
		}
		else
		{
			runMode = LIVE;
		}
		resetOverlayInfos();
		
		postRaceState = "NULL";
		textureBank.startReturnOcean(eventDirectory, textureBankTag, 0);
		
		Debug.Log("CompletedRunModePushed");
		
		// Native side is told OK twice: once when setup finishes, and again once the race has
		// boats and the menu is closed. Neither wait loop here aborts.
		nativeProxy.Instance.SendOK();
		
		while (Instance.activeYachtRace == null)
		{
			yield return null;
		}
		
		// Titles are pushed as soon as a race exists, before its boats arrive.
		Instance.activeYachtRace.pushTitles(header, legendTitle);
		
		while (instance.activeYachtRace.hasBoats() == false)
		{
			yield return null;
		}
		
		if (CameraManager.Instance != null)
			CameraManager.Instance.setCameraMode(3);
		
		UI_MainMenuHandler.Instance.mainMenuState = false;
		
		nativeProxy.Instance.SendOK();
	}
	
	public bool setPostRace(int dataFileIdx)
	{
		bool retState = true;
		if (UI_MainMenuHandler.Instance != null)
			UI_MainMenuHandler.Instance.mainMenuState = true;
		else
			NGUI_MainMenuHandler.Instance.mainMenuState = true;
		
		if (yachtRaces.Count > 0)
			purgeAll();
		
		try
		{
			waterPlaneLocSet = false;
			
			// Any exception yields false, such as a null postRaces, an index out of range or a
			// non-MatchEntry element. True means only that LoadPostRace was called without
			// throwing.
			serverLink.LoadPostRace(FileLoadManager.Instance.FormDownLoadFileString(postRaceDir, ((MatchEntry)postRaces[dataFileIdx]).dataFile, false));
		} catch (Exception) {
			retState = false;
		}
		
		return retState;
	}
	
	public void refreshRacesList()
	{
		// Reuses the current server and folder, so it does nothing until a post-race folder has
		// been set.
		StartCoroutine(LoadPostRaceDataFile());
	}

	public string[] getInfoTitles()
	{
		if (activeYachtRace)
			return activeYachtRace.InfoTitles;
		else
			return (new string[]{string.Empty, string.Empty, string.Empty});
	}

	public int[] GetRaceDayFlightNumber()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceDayFlightNumber;
		else
			return (new int[]{-1, -1, -1});
	}
	
	/***************************************MORE CHANGES IN TRAJECTORY MARKERS START************************/
	public void drawTrajMarks(int type)
	{
		// Trails is bit 64, so the AND is either 0 or 64 and the comparison with 1 is true exactly
		// when trails are on.
		if (activeYachtRace && (overlayInfosState & overlayInfoTrails) > 1)
		{
			activeYachtRace.drawTrajMarks(type);
		}
	}
	/***************************************MORE CHANGES IN TRAJECTORY MARKERS END************************/
	
	public string[] getMessages()
	{
		// Without a race, three empty strings are returned, matching the three-slot layout of
		// getInfoTitles.
		if (activeYachtRace)
			return activeYachtRace.getMessages();
		else
			return (new string[]{string.Empty, string.Empty, string.Empty});
	}
	
	public Vector3 getBlueBoatPos()
	{
		if (activeYachtRace)
			return activeYachtRace.getBlueBoatPos();
		else
			return Vector3.zero;
	}
	public Vector3 getYellowBoatPos()
	{
		if (activeYachtRace)
			return activeYachtRace.getYellowBoatPos();
		else
			return Vector3.zero;
	}
	
	public int[] getMessageSizes()
	{
		if (activeYachtRace)
			return activeYachtRace.getMessageSizes();
		else
			return (new int[]{10, 10, 10});
	}

	public bool IsSpeedTrial()
	{
		if (activeYachtRace)
			return activeYachtRace.speedTrials;
		else
			return false;
	}

	public float GetElapsedSpeedTrialTime()
	{
		if (activeYachtRace)
			return activeYachtRace.SpeedTrialTime;
		else
			return 0.0f;
	}

	public bool SpeedTrialClockVisible()
	{
		if (activeYachtRace)
			return activeYachtRace.SpeedTrialClockVisible;
		else
			return false;
	}

	public int getStatus()
	{
		if (activeYachtRace)
			return activeYachtRace.getStatus();
		else
			return 0;
	}
	
	public float getMaxLegFraction()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.getMaxLegFraction();
		else
			return 0.0f;
	}
	
	public float getTimeSinceLastMark()
	{
		// Passes currentLeg - 1, so on leg 0 the time controller receives mark index -1.
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.getTimeSinceMark(activeYachtRace.currentLeg-1);
		else
			return 0.0f;
	}
	
	public float getTimeSinceMark(int i)
	{
		// Expects an active race; unlike its neighbours it has no fallback.
		return activeYachtRace.RaceTimeLink.getTimeSinceMark(i);
	}
	
	public bool thisMarkValid(int i)
	{
		if (activeYachtRace)
		{
			// A mark time of exactly 100000 is reported as invalid.
			if (activeYachtRace.RaceTimeLink.getTimeAtMark(i) == 100000.0f)
				return false;
			else
				return true;
		}
		
		return false;
	}
	
	public bool thisMarkSet(int i)
	{
		if (activeYachtRace)
		{
			return activeYachtRace.RaceTimeLink.getMarkSet(i);
		}
		
		return false;
	}

	public bool nextMarkValid()
	{
		if (activeYachtRace)
		{
			if (activeYachtRace.RaceTimeLink.getTimeAtMark(activeYachtRace.currentLeg) == 100000.0f)
				return false;
			else
				return true;
		}
		
		return false;
	}
	
	public float getTimeAtNextMark()
	{
		if (activeYachtRace)
		{
			return activeYachtRace.RaceTimeLink.getTimeAtMark(activeYachtRace.currentLeg);
		}
		else
			return 0.0f;
	}
	
	public float getTimeAtPreviousMark()
	{
		// Leg 0 has no previous mark and returns 0.
		if (activeYachtRace && activeYachtRace.currentLeg > 0)
		{
			return activeYachtRace.RaceTimeLink.getTimeAtMark(activeYachtRace.currentLeg-1);
		}
		else
			return 0.0f;
	}
	
	public float getTimeAtMark(int i)
	{
		if (activeYachtRace && i >= 0)
		{
			return activeYachtRace.RaceTimeLink.getTimeAtMark(i);
		}
		else
			return 0.0f;
	}
	
	public int GetMarkAtTime(float t)
	{
		if (activeYachtRace)
		{
			return activeYachtRace.RaceTimeLink.GetMarkAtTime(t);
		}
		else
			return 0;
		
	}
	
	public float totalTime()
	{
		if (activeYachtRace)
		{
			return activeYachtRace.RaceTimeLink.totalTime();
		}
		else
			return 0.0f;
	}

	public void toTime(float tm)
	{
		if (activeYachtRace)
		{
			// Playback commands act on the TimeController attached to the active race's
			// GameObject.
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			timeCont.toTime(tm);
		}
	}
	
	public void toTimeAbs(float tm)
	{
		if (activeYachtRace)
		{
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			timeCont.toTimeAbs(tm);
		}
	}
	
	public void rewind()
	{
		if (activeYachtRace)
		{
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			timeCont.rewind();
		}
	}
	public void rewindStart()
	{
		if (activeYachtRace)
		{
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			timeCont.toStart();
		}
	}
	
	public void jumpToEndOfLeg(int i)
	{
		if (activeYachtRace)
		{
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			timeCont.toMark(i);
		}
	}

	public void jumpToEndOfLegOffset(int i, float timeOffset)
	{
		if (activeYachtRace)
		{
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			timeCont.toMarkOffset(i, timeOffset);
		}
	}

	public void toRaceFinish()
	{
		if (activeYachtRace)
		{
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			// The finish is addressed as mark index numLegs.
			timeCont.toMark(activeYachtRace.numLegs());		
		}
	}
	
	public void end()
	{
		if (activeYachtRace)
		{
			TimeController timeCont = activeYachtRace.GetComponent<TimeController>();
			timeCont.toEnd();
		}
	}
	

	/*************************************************************CHANGES IN HIDING OLD LINES START************************/
	public void HideOldLines(bool hide)
	{
		// Sent to this GameObject and its children, including any race objects parented under it.
		BroadcastMessage("HideLines", hide);
	}
	/*********CHANGES IN HIDING OLD LINES END************/
	
	public Vector3 getTopMark()
	{
		if (activeYachtRace)
			return activeYachtRace.getTopMark();
		else
			return Vector3.zero;
	}
	
	public float getCourseLength()
	{
		if (activeYachtRace)
			return activeYachtRace.getCourseLength();
		else
			return 0.0f;
	}

	public Vector3[] getLegEnds()
	{
		if (activeYachtRace)
			return activeYachtRace.getLegEnds();
		else
			return (new Vector3[]{Vector3.zero, Vector3.zero});
	}
	
	public Vector3[] getEndsAtLeg(int thisLeg)
	{
		if (activeYachtRace)
			return activeYachtRace.getEndsAtLeg(thisLeg);
		else
			return (new Vector3[]{Vector3.zero, Vector3.zero});
	}
	
	public float getCourseAngle()
	{
		// Without a race, course and wind rotations default to 180 and lay-line angles to 45.
		if (activeYachtRace)
			return activeYachtRace.courseAngle;
		else
			return 180.0f;
	}
	
	public float getWindRot()
	{
		if (activeYachtRace)
			return activeYachtRace.getWindRot();
		else
			return 180.0f;
	}
	
	public float GetLayLinesAngleUW()
	{
		if (activeYachtRace)
			return activeYachtRace.GetLayLinesAngleUW();
		else
			return 45.0f;
	}
	
	public float GetLayLinesAngleDW()
	{
		if (activeYachtRace)
			return activeYachtRace.GetLayLinesAngleDW();
		else
			return 45.0f;
	}
	
	public float getLegProg()
	{
		if (activeYachtRace)
			return activeYachtRace.getLegProg();
		else
			return 0.0f;
	}
	
	public float getActiveLegProg()
	{
		if (activeYachtRace)
			return activeYachtRace.getActiveLegProg();
		else
			return 0.0f;
	}
	
	public YachtRace getActiveYachtRace()
	{
		if (activeYachtRace)
			return activeYachtRace;
		else
			return null;
	}
	
	public float activeRaceProgress()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.getRaceProgress();
		else
			return 0.0f;
	}
	
	public int numLegs()
	{
		if (activeYachtRace)
			return activeYachtRace.numLegs();
		else
			return 0;
	}
	
	public bool allBoatsSameLeg()
	{
		if (activeYachtRace)
		{
			// Without a race or boats, this and leadingBoatsSameLeg report true.
			if(activeYachtRace.hasBoats())
				return activeYachtRace.allBoatsSameLeg();
			else
				return true;
		}
		else
			return true;
	}
	
	public bool leadingBoatsSameLeg()
	{
		if (activeYachtRace)
		{
			if(activeYachtRace.hasBoats())
				return activeYachtRace.leadingBoatsSameLeg();
			else
				return true;
		}
		else
			return true;
		
	}
	
	public bool hasBoats()
	{
		if (activeYachtRace)
			return activeYachtRace.hasBoats();
		else
			return false;
	}
	
	public int boatCount()
	{
		if (activeYachtRace)
			return activeYachtRace.boatCount();
		else
			return 0;
	}
	
	public int getCurrentLeg()
	{
		if(activeYachtRace)
			return activeYachtRace.getCurrentLeg();
		else
			return 0;
	}
	
	public bool loadingRelease()
	{
		// Mirrors connecting: true until the active race has a boat.
		return connecting();
	}

	public string getMarkLabel()
	{
		// Expects an active race. With 3 legs, currentLeg 4 shows FINISH. When every boat is on
		// the same leg and leg progress exceeds 0.9, the upcoming mark is shown (currentLeg 2
		// gives MARK 2); otherwise the last rounded one (currentLeg 2 gives MARK 1, currentLeg 1
		// gives START).
		if (activeYachtRace.currentLeg == activeYachtRace.legs +1)
			return "FINISH";

		if (activeYachtRace.allBoatsSameLeg() && (activeYachtRace.getLegProg() > 0.9f))
		{
			if (activeYachtRace.currentLeg == 0)
				return "START";
			
			return "MARK " + (activeYachtRace.currentLeg);
			
		}
		else
		{
			if (activeYachtRace.currentLeg-1 <= 0)
				return "START";
			
			return "MARK " + (activeYachtRace.currentLeg-1);
		}
	}
	
	public bool connecting()
	{
		if (activeYachtRace && activeYachtRace.hasBoat())
			return false;
		else
			return true;
		
	}
	
	public float[] getBoatSpds()
	{
		if (activeYachtRace)
			return activeYachtRace.getBoatSpds();
		else
			return new float[]{0.0f, 0.0f};
	}
	
	public string[] getTeamNames()
	{
		if (activeYachtRace)
		{
			return activeYachtRace.getTeams();
		}
		else
			return null;
	}
	
	public float[] getSignedMarkDeltas()
	{
		if (activeYachtRace)
		{
			return activeYachtRace.getMarkDeltas();
		}
		else
			return (new float[]{100000.0f, 100000.0f, 100000.0f, 100000.0f, 100000.0f});
	}
	
	public float getMarkDelta(int mark)
	{
		// Mark 0 and negative marks return 0.
		if (activeYachtRace && mark>0)
		{
			return activeYachtRace.getMarkDelta(mark);
		}
		return 0.0f;
	}
	
	public bool timeWithinRaceTime(float time)
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.timeWithinRaceTime(time);
		else
			return false;
	}
	
	public float getRaceElapsedTime()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.getRaceElapsedTime();
		else
			return 0.0f;
	}
	
	public float getRaceTime()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.raceTime;
		else
			return 0.0f;
	}
	
	public float getRaceMinTime()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.minTime;
		else
			return 0.0f;
	}
	
	public float getRaceMaxTime()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.maxTime;
		else
			return 0.0f;
	}
	
	public float getRaceStartTime()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.raceStartTime;
		else
			return 0.0f;
	}
	
	public string getRaceStartDateTime()
	{
		if (activeYachtRace)
			return activeYachtRace.RaceTimeLink.getRaceStartDateTime();
		else
			return 0.0f + string.Empty;
	}
	
	public bool isLive()
	{
		if (runMode == LIVE)
			return true;
		else
			return false;
	}
	
	public bool isStartAreaReady()
	{
		if (activeYachtRace)
			return activeYachtRace.isStartAreaReady();
		else
			return false;
	}
	
	public Vector3[] getStartlineBuoysPos()
	{
		if (activeYachtRace)
			return activeYachtRace.getStartlineBuoysPos();
		else
			return null;
	}

	public Vector3[] getFinishLineBuoysPos()
	{
		if (activeYachtRace)
			return activeYachtRace.getFinishLineBuoysPos();
		else
			return new Vector3[]{Vector3.zero, Vector3.zero};
	}
	
	public float GetMaxDistance()
	{
		if (activeYachtRace)
			return activeYachtRace.GetMaxDistance();
		else
			return 20.0f;
	}

	public float getTargetedDistance(int thisMany)
	{
		if (activeYachtRace)
		{
			// Counts from 1 to yachts.Count - 1 ask for the targeted distance; 0 or the full count
			// fall back to the maximum distance. With 3 yachts, 2 is targeted and 3 is maximum.
			if (thisMany != 0 && thisMany < activeYachtRace.yachts.Count)
				return activeYachtRace.getTargetedDistance(thisMany, activeYachtRace.RaceTimeLink.raceTime);

			return activeYachtRace.GetMaxDistance();
		}
		else
			return 20.0f;
	}
	
	public Vector3 GetCenterOfMass()
	{
		if (activeYachtRace)
			return activeYachtRace.getCentreOfMass();
		else
			return Vector3.zero;
	}
	
	public Vector3 getAC500Centre()
	{
		if(activeYachtRace)
			return activeYachtRace.getAC500Centre();
		else
			return Vector3.zero;
	}	
	
	public Vector3 getAverageCentre()
	{
		if(activeYachtRace)
		{
        // Speed trials use the AC500 centre instead of the average centre.
        if (activeYachtRace.speedTrials)
          return activeYachtRace.getAC500Centre();

			return activeYachtRace.getAverageCentre();
		}
		else
			return Vector3.zero;
	}	
	
	public Vector3 getAverageFirst(int firstNumber)
	{
		if(activeYachtRace)
		{
        if (activeYachtRace.speedTrials)
          return activeYachtRace.getAC500Centre();

			// Same range rule as getTargetedDistance: a partial count averages the first yachts,
			// and 0 or all yachts use the full average.
			if (firstNumber != 0 && firstNumber < activeYachtRace.yachts.Count)
				return activeYachtRace.getAverageFirst(firstNumber, activeYachtRace.RaceTimeLink.raceTime);

			return activeYachtRace.getAverageCentre();
		}
		else
			return Vector3.zero;
	}
	
	public bool HasActiveYachtRace()
	{
		if (activeYachtRace)
			return true;
		
		return false;
	}
	
	public int GetRaceID()
	{
		if (activeYachtRace)
			return activeYachtRace.ID;
		
		return -1;
	}
	
	public void activateYachtRace(int idx)
	{
		// An out-of-range index leaves the selection unchanged but still broadcasts Renew.
		if (idx < yachtRaces.Count && idx >= 0)
		{
			activeYachtRace = yachtRaces[idx].GetComponent<YachtRace>();
			yachtRaces[idx].GetComponent<Active>().activeCurrently = true;
			yachtRaces[idx].GetComponent<Active>().updateActive();
			activeYRIndex = idx;
			this.activeRaceID = activeYachtRace.ID;
		}
		
		BroadcastMessage("Renew", null, SendMessageOptions.DontRequireReceiver);
	}
	
	private void purge()
	{
		Debug.Log("Purging Race");
		// Removes the lowest-ID race at index 0 and records its ID, so late packets for it are
		// ignored. If it was active, the selection is cleared. Otherwise activeYRIndex shifts
		// down, for example 2 becomes 1.
		YachtRace toBePurged = yachtRaces[0].GetComponent<YachtRace>();
		purgedRIDs.Add(toBePurged.ID, "Dummy");
		if (activeYachtRace == toBePurged)
		{
			activeYachtRace = null; 
			activeRaceID = -1;
		}
		toBePurged.ClearAudioStreams();
		Destroy(yachtRaces[0]); 
		yachtRaces.RemoveAt(0); 
		Debug.Log("Removed Race 0"); 

		if (activeYRIndex > 0)
			activeYRIndex--;
	}

	public void hardPurge()
	{
		// Reopens the main menu before clearing every race.
		UI_MainMenuHandler.Instance.mainMenuState = true;
		purgeAll();
	}
	
	private void purgeAll()
	{
		Debug.Log("Doing Purge All");
		// Selection is cleared before destroying, so getters fall back immediately. Destroy is
		// deferred by Unity until the end of the frame.
		activeYachtRace = null;
		activeRaceID = -1;
		
		if (yachtRaces != null && yachtRaces.Count > 0)
		{
			ClearAudioStreams();
			for(int i=0; i<yachtRaces.Count; i++)
			{
				Destroy(yachtRaces[i]);
			}
		}
		
		yachtRaces.Clear();
		// Clearing the purged IDs lets packets for those races create them again.
		purgedRIDs.Clear();
		
		// Any load that purges passes through MODENOTSET, which load failures restore from their
		// saved value.
		runMode = MODENOTSET;
		
		BroadcastMessage("Renew", null, SendMessageOptions.DontRequireReceiver);
	}
	
	#endregion
	
	//*********************MEMORY START *********************//
	public void triggerMemoryClear(bool returnState)
	{
		// Native callers pass returnState to receive SendCleanedUp when the clear finishes.
		Debug.Log("triggerMemoryClear: " + returnState);
		StartCoroutine(doMemoryClear(returnState));
	}
	
	public IEnumerator doMemoryClear(bool returnState)
	{
		Debug.Log("Stripping Memory");
		// Waits a frame, collects GC generations 0 to 2, then asks Unity to unload unused assets.
		// That unload runs asynchronously and is not awaited, so the following frames are only a
		// short delay before reporting.
		yield return null;
		GC.Collect(0);
		GC.Collect(1);
		GC.Collect(2);
		Resources.UnloadUnusedAssets();
		yield return null;
		
		if (returnState)
		{
			yield return null;
			nativeProxy.Instance.SendCleanedUp();
			Debug.Log("Returning State - Dana, this should be working");
		}
	}
	//*********************MEMORY END *********************//
	
	public static string d2h(int dec)
	{
		// Formats as uppercase hex: 255 gives "0xFF", and -1 gives "0xFFFFFFFF" from its
		// two's-complement form.
		return "0x" +  dec.ToString("X");
	}
	
	//*********************PACKET PROCESSOR START************************//
	public void processPacket(byte[] packet, bool processForward)
	{
		// Byte 0 selects the handling. Types 0 to 4 are control messages handled here; byte 186
		// marks audio data; anything else is race data routed by the race ID the packet processor
		// extracts.
		if (packet == null || packet.Length == 0)
			return;
		
		// Audio packets need existing races to receive them, so with none they are dropped.
		if (packet[0] == 186 && yachtRaces.Count == 0)
			return;
		
		if (packet[0] == 0)//we are instructed to reload the web page
		{
			if(Application.isWebPlayer)
			{
				Application.ExternalEval("window.location.reload()");
			}
			return;
		}
		
		if (packet[0] == 1)//we are instructed to become live
		{
			// Resetting to MODENOTSET first makes setRunModeLive's already-live guard pass,
			// forcing a full live restart.
			setRunModeNotSet();
			setRunModeLive();
			return;
		}
		
		if (packet[0] == 2)//we are given a string for the baseline key
		{
			// Byte 4 gives the string length and the text starts at byte 5. A 10-byte packet with
			// length 6 needs 11 bytes and is rejected. Byte 3 selects which baseline string is
			// set.
			if (packet.Length < 5 || 5 + packet[4] > packet.Length)
				return;
			
			ASCIIEncoding asc = new ASCIIEncoding();
			string baseline = asc.GetString(packet, 5, packet[4]);
			int state = packet[3];
			
			try
			{
				switch(state)
				{
				case 1:
					UI_BaselineKey.Instance.setStrings(baseline, null);
					break;
				case 2:
					UI_BaselineKey.Instance.setStrings(null, baseline);
					break;
				default:
					break;
				}
			}
			catch (Exception)
			{
				
			}
			return;
		}

		if (packet[0] == 3) // splash screen messaging
		{
			// Same layout one byte later: length in byte 5, text from byte 6.
			if (packet.Length < 6 || 6 + packet[5] > packet.Length)
				return;
			
			ASCIIEncoding asc = new ASCIIEncoding();
			this.splashScreenMessage = asc.GetString(packet, 6, packet[5]);
			
			Debug.Log(packet[0] + " " + this.splashScreenMessage);
			return;
		}
		
		if (packet[0] == 4)
		{
			Debug.Log("Showing/hiding Baseline");
			try
			{
				if (packet[3] > 0) {
					UI_BaselineKey.Instance.Show();
				} else {
					UI_BaselineKey.Instance.Hide();
				}
			}
			catch (Exception)
			{
				
			}
			return;
		}
		
		
		// Filters apply in order: the skipped race, purged IDs, then, in live mode only, the
		// ignored classes. The class is the last decimal digit of the ID, so ID 123 is class 3.
		int passID = packetProcessor.GetRaceIDFromPacket(packet);

		if (passID == skipRace)
		{
			// ignoring data destined for this race
			return;
		}
		
		if (purgedRIDs.ContainsKey(passID))
		{
			return;
		}
		
		if (runMode == LIVE)
		{
			if ((passID % 10 == YachtRace.TP52 && configLink.ignoreTP52) ||
			    (passID % 10 == YachtRace.GP42 && configLink.ignoreGP42))
			{
				// Ignored classes are added to purgedRIDs so later packets stop at the earlier
				// check.
				purgedRIDs.Add(passID, "Dummy");
				return;
			}
		}
		
		int i=0;
		bool done = false;
		
		if (packet[0] == 186)
		{
			if (packet.Length < 2)
				return;
			
			foreach(GameObject ya in yachtRaces)
			{
				// Every race receives each audio packet; byte 1 picks the version, and any version
				// other than 1 or 2 is ignored.
				int audioVersion = packet[1];
				
				if (audioVersion == 2)
					ya.GetComponent<YachtRace>().ProcessAudioPacketV2(ya.GetComponent<YachtRace>(), packet, processForward);
				else if(audioVersion == 1)
					ya.GetComponent<YachtRace>().ProcessAudioPacketV1(ya.GetComponent<YachtRace>(), packet, processForward);
			}
		}
		else
		{
			// The active race gets the first try. If it declines, every race is offered the packet
			// in list order, which includes the active one again, until one accepts.
			if(activeYachtRace)
				done = activeYachtRace.processPacket(packet, processForward);
			
			while(i<yachtRaces.Count && !done)
			{
				YachtRace runner = yachtRaces[i].GetComponent<YachtRace>();
				
				done = runner.processPacket(packet, processForward);
				
				// In live mode a race that accepts a packet refreshes its Active state.
				if (done == true && runMode == LIVE)
				{
					yachtRaces[i].GetComponent<Active>().updateActive();
				}
				
				i++;
			}
			
			if(done == false)
			{
				// No race accepted, so a new one is created. At the cap, for example 2 races with
				// maxRaces 2, the index-0 race is purged first.
				if(yachtRaces.Count >= maxRaces)
					purge();
				
				GameObject newRace = Instantiate(racePrefab);
				
				Debug.Log("Creating race: " + passID);
				
				if (passID == 264)
					ServerData.checkLine(packet);

				// The new race starts inactive and gets the shared packet processors before its
				// first packet, so it can parse it.
				newRace.GetComponent<Active>().setActiveCurrently(false);
				YachtRace newYR = newRace.GetComponent<YachtRace>();
				
				newYR.PackProcr = this.packetProcessor;
				newYR.WriteOutPackProcr = this.writeOutPacketProcessor;
				
				newYR.setKey(passID);
				newYR.processPacket(packet, processForward);
				
				// A prompt is raised only when other races already exist; the first race is
				// activated silently below.
				if (yachtRaces.Count > 0)
				{
					UI_MainMenuHandler.Instance.promptLiveRace();
					newRaceAvaliable = true;
					newRaceID = passID;
				}
				else
					newRaceAvaliable = false;
				
				if(yachtRaces.Count == 0)
				{
					yachtRaces.Add(newRace);
					activeYachtRace = newRace.GetComponent<YachtRace>();
					newRace.GetComponent<Active>().setActiveCurrently(true);
					activeRaceID = activeYachtRace.ID;
					activeYRIndex = 0;
				}
				else
				{
					//put it in place
					for(i=0; i<yachtRaces.Count; i++)
					{
						YachtRace inList = yachtRaces[i].GetComponent<YachtRace>();
						
						// Keeps the list in ascending ID order. With IDs [10, 30], ID 5 goes to
						// index 0, ID 20 to index 1 (an active index of 1 or more shifts up), and
						// ID 40 is appended because it exceeds the last entry.
						if (i==0 && passID<inList.ID)
						{
							yachtRaces.Insert(0, newRace);
							
							// If no race is active, for example after purge removed it, the
							// inserted race becomes active.
							if (!activeYachtRace)
							{
								activateYachtRace(i);
							}
							else
							{
								activeYRIndex++;
							}
							break;
						}
						
						if (i>0 && passID<inList.ID)
						{
							yachtRaces.Insert(i, newRace);
							
							if (!activeYachtRace)
							{
								activateYachtRace(i);
							}
							else
							{
								if (activeYRIndex >= i)
									activeYRIndex++;
							}
							break;
						}
						
						if (i==yachtRaces.Count-1 && passID>inList.ID)
						{
							//add at end
							yachtRaces.Add(newRace);
							
							if (!activeYachtRace)
							{
								// i + 1 is the index of the entry just appended.
								activateYachtRace(i + 1);
							}
						}
					}
				}
			}
		}
	}
	//**********************PACKET PROCESSOR END ************************//
}
