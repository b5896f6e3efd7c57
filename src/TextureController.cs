/*
 * Holds a racing event's venue settings and yacht list, and loads the textures, terrain and ocean
 * assets those settings name. TextureControllerFromXml fills the fields from an XML node:
 * processor type, race flags, image names, GPS origin, per-platform terrain file names and yacht
 * entries. Images are downloaded through findObject into the shared thisTex field. ReturnTerrain
 * fetches the coordinates file when needed, downloads and places the terrain, and records the file
 * name in StateController so an unchanged terrain is not loaded twice; ReturnOcean does the same
 * for the ocean texture. Other members answer lookups by boat index, bow number or team, and
 * dismantleTextureBank tears everything down and finally destroys this object.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Because of this attribute Awake and Update also run in the editor, so sorting by sortType takes
/// effect while the component is edited.
/// </summary>
[ExecuteInEditMode]
public class TextureController : MonoBehaviour {

	// Define some XML elements:
	public bool bGenerateXML;

	public PacketProcessorType packetProcessorType;

	private string mInfoTitlesIndexString = string.Empty;
	
	// Enumerators
	public enum enSortType
	{
		NAME,
		BOWNUMBER,
		REVERSEBOWNUMBER
	}; 
	
	// Public variables 
	public string infoTitlesIndexString
	{
		get { return mInfoTitlesIndexString; }
		set {mInfoTitlesIndexString = value;}
	}
	
	public bool bHasCoords
	{
		get	{ return mbHasCoords; } 
		set { mbHasCoords = value; } 
	}
		
	private bool colourMatchBoatLabels;
	public bool fleetRacing, lvFleetRacing;
	public int maxLiveRaces;
	
	public GameObject prefab;
	
	public GameObject[] selectableYachts;
	
	public GameObject 	buoyPrefab;
	public GameObject 	windPrefab;

	public Texture2D	colorBoard;
	public TextAsset	yachtEntryList;
	
	public Texture2D	eventBowSticker;
	
	public enSortType	sortType;
	
	private enSortType lastSortType;
	
	public yachtEntry[] yachtEntries;
	
	public Texture2D legendHeader;

	public 	string dataFolder;
	/// <summary>
	/// Replaces dataFolder in ReturnTerrain when StartupConfig asks for development terrain.
	/// </summary>
	private string devDataFolder = "devterrain";
	public 	int gpsXZone;
	public 	Vector2 gpsDataOrigin 		= Vector2.zero;
	/// <summary>
	/// File names per platform plus the coords and ocean files; filled from the terrain node of the
	/// XML.
	/// </summary>
	public 	terrainFile terrainFiles 	= new terrainFile();
	public	GameObject venueTerrain;	
	/// <summary>
	/// Set once processCoordsData has run, so ReturnTerrain downloads the coordinates file at most
	/// once per loaded state.
	/// </summary>
	private	bool mbHasCoords;
	private	Vector3 terrainPos;
	/// <summary>
	/// Used as the terrain rotation when the coords file has no rotation line.
	/// </summary>
	private	Vector3 terrainRot 			= new Vector3(270,180,0);
	private	Vector3 terrainScale 		= Vector3.one;
	
	private string loadedOcean 					= "none";
	private Texture2D[] crewTextures;
	private WWW www;
	/// <summary>
	/// Kept between calls: ReturnTerrain reuses an existing loader, and ReleaseAssetBundle waits
	/// for it and disposes it.
	/// </summary>
	private ResourceLoader terrainLoader = null;
	private WWW coordsWWW;

	private Texture2D combinedTex;
	private bool returning = false;
	private	Vector3	mCoastLineTarget = Vector3.zero;
	
	public	Vector3 coastlineTarget {
		get { return mCoastLineTarget; }
		set { mCoastLineTarget = value; }
	}
	
	private 	double	mOffsetX;
	private 	double	mOffsetY;
	private 	int		mOffsetZone;
	public 		bool	bCalcOffset;

	/// <summary>
	/// Shared output slot: findObject and ReturnTerrain write the loaded texture here, and each
	/// caller must read it before starting the next load, which overwrites it.
	/// </summary>
	private Texture2D thisTex;

	/// <summary>
	/// Returns the first selectable model whose object name equals the entry's overrideModel; with
	/// no list, or no match, the default prefab is used.
	/// </summary>
	public	GameObject getYachtPrefab(int yachtNum) {
		if (selectableYachts != null && selectableYachts.Length > 0) {
			for (int i=0; i<selectableYachts.Length; i++) {
				if (selectableYachts[i].name == yachtEntries[yachtNum].overrideModel) {
					return selectableYachts[i];
				}
			}
		}
		return prefab;
	}
	
	/// <summary>
	/// Asks PacketProcessor for a processor matching the current packetProcessorType on each read.
	/// </summary>
	public PacketProcessor GeneratePacketProcessor {
		get { return PacketProcessor.GetPacketProcessor(packetProcessorType);}
	}
		
	public void setLeaderboardGraphics(){
		StartCoroutine(SetLeaderboardGraphics());
	}

	/// <summary>
	/// Polls once per frame until the leaderboard singleton exists, then hands it the legend header
	/// texture.
	/// </summary>
	IEnumerator SetLeaderboardGraphics(){		
		while (NGUILeaderBoard.Instance == null){
			yield return null;
		}
		
		NGUILeaderBoard.Instance.SetGraphics(legendHeader);
		
		yield return null;
	}

	void OnDestroy (){
	}
	
	/// <summary>
	/// The yacht list is dropped at once; terrain release and self-destruction finish later inside
	/// the coroutine.
	/// </summary>
	public void dismantleTextureBank(bool returnState)
	{
		Debug.Log("Removing TextureBank: " + gameObject.name);
		yachtEntries = null;
		StartCoroutine(ReleaseAssetBundle(returnState));
	}
	
	void Awake (){
		// Only in play mode is the object kept across scene loads; in edit mode Awake also runs
		// and must not do this.
		if (Application.isPlaying) {
			DontDestroyOnLoad(this);
		}
		// If we already have a TextureBank set - populate entries
		if (yachtEntryList != null) {
			populateYachtEntries();
		}
	}
	
	/// <summary>
	/// Each line of the text asset has the form name;label;flag;hover and overwrites the fields of
	/// the existing entry at the same index; no entries are created here.
	/// </summary>
	private void populateYachtEntries() {
		
		// Split the Textfile into lines
		string[] yachtEntryLines = yachtEntryList.text.Split('\n');
		
		for (int i = 0; i < yachtEntryLines.Length; i++) {
			
			// Split by delimeter semicolon
			string[] tokens = yachtEntryLines[i].Split(';');
			
			// If our name is too long
			string tName = tokens[0];
			// Long names are cut to nameTrimLength-2 characters plus "...", e.g. a trim length of
			// 10 turns the 17-character "Team Alpha Racing" into "Team Alp...".
			if (tName.Length > NGUILeaderBoard.Instance.nameTrimLength) {
				string tempName = string.Empty;
				for (int tChar = 0; tChar < NGUILeaderBoard.Instance.nameTrimLength-2; tChar++) {
					tempName += tName[tChar];
				}
				tName = tempName+"...";
			}

			// Lines of three characters or fewer, such as a blank trailing line, leave the entry
			// untouched.
			if (yachtEntryLines[i].Length > 3) {
			    yachtEntries[i].teamName = tName;
			    yachtEntries[i].teamLabel = tokens[1];
			    yachtEntries[i].legendHover = tokens[3];
				// The flag token gets a "flag_" prefix.
				yachtEntries[i].flag = "flag_"+tokens[2];
			}
			
		}
		 
	}
	
	void Start ()
	{
		infoTitlesIndexString = "";
	}

	/// <summary>
	/// Order matters: waits until any running terrain download reports done, disposes the loader,
	/// clears StateController's record if it names this terrain, destroys the placed terrain,
	/// triggers the memory clear and lastly destroys this object.
	/// </summary>
	IEnumerator ReleaseAssetBundle(bool returnState) 
	{
		if (terrainLoader != null) {
			while (!terrainLoader.bIsDone) {
				Debug.Log ("Waiting on terrain loader to finish");
				yield return null;
			}
			if (terrainLoader != null) {
				Debug.Log ("TerrainLoader Disposed");
				terrainLoader.Dispose(true);
				terrainLoader = null;
			}
		}

		if (StateController.Instance.loadedTerrain == getTerrainFileName()) {
			StateController.Instance.loadedTerrain = "";
		}
		
		if (venueTerrain != null) {
			Debug.Log ("Terrain Destroyed");
			Destroy (venueTerrain);
		}
		Debug.Log ("Clearing Memory");
		StateController.Instance.triggerMemoryClear(returnState);
		
		Destroy (gameObject);
	}
	
	public int getMaxLiveRaces() {
		// Never below one, so a missing or zero @maxLiveRaces still allows a single race.
		return Mathf.Max(maxLiveRaces, 1);
	}
	
	/// <summary>
	/// Each line is "key;values" and is parsed on its own, e.g. "position;10;0;-5" sets terrainPos
	/// to (10,0,-5); unknown keys and empty lines are ignored.
	/// </summary>
	void processCoordsData(string coords)
	{
		string[] coordsLines = coords.Split('\n');
		
		foreach (string coord in coordsLines) {
			try {
				string[] coordToken = coord.Split(';');
				if (coordToken[0]=="position") {
					terrainPos = new Vector3(float.Parse(coordToken[1]), float.Parse(coordToken[2]), float.Parse(coordToken[3]));
				}
				if (coordToken[0]=="rotation") {
					terrainRot = new Vector3(float.Parse(coordToken[1]), float.Parse(coordToken[2]), float.Parse(coordToken[3]));
				}
				if (coordToken[0]=="coastlineTarg") {
					coastlineTarget = new Vector3(float.Parse(coordToken[1]), float.Parse(coordToken[2]), float.Parse(coordToken[3]));
					// The coastline target is also pushed to StateController so other code sees it
					// without this object.
					StateController.Instance.coastlineTarget = coastlineTarget;
				}
				if (coordToken[0]=="gpsloc"){
					gpsDataOrigin = new Vector2(float.Parse(coordToken[1]), float.Parse(coordToken[2]));
				}
				if (coordToken[0]=="gpszone")
				{
					gpsXZone = int.Parse(coordToken[1]);
				}
			} catch (Exception e) {
				Debug.LogError ("Error Parsing coords file: " + e);
			}
		}
		// Set even if every line failed, so the coords file is not fetched again.
		bHasCoords = true;
	}
	
	/// <summary>
	/// Nothing starts when no ocean details file is configured.
	/// </summary>
	public void startReturnOcean(string eventFolder,string eventCartridge,int selectedRace) {
		if (terrainFiles.oceanDetailsFilename != string.Empty) {
			StartCoroutine(ReturnOcean(eventFolder, eventCartridge, selectedRace));
		}
	}
	
	IEnumerator ReturnOcean(string eventFolder,string eventCartridge,int selectedRace)
	{

		//Only need to do anything if we have an oceanloader to grab
		if (terrainFiles.oceanDetailsFilename != string.Empty && !(StateController.Instance.loadedUnderwaterAsset == terrainFiles.oceanDetailsFilename)) {
			Debug.Log(terrainFiles.oceanDetailsFilename);
			StateController.Instance.loadedUnderwaterAsset = terrainFiles.oceanDetailsFilename;

			WWW oceanDetailsWWW = new WWW (FileLoadManager.Instance.FormDownLoadFileString(dataFolder,terrainFiles.oceanDetailsFilename));
			yield return oceanDetailsWWW;

			// On a download error the coroutine stops before parsing, leaving the ocean texture
			// unchanged.
			if (oceanDetailsWWW.error != null && oceanDetailsWWW.error.Length > 0) {
				Debug.LogError ("Ocean Download Error: " + oceanDetailsWWW.error);
				yield break;
			}

			XMLParser parser = new XMLParser ();
			// Begin Parsing the TextData:
			XMLNode xml = parser.Parse(oceanDetailsWWW.text);

			XMLNode baseNode = xml.GetNode("oceanbank>0");

			// If we have Ocean Creator Settings
			XMLNode watersettings = baseNode.GetNode ("values>0");
			if (watersettings != null) {
				string targetTexture = watersettings.GetValue("@base");

				ResourceLoader oceanReturn = new ResourceLoader();
				yield return StartCoroutine(oceanReturn.findTexture(FileLoadManager.Instance.FormDownLoadFileString(dataFolder,targetTexture),targetTexture));
				yield return null;
				
				if (oceanReturn.thisTex != null) {
					cubeWaterDriver.Instance.setTexture(oceanReturn.thisTex);
					
					XMLNode position = baseNode.GetNode("position>0");
					if (position!=null) {
						Vector4 texPos = getXMLVector4(position);
						cubeWaterDriver.Instance.setTexPosition(texPos);
					}

				}
			}
		}
		
		yield break;
	}
	
	
	private Color getXMLColor(XMLNode thisNode)
	{
		if (thisNode == null) {
			Debug.Log ("No Node!");
		}

		float thisR = 0;
		float.TryParse(thisNode.GetValue("@r"),out thisR);
		float thisG = 0;
		float.TryParse(thisNode.GetValue("@g"),out thisG);
		float thisB = 0;
		float.TryParse(thisNode.GetValue("@b"),out thisB);
		float thisA = 0;
		float.TryParse(thisNode.GetValue("@a"),out thisA);

		// Attributes are read on a 0 to 255 scale, e.g. r="255" gives 1.0; a missing or unparsable
		// attribute gives 0, so an absent @a makes the colour fully transparent.
		return new Color(thisR/255,thisG/255,thisB/255,thisA/255);
	}
	
	private Vector4 getXMLVector4(XMLNode thisNode)
	{
		float thisX = 0;
		float.TryParse(thisNode.GetValue("@x"),out thisX);
		float thisY = 0;
		float.TryParse(thisNode.GetValue("@y"),out thisY);
		float thisZ = 0;
		float.TryParse(thisNode.GetValue("@z"),out thisZ);
		float thisW = 0;
		float.TryParse(thisNode.GetValue("@w"),out thisW);
		
		return new Vector4(thisX,thisY,thisZ,thisW);
	}
	
	private Vector4 getXMLVector3(XMLNode thisNode)
	{
		float thisX = 0;
		float.TryParse(thisNode.GetValue("@x"),out thisX);
		float thisY = 0;
		float.TryParse(thisNode.GetValue("@y"),out thisY);
		float thisZ = 0;
		float.TryParse(thisNode.GetValue("@z"),out thisZ);

		return new Vector4(thisX,thisY,thisZ);
	}
	
	/// <summary>
	/// Returns 0 when the attribute is missing or not a number.
	/// </summary>
	private float getXMLFloat(XMLNode thisNode,string thisValue)
	{
		float thisFloat = 0;
		float.TryParse(thisNode.GetValue(thisValue),out thisFloat);
		return thisFloat;
	}
	
	private bool getXMLBool(XMLNode thisNode,string thisValue)
	{
		string thisString = thisNode.GetValue(thisValue);
		// Case and surrounding spaces are ignored, so " true " counts; any other text gives false.
		if (thisString.ToUpper().Trim() == "TRUE") {
			return true;
		}
		return false;
	}


	/// <summary>
	/// Returns the Android file name whenever one is set, otherwise the universal one; the other
	/// platform names are stored but not chosen here.
	/// </summary>
	public string getTerrainFileName() {
		
		string fileString = terrainFiles.universalTerrain;
		
		Debug.Log("Application Platform: " + Application.platform);
		if (!string.IsNullOrEmpty(terrainFiles.androidTerrain)) {
			return terrainFiles.androidTerrain;
		}
		else {
			return fileString;
		}
		
	}		

	/// <summary>
	/// Returns early when no coords file is named, leaving bHasCoords false.
	/// </summary>
	public IEnumerator getCoordsFile()
	{
		Debug.Log ("Processing Coords File");
		if (terrainFiles.coordsFilename == string.Empty)
			yield break;
		coordsWWW = new WWW(FileLoadManager.Instance.FormDownLoadFileString(dataFolder,terrainFiles.coordsFilename));
		yield return coordsWWW;
		
		yield return null;
		
		if (coordsWWW.error != null) {
			Debug.LogError ("coordsWWW error: " + coordsWWW.error);
		}

		// Only a fully completed download is parsed; the GPS offsets are then computed from the
		// origin the file may just have changed.
		if (coordsWWW.isDone && coordsWWW.progress == 1) {
			string coordsLines = coordsWWW.text;
			Debug.Log (coordsWWW.text);
			processCoordsData(coordsLines);
			calculateOffsets(gpsDataOrigin.x, gpsDataOrigin.y, gpsXZone);
		}

	}
	
	public double offsetX { get { return mOffsetX; } }

	public double offsetY { get { return mOffsetY; } }

	public int offsetZone { get { return mOffsetZone; } }
	
	/// <summary>
	/// Converts the origin to UTM with UTMConverter and stores easting, northing and the zone as
	/// returned, exposed through offsetX, offsetY and offsetZone.
	/// </summary>
	public void calculateOffsets (float lat, float lon, int xzone)
	{
		double x = 0;
		double y = 0;
		int zoneLetter = 0;
		
		UTMConverter.latlon2utm(lat, lon, 361, ref xzone, ref zoneLetter, out x, out y);
		
		mOffsetX = x;
		mOffsetY = y;
		mOffsetZone = xzone;
	}
	
	/// <summary>
	/// Reassigns every shared material's shader to the one Shader.Find returns for the same name;
	/// children with their own children get a separate coroutine each, so the walk is not finished
	/// when this one yields. Shared materials mean every other user of those materials sees the
	/// change too.
	/// </summary>
	IEnumerator checkShader(GameObject thisObject)
	{
		
		foreach (Transform childTransform in thisObject.transform) {
			Renderer tempRenderCheck = childTransform.gameObject.GetComponent<Renderer>();
			if (tempRenderCheck != null) {
				for (int i=0; i < tempRenderCheck.sharedMaterials.Length; i++) {
					Debug.Log("Replacing Shader: " + tempRenderCheck.sharedMaterials[i].shader.name);
					tempRenderCheck.sharedMaterials[i].shader = Shader.Find(tempRenderCheck.sharedMaterials[i].shader.name);
				}
			}
			if (childTransform.childCount > 0){
				StartCoroutine(checkShader(childTransform.gameObject));
			}
		}
		
		yield return null;
	}

	public IEnumerator ReturnTerrain()
	{
		
		// Nothing loads unless StateController allows terrain.
		if (!StateController.Instance.setTerrainActive)
			yield break;
		
		while (StateController.Instance == null || StartupConfig.Instance == null) {
			yield return null;
		}
		
		if (StartupConfig.Instance.loadDevTerrain) {
			dataFolder = devDataFolder;
		}

		// The terrain is placed at the coordinates, so their file is awaited first.
		if (!bHasCoords) {
			yield return StartCoroutine(getCoordsFile());
		}
		
		// Marks a load in progress; cancelReturn and the end of a successful load clear it.
		returning = true;
		
		string filename = getTerrainFileName();
		// With a loader already present from an earlier call the download is skipped and that
		// loader's results are reused below.
		if (terrainLoader == null) {
			if (StateController.Instance.loadedTerrain == null) {
				StateController.Instance.loadedTerrain = filename;
			}
			else if (StateController.Instance.loadedTerrain == filename) {
				yield break;
			} else {
				StateController.Instance.loadedTerrain = filename;
			}

			if (filename == string.Empty) {
				yield break;
			}
			
			terrainLoader = new ResourceLoader();
			// A ".utr" file goes through the universal terrain path; any other name is treated as
			// an asset bundle.
			if (filename.Contains(".utr")) {
				
				yield return StartCoroutine(terrainLoader.findUniversalTerrain(FileLoadManager.Instance.FormDownLoadFileString(dataFolder,filename), getTerrainFileName() , terrainFiles.bTerrainSubsists, terrainFiles.version));
				yield return null;
				thisTex = terrainLoader.thisTex;
				yield return null;
			}
			else {
				
				yield return StartCoroutine(terrainLoader.findAssetBundle(FileLoadManager.Instance.FormDownLoadFileString(dataFolder,filename), getTerrainFileName() , terrainFiles.bTerrainSubsists,terrainFiles.version));
				yield return null;
				thisTex = terrainLoader.thisTex;
				yield return null;
			}
		}
		
		// The error is only logged here; the branches below decide what to place.
		if (terrainLoader.error.Length < 1){
			Debug.Log ("No Download Error for Terrain");
		}
		else {
			Debug.Log ("Terrain download error: "+terrainLoader.error);
		}
		
		
		// Universal terrain is built by UTRterrainLoader from the downloaded zip; its result
		// becomes the shared terrain link and venueTerrain.
		if (filename.Contains (".utr")) {
			Debug.Log ("Loading universal terrain: "+ filename);
			yield return StartCoroutine(UTRterrainLoader.Instance.loadTerrain(terrainLoader.zipFile,filename));
		
			StateController.Instance.terrainLink = UTRterrainLoader.Instance.loadedTerrain;
			StateController.Instance.terrainActive = StateController.Instance.terrainLink.AddComponent<ActivateDeactivate>();

			venueTerrain = StateController.Instance.terrainLink;

			if (StateController.Instance.terrainLink && !StateController.Instance.terrainLink.GetComponent<ActivateDeactivate>()){
				StateController.Instance.terrainLink.AddComponent<ActivateDeactivate>();
				if (!StateController.Instance.setTerrainActive) {
					StateController.Instance.terrainActive.setOff();
				}
			}
			
			Debug.Log ("Terrain Loading Complete");
			returning = false;
		}

		
		else if (terrainLoader.thisAssetBundle != null && terrainLoader.error.Length < 1) {
			if (StateController.Instance.terrainLink) {
				Destroy (StateController.Instance.terrainLink);
			}
			// Placed at the position and rotation read from the coords file, which is why the
			// coords are fetched before this point.
			StateController.Instance.terrainLink = Instantiate(terrainLoader.thisAssetBundle.mainAsset, terrainPos, Quaternion.Euler(terrainRot)) as GameObject;
			StateController.Instance.terrainActive = StateController.Instance.terrainLink.AddComponent<ActivateDeactivate>();
			
			venueTerrain = StateController.Instance.terrainLink;

			// Apply New Graphics Tech
			StartCoroutine(checkShader(StateController.Instance.terrainLink));
			yield return null;
			
			if (StateController.Instance.terrainLink && !StateController.Instance.terrainLink.GetComponent<ActivateDeactivate>()){
				StateController.Instance.terrainLink.AddComponent<ActivateDeactivate>();
				if (!StateController.Instance.setTerrainActive) {
					StateController.Instance.terrainActive.setOff();
				}
			}

			// Scale is reset after placement regardless of the bundle's own scale.
			StateController.Instance.terrainLink.transform.localScale = Vector3.one;
			
			Debug.Log ("Terrain Loading Complete");
			
			returning = false;
		}
		
	}
	
	/// <summary>
	/// Releases without the return state, so the memory clear is told false.
	/// </summary>
	public void cancelReturn()
	{
		returning = false;
		Debug.Log ("Return Cancelled");
		StartCoroutine(ReleaseAssetBundle(false));
	}
	
	void Update ()
	{
		// Sorting runs once per change of sortType, since sortYachtEntries records the type it
		// used.
		if (lastSortType != sortType) {
			sortYachtEntries ();
		}
	}
	
	/// <summary>
	/// Entries are copied to a list, sorted and written back in place, e.g. bow numbers 3,1,2 give
	/// 1,2,3 for BOWNUMBER and 3,2,1 for REVERSEBOWNUMBER.
	/// </summary>
	void sortYachtEntries() {
		List<yachtEntry> temp = new List<yachtEntry>();
		for (int i=0; i < yachtEntries.Length; i++) {
			temp.Add (yachtEntries[i]);
		}	
		
		if (sortType == enSortType.NAME ) {
			temp.Sort(SortByName);
		}
		else if (sortType == enSortType.BOWNUMBER) {
			temp.Sort(SortByBowNumber);
		} else if (sortType == enSortType.REVERSEBOWNUMBER) {
			temp.Sort(SortByBowNumber);
			temp.Reverse();
		}
		
		for (int i=0;i<temp.Count;i++) {
			yachtEntries[i] = temp[i];
		}
		lastSortType = sortType;
	}
	
    static int SortByName(yachtEntry o1, yachtEntry o2)
    {
        return o1.teamName.CompareTo(o2.teamName);
    }
	
    static int SortByBowNumber(yachtEntry o1, yachtEntry o2)
    {
        return o1.bowNumber.CompareTo(o2.bowNumber);
    }

	public Color getBoatColour (int boat, int boatClass) {
		// Looks up by array index, which follows the current sort order; boatClass plays no part.
		return yachtEntries[boat].colour;
	}

	
	/// <summary>
	/// First an exact bow match; failing that, the first entry with a negative bow number as a free
	/// slot; failing both, index 0. With bows 4,-1,7, bow 7 gives 2 and bow 9 gives 1.
	/// </summary>
	public int getBoatEntryByBowNumber(int bowNumber) {
		for (int i=0; i<yachtEntries.Length; i++) {
			if (bowNumber == yachtEntries[i].bowNumber) {
				return i;
			}
		}

		// If we couldnt find a matching boat number let's see if we have a <0 slot open
		for (int i=0; i<yachtEntries.Length; i++) {
			if (yachtEntries[i].bowNumber < 0) {
				return i;
			}
		}

		// IF all else fails let's return 0 (the first boat);
		return 0;
		
	}
	
	public Texture2D getSailTexture (int boat,int team) {

		// Team numbers are 1-based and clamped into range: team 0 maps to index 0, and team 5 with
		// three entries maps to index 2.
		team = Mathf.Clamp(team-1, 0, yachtEntries.Length-1);
			return yachtEntries[team].boatTexture;
	}
	
	public Texture2D getCrewTexture (int team) {	
			if (crewTextures == null) {
				return null;
			}
			// A single crew texture is shared by every team.
			if (crewTextures.Length == 1) {
				return crewTextures[0];
			}
			return crewTextures[Mathf.Clamp(team-1, 0, crewTextures.Length-1)];	
	}


	private string strBool(bool state)
	{
		if (state) {
			return "TRUE";
		}
		return "FALSE";
	}


	/// <summary>
	/// Keeps the text before the first dot, so "hull.sail.png" gives "hull".
	/// </summary>
	private string getSimpleFilename(string thisName) {
		string[] stringArray = thisName.Split('.');
		return stringArray[0];	
	}

	public void GenerateTBXML()
	{

	}
		
	/// <summary>
	/// Stores the loaded texture in thisTex for the caller to read.
	/// </summary>
	public IEnumerator findObject(string thisItem,string dataPath)
	{
		ResourceLoader ourLoader = new ResourceLoader();
		yield return StartCoroutine(ourLoader.findTexture(thisItem));
		yield return null;
		thisTex = ourLoader.thisTex;
		yield return null;
	}

	IEnumerator pingMainMenu() {
		// Refreshes the main menu's loading message each frame until TextureControllerFromXml
		// clears methodLoading.
		while (StateController.Instance.methodLoading) {
			UI_MainMenuHandler.Instance.setHardLoadingDetails("Downloading Updates...",0,false);
			yield return null;
		}
		yield return null;
	}
	
	public IEnumerator TextureControllerFromXml(XMLNode baseNode, string dataPath)
	{
		// The loading flag must be set before pingMainMenu starts, or the loop would exit on its
		// first check.
		StateController.Instance.methodLoading = true;
		StartCoroutine(pingMainMenu());
		Application.backgroundLoadingPriority = ThreadPriority.High;
		
		StateController.Instance.methodLoading = true;

		XMLNode tbsettings = baseNode.GetNode("values>0");
		// If we have Banksettings
		if (tbsettings != null) {
			packetProcessorType =  PacketProcessor.GetPacketProcessorType(tbsettings.GetValue("@processor"));
			
			fleetRacing = getXMLBool(tbsettings,"@fleetRacing");
			lvFleetRacing = getXMLBool(tbsettings,"@lvFleetRacing");
			maxLiveRaces = (int)getXMLFloat(tbsettings,"@maxLiveRaces");
			
			dataFolder = tbsettings.GetValue("@dataFolder");
		}

		XMLNode bankimgs = baseNode.GetNode("images>0");
		// If we have Image settings
		if (bankimgs != null) {
			string thisBoard = bankimgs.GetValue("@colboard");
			Debug.Log ("XML Colorboard: "+thisBoard);
			// Downloads only when the current texture is missing or has a different name than the
			// file without its extension, e.g. "board.png" matches a texture named "board"; an
			// empty attribute skips it.
			if ((colorBoard == null || colorBoard.name != Path.GetFileNameWithoutExtension(thisBoard)) && thisBoard != String.Empty) {
				Debug.Log ("\t\tNeed to get colourboard");
				yield return StartCoroutine(findObject(thisBoard,dataPath));
				// Read straight after the load because the next findObject overwrites thisTex.
				colorBoard = thisTex;
				yield return null;
			}
			
			string thisHeader = bankimgs.GetValue("@header");
			if ((legendHeader == null || legendHeader.name != Path.GetFileNameWithoutExtension(thisHeader)) && thisHeader != String.Empty) {
				Debug.Log ("\t\tNeed to get legendHeader");
				yield return StartCoroutine(findObject(thisHeader,dataPath));
				legendHeader = thisTex;
				yield return null;
			}
			
			string thisBowSticker = bankimgs.GetValue("@bowsticker");
			if ((eventBowSticker == null || eventBowSticker.name != Path.GetFileNameWithoutExtension(thisBowSticker)) && thisBowSticker != String.Empty) {
				Debug.Log ("\t\tNeed to get thisBowSticker");
				yield return StartCoroutine(findObject(thisBowSticker,dataPath));
				eventBowSticker = thisTex;
				yield return null;
			}
		}

		XMLNode gpssettings = baseNode.GetNode("gps>0");
		// If we have gpssettings
		if (gpssettings != null) {
			
			// Attributes are parsed as floats, so a missing value leaves 0 and the zone is
			// truncated to an integer.
			gpsDataOrigin.x = getXMLFloat(gpssettings,"@xpos");
			gpsDataOrigin.y = getXMLFloat(gpssettings,"@ypos");
			gpsXZone = (int)getXMLFloat(gpssettings,"@xzone");
			
		}
		
		XMLNode terrainnode = baseNode.GetNode("terrain>0");
		// If we have settings for the terrain
		if (terrainnode != null) {
			terrainFiles.bTerrainSubsists = getXMLBool(terrainnode,"@subsists");
			terrainFiles.version = (int)getXMLFloat(terrainnode,"@version");
			
			XMLNode tempTerrainNode = terrainnode.GetNode("ocean>0");
			if (tempTerrainNode != null) {
				terrainFiles.oceanDetailsFilename = tempTerrainNode.GetValue("@details");
			}
			
			tempTerrainNode = terrainnode.GetNode("coords>0");
			if (tempTerrainNode != null) {
				terrainFiles.coordsFilename = tempTerrainNode.GetValue("@url");
			}
			
		
			tempTerrainNode = terrainnode.GetNode("ipad>0");
			if (tempTerrainNode != null) {
				terrainFiles.iPadTerrain = tempTerrainNode.GetValue("@url");
			}
			
			tempTerrainNode = terrainnode.GetNode("iphone>0");
			if (tempTerrainNode != null) {
				terrainFiles.iPhoneTerrain = tempTerrainNode.GetValue("@url");
			}
			
			tempTerrainNode = terrainnode.GetNode("android>0");
			if (tempTerrainNode != null) {
				terrainFiles.androidTerrain = tempTerrainNode.GetValue("@url");
			}
			
			tempTerrainNode = terrainnode.GetNode("web>0");
			if (tempTerrainNode != null) {
				terrainFiles.webTerrain = tempTerrainNode.GetValue("@url");
			}
			
			tempTerrainNode = terrainnode.GetNode("wgl>0");
			if (tempTerrainNode != null) {
				terrainFiles.wglTerrain = tempTerrainNode.GetValue("@url");
			}
			
			tempTerrainNode = terrainnode.GetNode("standalone>0");
			if (tempTerrainNode != null) {
				terrainFiles.standaloneTerrain = tempTerrainNode.GetValue("@url");
			}
			
			tempTerrainNode = terrainnode.GetNode("universal>0");
			if (tempTerrainNode != null) {
				terrainFiles.universalTerrain = tempTerrainNode.GetValue("@url");
			}
			
		}


		XMLNode yachtBase = baseNode.GetNode("yachts>0");
		// If we have yachts that we use to overwrite the csv boat list
		if (yachtBase != null) {
			
			// When present, the yacht nodes replace the whole entry list, including entries filled
			// from the text asset.
			XMLNodeList yachtsNode = yachtBase.GetNodeList("yacht");
			
			List<yachtEntry> newYachts = new List<yachtEntry>();
			foreach (XMLNode yachtUnit in yachtsNode) {
				
				yachtEntry newYacht = new yachtEntry();
				
				newYacht.bowNumber = (int)getXMLFloat(yachtUnit,"@bow");
				newYacht.teamName = yachtUnit.GetValue("@name");
				newYacht.legendHover =  yachtUnit.GetValue("@legendhover");
				newYacht.teamLabel =  yachtUnit.GetValue("@teamLabel");
				newYacht.flag =  yachtUnit.GetValue("@flag");
				newYacht.overrideModel =  yachtUnit.GetValue("@overridemodel");
				
				XMLNode colorNode = yachtUnit.GetNode ("color>0");
				if (colorNode != null) {
					newYacht.colour = getXMLColor(colorNode);
				}
				
				XMLNode customData = yachtUnit.GetNode ("customdata>0");
				if (customData != null) {	
					XMLNodeList dataNodes = customData.GetNodeList ("dat");
					foreach (XMLNode dataNode in dataNodes) {					
						string key = dataNode.GetValue ("@key");
						string value = dataNode.GetValue ("@value");					
						customBoatData newData = new customBoatData(key, value);					
						newYacht.customData.Add (newData);
					}

									
				}
				
				XMLNode tBoatNode = yachtUnit.GetNode ("tex>0");
				if (tBoatNode != null) {
					string newTex = tBoatNode.GetValue("@name");
					
					string shortName = Path.GetFileNameWithoutExtension(newTex);
					
					Debug.Log ("\t\tGetting Boat Texture: "+newTex);
					bool bSetFound = false;
					
					// An existing entry whose boat texture has the same short name lends its
					// texture, avoiding a second download.
					for (int i=0; i<yachtEntries.Length; i++) {
						
						if (yachtEntries[i] != null && yachtEntries[i].boatTexture != null && yachtEntries[i].boatTexture.name == shortName) {
							
							bSetFound = true;
							newYacht.boatTexture = yachtEntries[i].boatTexture;
							
						}
						
					} 
					
					// Only an unmatched texture is downloaded, and it is read from thisTex before
					// the loop moves on.
					if (!bSetFound) {
						
						Debug.Log ("Boat Tex: " + newTex + "," + dataPath);
						yield return StartCoroutine(findObject(newTex,dataPath));
						newYacht.boatTexture = thisTex;
						
					}
					
					yield return null;
					
				}

				
				newYachts.Add(newYacht);
				
			}
			
			// Assigned only after every yacht is built, so lookups during the download still see
			// the old list.
			yachtEntries = newYachts.ToArray();
		}
		// Clearing this flag ends pingMainMenu's loading message.
		StateController.Instance.methodLoading = false;
		yield return null;
	}
}
