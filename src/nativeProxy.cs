/*
 * Acts as a singleton bridge between the game and a host Android app through a Java plugin. Setup
 * fetches the current activity and the plugin instance, passes the context and sends the ready
 * code. Later OK, cleaned-up, race name, audio channel and close messages go out only once the
 * plugin class was obtained. String messages carrying race data are split on ';' and pushed to
 * StateController in post-race or live mode, and base64 live data is decoded and forwarded to
 * ServerData. The inspector flags bPushData and bPurgeSystem act once, because Update clears each
 * when acting on it. pushData reads a file from StreamingAssets and feeds it to the post-race
 * parser.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class nativeProxy : MonoBehaviour
{
	private static nativeProxy instance;
	public static nativeProxy Instance
	{ 
		get {return instance;}
	}

	public bool bPushData;
	public bool bPurgeSystem;
	public bool bStartLive;
	
	public string targetFile;
	public string targetTB;
	public string targetEF;
	public string raceHeader;
	public string legendTitle;
	public string testData;

	/// <summary>
	/// Codes passed to the plugin's sendReady: ready from Setup, callOk from SendOK and callCleaned
	/// from SendCleanedUp.
	/// </summary>
	private int ready = 101; 	// CODE TO SEND - READY
	private int callOk = 99;	// CODE TO SEND - OK
	private int callCleaned = 102; // CODE TO SEND - CLEANED
	private int callClose = 13; // CODE RECEIVED - CLOSE
	
	private AndroidJavaObject unityBroadcastSender;
	private AndroidJavaObject activityContext;
	private AndroidJavaClass pluginClass;
	
	protected bool m_showSettingsMenu;
	protected bool m_showLeaderboard = true; //Default to Show

	// Use this for initialization
	void Start ()
	{
		if(Instance != null)
		{
			// This has been duplicated
			Debug.LogError("More than one copy of nativeProxy.Instance on "+gameObject.name);
			// Destroy(this) removes only this component, not its GameObject.
			Destroy(this);
		}

		instance = this;
	}

	void bounceMessage(string thisMessage)
	{
		Debug.LogError("MSG: "+thisMessage);
	}

	/// <summary>
	/// Proxy Pushes data through mimic of native function
	/// </summary>
	public void proxyPush()
	{
		bPushData = true;
	}
	
	public void proxyLive()
	{
		bStartLive = true;
		bPushData = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.E))
		{
			// The E key takes the same close path as a native close call, with an empty string.
			callCloseUnity(string.Empty);
		}
		
		if(bPushData)
		{
			bPushData = false;
			
			StartCoroutine(pushData());
		}
		
		if(bPurgeSystem)
		{
			bPurgeSystem = false;
			
			StateController.Instance.hardPurge();
		}
	}

	/// <summary>
	/// Sends Data via side door
	/// </summary>
	IEnumerator pushData()
	{
		// Reading through WWW rather than File lets this work where streamingAssetsPath is a URL,
		// as on Android.
		string path = Path.Combine(Application.streamingAssetsPath, targetFile);
		Debug.Log("pushFile: "+path);
		yield return null;

		WWW raceFile = new WWW(path);

		yield return raceFile;
		yield return null;

		string raceFileText = raceFile.text;

		ReceiveNativeData(raceFileText);
	}


	public void bounceLiveData(byte[] thisData)
	{
		ServerData.Instance.pushLiveData(thisData);
	}
	#region ButtonHandlers
	public void Setup()
	{
		Debug.Log("Called Setup Native");

		//If we don't have an instance
		if(unityBroadcastSender == null)
		{
			//fetch a java object to work with
			using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				activityContext = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			}
			
			//Set the context for our plugin, which is our UBS class
			pluginClass = new AndroidJavaClass("com.mellaria.VirtualEye.UnityBroadcastSender");
			
			//If we have the access class
			if(pluginClass != null)
			{
				//Get our instance object
				unityBroadcastSender = pluginClass.CallStatic<AndroidJavaObject>("instance");
				
				//Set the activity object
				unityBroadcastSender.Call("setContext", activityContext);
				
				unityBroadcastSender.Call("sendReady", ready);
			}
		}
	}
	
	public void SendOK()
	{
		Debug.Log("Called SendOK");
		
		// Without a plugin class from Setup, the call is only logged.
		if(pluginClass != null)
		{
			unityBroadcastSender.Call("sendReady", callOk);
		}
		else
		{
		}
	}
	
	public void SendCleanedUp()
	{
		Debug.Log("Finished Cleaning Up");
		
		if(pluginClass != null)
		{
			unityBroadcastSender.Call("sendReady", callCleaned);
		}
		else
		{
		}
	}
	
	public void sendAudioChannel(int thisChannel,string typeString, bool state)
	{
		// The message format is type;channel;true or false, e.g. ("music", 2, true) gives
		// "music;2;true".
		string sendString = typeString+";"+thisChannel+";"+(state ? "true" : "false");
		Debug.Log(typeString+"String: "+sendString);
		
		if(pluginClass != null)
		{
			unityBroadcastSender.Call("sendAudioChannel", sendString);
		}
		else
		{
		}
	}
	#endregion
	
	//This needs to tell unity to close
	public void callCloseUnity(string closeString)
	{
		Debug.Log("called to close Unity");

		StartCoroutine(doFullClose());

		// When bRunningSlave is set, state and cached textures are purged before the plugin is
		// told to close.
		if(StateController.Instance.bRunningSlave)
		{
			StateController.Instance.hardPurge();
			StateController.Instance.clearTextureBank(true);
		}
		
		if(pluginClass != null)
		{
			unityBroadcastSender.Call("callCloseUnity");
		}
		else
		{
			
		}
	}

	IEnumerator doFullClose()
	{
		yield return null;
	}
	
	public bool bShowLeaderboard
	{
		get{return m_showLeaderboard;}
		set{m_showLeaderboard = value;}
	}

	public bool bShowSettingsMenu
	{
		get{return m_showSettingsMenu;}
		set{m_showSettingsMenu = value;}
	}
	void ToggleLeaderboard (string enable)
	{
		// TryParse yields false for any text that is not a boolean, so unrecognised input hides
		// the leaderboard.
		bool.TryParse(enable, out m_showLeaderboard);

		// The leaderboard and settings menu are kept mutually exclusive: enabling one turns the
		// other off.
		if(bShowSettingsMenu && bShowLeaderboard)
		{
			bShowSettingsMenu = false; //Turn it off as it's not required
		}

		changeToggles();
	}

	void ToggleSettingsMenu (string enable)
	{
		bool.TryParse(enable, out m_showSettingsMenu);

		if(bShowLeaderboard && bShowSettingsMenu)
		{
			bShowLeaderboard = false; //Turn it off as it's not required
		}

		changeToggles();
	}

	void changeToggles()
	{
		// Without the main menu handler, StateController's leaderboard flag is not updated either;
		// the values stay only here until the next toggle.
		if(UI_MainMenuHandler.Instance != null)
		{
			StateController.Instance.bShowLeaderboard = bShowLeaderboard;
			UI_MainMenuHandler.Instance.settingsToggle.bIsOffset = bShowSettingsMenu;
			UI_MainMenuHandler.Instance.legendToggle.bIsOffset = bShowLeaderboard;
		}
	}
	
	void ReceiveNativeData(string newData)
	{
		//Get pushed stuff
		clearAll();
		
		Debug.Log("Got Data Call");
		
		// Expects at least three ';'-separated fields; fewer throw IndexOutOfRangeException. The
		// field logged as Folder is passed second, the one logged as Cart first, and the third
		// goes in fifth position.
		string[] newBits = newData.Split(';');
		
		Debug.Log("Folder: "+newBits[0]);
		Debug.Log("Cart: "+newBits[1]);
		
		// Post-race mode is set before the data is pushed, with the live flag false; setLiveRace
		// does the same with LIVE and true.
		StateController.Instance.runMode = StateController.POSTRACE;
		
		StateController.Instance.pushStringRaceData(newBits[1],newBits[0],string.Empty,string.Empty,newBits[2],false);
	}

	void clearAll()
	{
		StateController.Instance.hardPurge();
	}

	public void sendRaceName(string newName)
	{
		Debug.Log("New RaceName: "+newName);
		
		if(pluginClass != null)
		{
			unityBroadcastSender.Call("sendRaceName", newName);
		}
		else
		{
			
		}
	}

	void setLiveRace(string newData)
	{
		clearAll();
		
		Debug.Log("Got Live Data Call");
		
		string[] newBits = newData.Split(';');

		Debug.Log("d1: "+newBits[0]);
		Debug.Log("d2: "+newBits[1]);
		
		StateController.Instance.runMode = StateController.LIVE;
		StateController.Instance.pushStringRaceData(newBits[1],newBits[0],string.Empty,string.Empty,newBits[2],true);
	}

	void sendLiveData(string stringData)
	{
		//Get the string as bytes
		byte[] sendThis;

		// FromBase64String throws FormatException on invalid text; decoded bytes take the same
		// path as bounceLiveData.
		sendThis = System.Convert.FromBase64String(stringData);

		ServerData.Instance.pushLiveData(sendThis);
	}
}
