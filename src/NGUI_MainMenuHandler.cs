/*
 * Switches between the main menu root and the viewer GUI root, and shows loading and
 * live-connection status. Update drives menuState: MainCall and GUICall toggle the two roots once,
 * then settle into MainOn/MainHold or GUIOn. The mainMenuState setter only requests these
 * switches. Post-race loading runs the loadPostRace coroutine, which polls StateController until
 * boats exist. Awake keeps a single static instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NGUI_MainMenuHandler : MonoBehaviour
{
	/// <summary>
	/// Class for 'starting up' the application
	/// </summary>

	private static NGUI_MainMenuHandler instance;
	public static NGUI_MainMenuHandler	Instance	{	get { return instance;} }

	public GameObject	menuButtons;
	
	public UIPopupList	postRaceList;
	
	public NGUI_Loadingbar	dataBar;
	public UILabel			loadingComments;
	public UISprite			loadingButton;
	
	public	GameObject			MainMenu_Base;
	public	GameObject			ViewerNGUI_Base;
	
	public	UIButton[]			UIMenuButtons;

	private	PostRacesMenuItem	lastLoadedEvent;
	
	public enum	enMenuState {MainOn, MainCall, MainHold, GUIOn, GUICall};
	/// <summary>
	/// Starting in MainCall means the first Update shows the menu and hides the viewer.
	/// </summary>
	public	enMenuState			menuState = enMenuState.MainCall;
	
	private bool	bMenuButtonsActive	= false;
	private bool	bMenuForceActive	= false;
	
	/// <summary>
	/// The getter returns the last requested value, which can differ from menuState until Update
	/// has applied the change.
	/// </summary>
	public bool mainMenuState
	{
		get
		{
			return bMenuForceActive;
		}
		set
		{
			if(value == true)
				menuState = enMenuState.MainCall;
			else
				menuState = enMenuState.GUICall;
			
			bMenuForceActive = value;
		}
	}
	
	/// <summary>
	/// The flag is stored even when UIMenuButtons is null. Start fills that array and disables
	/// every button until this setter enables them.
	/// </summary>
	public bool	setMenuButtons
	{
		get
		{
			return	bMenuButtonsActive;
		}
		set
		{
			bMenuButtonsActive = value;
			
			if(UIMenuButtons != null)
			{
				foreach(UIButton thisButton in UIMenuButtons)
				{
					thisButton.isEnabled = value;
				}
			}
		}
	}
	
	public void	callRaceListPopulate()
	{
		if(postRaceList)
		{
			postRaceList.items.Clear();
			
			// Items follow the order of StartupConfig.menuItems. loadPostRace matches the chosen
			// text back to an item by eventVenue.
			for(int i = 0; i < StartupConfig.Instance.menuItems.Length; i++)
			{
				string	thisTag = StartupConfig.Instance.menuItems[i].eventVenue;
				postRaceList.items.Add(thisTag);
			}
		}
	}
	
	public void	setLoadingDetails(string name, float progress)
	{
		if(dataBar)
		{		
			dataBar.fill = progress;

			// An empty name keeps the previous caption and only moves the bar target.
			if(name != String.Empty)		dataBar.loadingText.text	= name;
		}
	}
	/// <summary>
	/// With bFading true, hardSet shows the new value with the bar already fading out.
	/// </summary>
	public void	setHardLoadingDetails(string name, float progress, bool bFading = false)
	{
	    if(dataBar)
		{		
			dataBar.hardSet(progress, bFading);

			if(name != String.Empty)			dataBar.loadingText.text	= name;
		}
	}

	public void	setLoadingComments(string newComment)
	{
		loadingComments.text	= newComment;
	}
	
	void Awake()
	{
		// A second handler destroys only its own component, so the first registered instance keeps
		// serving Instance.
		if(instance)
		{   Debug.LogError("Duplicate attempt to create NGUI_MainMenuHandler"); Destroy(this); return;    }
		
		instance = this;
	}

	void Start ()
	{
		MainMenu_Base.SetActive(true);
						
		UIMenuButtons = menuButtons.GetComponentsInChildren<UIButton>();
		
		foreach(UIButton thisButton in UIMenuButtons)
		{
			thisButton.isEnabled = false;
		}
	}
	
	void Update ()
	{
		if(menuState == enMenuState.MainCall)
		{
			MainMenu_Base.SetActive(true);
			ViewerNGUI_Base.SetActive(false);
			
			// In live mode with a race already active, the menu holds in MainHold, so
			// liveRaceSelection can switch straight to the GUI. Otherwise it settles in MainOn.
			if(StateController.Instance.getRunMode() == StateController.LIVE && StateController.Instance.getActiveYachtRace())
				menuState = enMenuState.MainHold;
			else
				menuState = enMenuState.MainOn;
		}
		
		if(menuState == enMenuState.GUICall)
		{
			MainMenu_Base.SetActive(false);
			ViewerNGUI_Base.SetActive(true);
			
			menuState = enMenuState.GUIOn;
		}
		
		// The status text and colour are refreshed every frame. Outside live mode they are cleared
		// to empty text and white.
		if(StateController.Instance.getRunMode() != StateController.LIVE)
		{
			setLoadingComments(string.Empty);
			loadingButton.color	= Color.white;
		}
		else if(ServerData.Instance != null)
		{
			// The branches are tested in order and only the first match writes the text and
			// colour.
			if(ServerData.Instance.connected == false)
			{
		    	setLoadingComments("NO CONNECTION");
				loadingButton.color	= Color.red;
			}
			else if(ServerData.Instance.connected == true && ServerData.Instance.heartBeat == true && ServerData.Instance.firstBoat == false)
			{
		    	setLoadingComments("CONNECTED - OPEN CHANNEL");
				loadingButton.color	= Color.magenta;
			}
			else if(ServerData.Instance.connected == true && ServerData.Instance.heartBeat == false)
			{
		    	setLoadingComments("CONNECTED - WAITING FOR DATA");
				loadingButton.color	= Color.yellow;
			}
			else if(ServerData.Instance.connected == true && ServerData.Instance.heartBeat == true && ServerData.Instance.firstBoat == false)
			{
		    	setLoadingComments("CONNECTED - WAITING FOR RACE DATA");
				loadingButton.color	= Color.yellow;
			}
			else if(ServerData.Instance.connected == true && ServerData.Instance.firstBoat == true)
			{
		    	setLoadingComments("CONNECTED - RECEIVING RACE DATA");
				loadingButton.color	= Color.green;
			}
			
			// Once boats arrive, the menu closes on its own only from MainOn. Setting
			// mainMenuState false queues GUICall for the next Update.
			if(StateController.Instance.hasBoats() == true && menuState == enMenuState.MainOn)
			{
				mainMenuState = false;
			}
		}
	}
	
	public void liveRaceSelection()
	{
		// From a held live race with boats, this only switches to the GUI. Any other case starts
		// the live run through runModeShared with no menu item.
		if(menuState == enMenuState.MainHold && StateController.Instance.hasBoats())
		{
			menuState = enMenuState.GUICall;
		}
		else
		{
			StartCoroutine(StateController.Instance.runModeShared(null, true));
		}
	}
	
	public void	postRaceSelection(String listItem)
	{
		setMenuButtons = false;
		
		StartCoroutine(loadPostRace(listItem));
	}
	
	IEnumerator	loadPostRace(String listItem)
	{
		// A load is started for every menu item whose venue matches, not only the first.
		foreach(PostRacesMenuItem thisItem in StartupConfig.Instance.menuItems)
		{
			if(thisItem.eventVenue == listItem)
			{
				StartCoroutine(StateController.Instance.runModeShared(thisItem, false));
			}
		}

		// A postRaceState of "NULL" ends the wait, and "BREAK" ends the coroutine, leaving the
		// menu up. Progress is shown only while methodLoading is false.
		while(StateController.Instance.postRaceState != "NULL")
		{
			if(!StateController.Instance.methodLoading)
			    setHardLoadingDetails("Loading Data...", StateController.Instance.coroutineProgress, false);
			    
			if(StateController.Instance.postRaceState == "BREAK")
				yield break;
			
			yield return null;
		}

		while(!StateController.Instance.hasBoats())
		{
			yield return null;
		}

	    // Once boats exist, this requests the GUI, which Update applies, and sets camera mode 3.
	    mainMenuState = false;
		CameraManager.Instance.setCameraMode(3);
		
		yield return null;
	}
}
