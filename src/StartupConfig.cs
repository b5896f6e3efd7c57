/*
 * Keeps a single instance alive across scene loads that gathers startup settings and then starts
 * the StateController. Start rejects a second instance, reads web-player URL options, runs
 * LoadConfigFile and waits for configFileDone, then runs LoadInfoTitles, whose download path needs
 * the liveEventFolder the config has just set. It waits for StateController.Instance and for
 * Loaded before calling StartUp and, for slave or integration runs, setting up the native proxy.
 * Config text is parsed line by line as key;value pairs into public fields, and Server and Port
 * choose among the desktop, mobile and WebGL endpoints those fields hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///  Script to contain first stage "Loaded" check for code and level geometry

/// This is the glue that ties in the Resources
/// Such as packetProcessor
/// The Startup config controls the startup of the application
public class StartupConfig : MonoBehaviour
{
    public static string photosDir = "http://media.example/photos/img_store";
    public static string localPhotosDir = "http://localhost/photos/img_store";
    public float fileDLProg = 0.0f;
    public float fileDLDivisor = 1f;
    public int maxWebFrameRate = 60;
    public PacketProcessorType packetProcessorType;
    public PacketProcessorType writeOutPacketProcessorType;
    public GameObject TextureBankPrefab = null;
    public GameObject[] textureBanks = null;
    public bool loadDevTerrain = false;

    private static StartupConfig instance = null;

    public string configFilename = "StartupConfig.dat";
    public string configFilenameIOS = "StartupConfigIOS.dat";
    public string resConfigFilename = "StartupConfig";
    public bool loadFromResources = false;
    public bool big_screen = false;
    public bool leaderBoardOnlyDist = false;
    public bool startLiveAuto = false;
    public string server;
    public int port;
    public string mobileServerIP;
    public int mobilePort;
    public string spectatorServerIP;
    public int spectatorPort;
    public string webglServerStr = "ws://vds.example:8080";
    public string liveTextureBank;
    public string liveEventFolder;
    public int regattaID;

    public float RefLat;
    public float RefLon;

    public int xzone;

    public PostRacesMenuItem[] menuItems;

    public bool ignoreTP52 = false;
    public bool ignoreGP42 = false;
    public bool startSpectator = false;
    public bool cameraStartRandom = false;
    public bool updateEditorFiles = false;
    public float viewportXMin = 0f;
    public float viewportXMax = 1f;
    public float viewportYMin = 0f;
    public float viewportYMax = 1f;
    public bool altProcessor = false;
    public bool igtimi = false;

    public float writeoutTimeMargin = 0.05f;

    public string matchInfoTitles = string.Empty;
    private bool matchInfoTitlesDone = false;
    private bool configFileDone = false;

    public bool Loaded { get { return matchInfoTitlesDone && configFileDone; } }

    public bool nauticalMiles = false;

    public bool editorPretendIPad = true;
    public bool editorPretendIOS = false;
    public bool useEditorIPPort = false;
    public bool augmentedReality = false;
    public bool shiftTerrainFirstData = true;

    public static StartupConfig Instance { get { return instance; } }

    /// <summary>
    /// accessor so StateController can check for the server to connect to 
    /// </summary>
    public string Server
    {
        get
        {
            // Mobile platforms, and the editor with editorPretendIOS, use mobileServerIP when it
            // is non-empty and fall back to server otherwise; WebGL always uses webglServerStr.
            if (Application.platform == RuntimePlatform.IPhonePlayer
               || Application.platform == RuntimePlatform.Android
              || (editorPretendIOS && Application.isEditor))
            {
                if (mobileServerIP.Length > 0)
                    return mobileServerIP;
                else
                    return server;
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
                return webglServerStr;
            else
                return server;
        }
    }

    /// <summary>
    /// accessor so StateController can check for the server to connect to 
    /// </summary>
    public int Port
    {
        get
        {
            // Uses the same platform test as Server, but mobilePort is taken only when it is above
            // 0, and WebGL gets port. Example: on Android with mobilePort 0 and port 9000 the
            // result is 9000.
            return (Application.platform == RuntimePlatform.IPhonePlayer
                   || Application.platform == RuntimePlatform.Android
                   || (editorPretendIOS && Application.isEditor)) && mobilePort > 0
                       ? mobilePort : port;
        }
    }

    /// <summary>
    /// Keep this object so that it can be auto load the main level when it is loaded
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Stash the config file, spawn the command line processor and then do the below.
    /// </summary>
    IEnumerator Start()
    {
        // Only the first instance to reach Start keeps instance; a later one logs, destroys this
        // component and stops.
        if (instance != null)
        {
            Debug.LogError("Duplicate attempt to create StartupConfig");
            Destroy(this);
            yield break;
        }
        else
            instance = this;

        // load url options for slave mode
        LoadURLArgs();

        // Load the external config file 
        // read in mobile config on ios devices
        StartCoroutine(LoadConfigFile());  // Moved up in call order for the main menu

        while (!configFileDone)
            yield return null;

        // Call Matchinfo titles from web after config file load data returned.
        StartCoroutine(LoadInfoTitles());

        while (!configFileDone)
            yield return null;

        // Polls each frame, logging the null value, until StateController.Instance exists.
        while (StateController.Instance == null)
        {
            Debug.Log(StateController.Instance);
            yield return null;
        }

        // Loaded needs both the titles and the config to finish; a failed download still sets its
        // flag, so startup goes on with what the inspector gave.
        while (!Loaded)
        {
            yield return null;// Block until all files written and state control setup
        }

        StateController.Instance.StartUp();

        if (StateController.Instance.bRunningSlave ||
            StateController.Instance.bNeedsIntegration)
        {
            nativeProxy.Instance.Setup();
        }
    }

	/// <summary>
	/// Any parse failure (null, non-numeric or out of range) yields 4008 instead of throwing: "80"
	/// gives 80 and "abc" gives 4008.
	/// </summary>
	private int TryConvertInt(string s) {
		int port = 4008; // default.
		try {
			port = int.Parse (s);
		} catch (System.Exception) {
			port = 4008;
		}
		return port;
	}
   
    /// <summary>
    /// Read the URL is this is the web player for startup configuraton
    /// </summary>
    void LoadURLArgs()
    {
        // Only the web player has a page URL to read.
        if (!Application.isWebPlayer)
            return;

        string modifiedurl = Application.absoluteURL;

        Debug.Log(modifiedurl);

        // Only the text after the first '?' is checked. Any query string sets both ignore flags,
        // then each is cleared if its token appears, case-insensitively: "?tp52" leaves ignoreTP52
        // false and ignoreGP42 true.
        string[] parts = modifiedurl.Split(new char[] { '?' });

        if (parts.Length > 1)
        {
            ignoreTP52 = true;
            ignoreGP42 = true;

            if (parts[1].ToLower().Contains("tp52"))
                ignoreTP52 = false;

            if (parts[1].ToLower().Contains("soto40"))
                ignoreGP42 = false;
        }
    }

    public string GetMatchInfoTitles()
    {
        return matchInfoTitles;
    }

    /// <summary>
    /// Internal use function to load the main level.  
    /// And if it is the web player, to lock to the target frame rate.
    /// </summary>
    void LoadMainLevel()
    {
        // Raises the target frame rate to 300 only in the web player and only once both loads are
        // done.
        if (matchInfoTitlesDone && configFileDone && Application.isWebPlayer)
            Application.targetFrameRate = 300;
    }

    public IEnumerator LoadInfoTitles()
    {
        // Resources mode reads the bundled MatchInfoTitles text at once. Otherwise it downloads
        // MatchInfoTitles.txt from liveEventFolder, so it must run after the config sets that
        // folder.
        if (loadFromResources)
        {
            matchInfoTitles = (Resources.Load("MatchInfoTitles", typeof(UnityEngine.TextAsset)) as TextAsset).text;
        }
        else
        {
            string configLink = FileLoadManager.Instance.FormDownLoadFileString(liveEventFolder + "/MatchInfoTitles.txt",true);

            WWW www = new WWW(configLink);

            Debug.Log("InfoTitles: " + www.url);

            yield return www;

            // On a download error the done flag is still set, so Loaded is not blocked, and
            // matchInfoTitles keeps its earlier value.
            if (www.error != null)
            {
                Debug.LogError(www.error);
                matchInfoTitlesDone = true;
                yield break;
            }

            matchInfoTitles = www.text;
        }

        matchInfoTitlesDone = true;
    }

    IEnumerator LoadConfigFile()
    {
        string data = string.Empty;

        if (loadFromResources)
        {
            data = (Resources.Load(resConfigFilename, typeof(UnityEngine.TextAsset)) as TextAsset).text;
        }
        else
        {
            // Mobile platforms, or editorPretendIOS on any platform (Server also needs the
            // editor), choose the iOS config file.
            string configLink = configFilename;
            if (Application.platform == RuntimePlatform.IPhonePlayer
               || Application.platform == RuntimePlatform.Android
               || editorPretendIOS)
            {
                configLink = configFilenameIOS;
            }

            // PlayerPrefs returns an empty string when the key is absent; a stored override longer
            // than 10 characters replaces the formed address.
            string configOverride = PlayerPrefs.GetString("configOverride");

			string configTarget = FileLoadManager.Instance.FormDownLoadFileString(configLink,true);

			if(configOverride.Length > 10){
				configTarget = configOverride;
			}

            WWW www = new WWW(configTarget);

            Debug.Log("\tStartupConfigURL: " + www.url);
            
			
			// Polls isDone each frame before the final yield on the request.
			while(!www.isDone){
				yield return null;
			}
			
			yield return www;
			
			Debug.Log("StartupConfig Downloaded");
			
			if( www.error != null )
			{
				Debug.LogError("StartupConfigError: " + www.error);
				Debug.LogError("StartupConfigURL: " + www.url);
				// data stays empty: nothing is parsed, and the inspector's values and menu stay.
			} else {
				data = www.text;
			}
        }

        // Parsing reports progress through the main menu handler, so this waits for it to exist.
        while (UI_MainMenuHandler.Instance == null)
        {
            Debug.Log("No UI_MainMenuHandler");
            yield return null;
        }
        Debug.Log("Main Menu Setup");
        if (UI_MainMenuHandler.Instance != null)
        {
            UI_MainMenuHandler.Instance.setLoadingComments(string.Empty);// No data supplied yet...
        }
        else
            Debug.LogError("Instance of UI_MainMenuHandler not found");
            
        {
            {
                // Lines are split only on '\n', so a trailing '\r' stays in the last field. Empty
                // data yields one empty line that matches no key, so every field keeps its current
                // value.
                string[] dataLines = data.Split(new char[] { '\n' });

                {
                    List<PostRacesMenuItem> postRacesItms = new List<PostRacesMenuItem>();

                    PostRacesMenuItem postRaceItm = null;
					
                    // The yield at the end gives each line its own frame. Keys are tested
                    // independently, so a later line with the same key overwrites an earlier
                    // value.
                    for (int i = 0; i < dataLines.Length; i++)
                    {
                        
						if(UI_MainMenuHandler.Instance != null){
                        UI_MainMenuHandler.Instance.setHardLoadingDetails("Processing Config File...", Mathf.Clamp01((float)(i + 1) / (float)dataLines.Length), false);
						}else{
							NGUI_MainMenuHandler.Instance.setHardLoadingDetails("Processing Config File...", Mathf.Clamp01((float)(i + 1) / (float)dataLines.Length), false);
						}

						string line = dataLines[i];


						// vars[0] is the key and vars[1] the value; keys with values need at least
						// two fields, while flag keys match on the key alone.
						string[] vars = line.Split(new char[]{';'});

						if (vars[0] == "andvideolimit" && vars.Length > 1)
						{
							// StateController.Instance must already exist here, since these memory
							// limits go straight to it.
							StateController.Instance.VideoMemoryLimit = TryConvertInt(vars[1]);
						}
						
						if (vars[0] == "andterrainlimit" && vars.Length > 1)
						{
							StateController.Instance.TerrainMemoryLimit = TryConvertInt(vars[1]);
						}

						if (vars[0] == "serverip" && vars.Length > 1)
						{
							server = vars[1];
						}

						if (vars[0] == "port" && vars.Length > 1)
						{
							port = TryConvertInt(vars[1]);
						}
						if (vars[0] == "spectator_serverip" && vars.Length > 1)
						{
							spectatorServerIP = vars[1];
						}

						if (vars[0] == "spectator_port" && vars.Length > 1)
						{
							spectatorPort = TryConvertInt(vars[1]);

						}
            
            if (vars[0] == "wglserver" && vars.Length > 1)
            {
              webglServerStr = vars[1];

            }

                        if (vars[0] == "mobile_serverip" && vars.Length > 1)
						{
							mobileServerIP = vars[1];
						}

                            if (vars[0] == "mobile_port" && vars.Length > 1)
							{
                                mobilePort = TryConvertInt(vars[1]);
							}

                            // Editor overrides apply only in the editor with useEditorIPPort. A
                            // serverip line after editor_serverip replaces server again but leaves
                            // mobileServerIP as set here.
                            if (Application.isEditor && useEditorIPPort)
                            {
                                if (vars[0] == "editor_serverip" && vars.Length > 1)
                                {
                                    server = vars[1];
                                    mobileServerIP = server;
                                }

                                if (vars[0] == "editor_port" && vars.Length > 1)
                                {
                                    port = TryConvertInt(vars[1]);
                                    mobilePort = port;
                                }
                            }

                            if (vars[0] == "latitude" && vars.Length > 1)
                            {
                                // TryParse writes 0 to its out field on failure, so a bad latitude
                                // sets RefLat to 0 as well as logging.
                                if (!float.TryParse(vars[1], out RefLat))
                                    Debug.LogError("Something stuffed up");
                            }

                            if (vars[0] == "longitude" && vars.Length > 1)
                            {
                                if (!float.TryParse(vars[1], out RefLon))
                                    Debug.LogError("Something stuffed up");
                            }

                            if (vars[0] == "xzone" && vars.Length > 1)
                            {
                                if (!int.TryParse(vars[1], out xzone))
                                    Debug.Log("Something stuffed up");
                            }

                            // ignore only sets flags to true, on top of what LoadURLArgs set.
                            if (vars[0] == "ignore" && vars.Length > 1)
							{
								if (vars[1] == "TP52")
								{
									ignoreTP52 = true;
								}
								if (vars[1] == "GP42")
								{
									ignoreGP42 = true;
								}
							}

							// start_spectator_dll calls Spectator.StartSpectator at once, in the
							// middle of parsing.
							if (Application.platform == RuntimePlatform.WindowsPlayer)
							{
								if (vars[0] == "start_spectator")
							{
								startSpectator = true;
							}
							if (vars[0] == "start_spectator_dll")
							{
								Spectator.StartSpectator();
							}

							
						}

						if (Application.platform == RuntimePlatform.WindowsPlayer
                            || Application.platform == RuntimePlatform.OSXPlayer)
						{
							if (vars[0] == "camera_start_random")
							{
								cameraStartRandom = true;
							}
						}

						if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
						{
							if (vars[0] == "camera_start_random_web")
							{
								cameraStartRandom = true;
							}
						}

						if (vars[0] == "big_screen")
						{
							big_screen = true;
						}

						if (vars[0] == "live_event_cartridge" && vars.Length > 1)
						{
							liveTextureBank = vars[1];
						}

						if (vars[0] == "live_event_folder" && vars.Length > 1)
						{
							liveEventFolder = vars[1];
						}

						// start_event begins a new item, later keys fill it while it is non-null,
						// and end_event appends it. An item with no end_event is replaced by the
						// next start_event and dropped; keys after end_event still change the
						// appended item, and a second end_event appends the same object again.
						if (vars[0] == "start_event")
							postRaceItm = new PostRacesMenuItem();

						if (postRaceItm != null)
						{
							if (vars[0] == "venue" && vars.Length > 1)
								postRaceItm.eventVenue = vars[1];
							if (vars[0] == "comment" && vars.Length > 1)
								postRaceItm.eventComment = vars[1];
							if (vars[0] == "server" && vars.Length > 1)
								postRaceItm.serverRoot = vars[1];
							if (vars[0] == "folder" && vars.Length > 1)
								postRaceItm.eventFolder = vars[1];
							if (vars[0] == "cartridge" && vars.Length > 1)
								postRaceItm.eventCartridge = vars[1];
						}

						if (vars[0] == "end_event" && postRaceItm != null)
							postRacesItms.Add(postRaceItm);

						yield return null;
                    }

                    // menuItems is replaced only if an event was parsed; otherwise the inspector's
                    // items stay.
                    if (postRacesItms.Count > 0)
                    {
                        menuItems = postRacesItms.ToArray();
                    }
                }
            }
        }
        fileDLDivisor = 1f; //Reset this to one in case nativeproxy can't be ok?
        // Passes the parsed event folder and texture bank names to the native proxy when one
        // exists.
        if (nativeProxy.Instance != null)
        {   
            nativeProxy.Instance.targetEF = liveEventFolder;
            nativeProxy.Instance.targetTB = liveTextureBank;
        }
        
        // Falls back to the NGUI handler when UI_MainMenuHandler is absent.
        if (UI_MainMenuHandler.Instance != null)
        {
            UI_MainMenuHandler.Instance.setMenuButtons = true;
        }
        else
        {
            NGUI_MainMenuHandler.Instance.setMenuButtons = true;
        }
        
		// This flag is set last so that waiters see all parsed fields and menu state.
		configFileDone = true;
	}

}
