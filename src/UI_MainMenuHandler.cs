using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// uGUI twin of NGUI_MainMenuHandler: the main menu, its loading bar and live status, the event
/// list from StartupConfig and the live choice.
/// </summary>
public class UI_MainMenuHandler : MonoBehaviour
{
	private static UI_MainMenuHandler instance;
	/// <summary>
	/// Set by the SetMenu message that StateController broadcasts to the active GUI, not in Awake.
	/// </summary>
	public static UI_MainMenuHandler	Instance	{	get { return instance;} }

	public	GameObject		menuButtons;
	public	GameObject		eventButtonPrefab;

	public	Image			loadingBar;
	public	Text			loadingText;
	public	Text			loadingComments;
	public	Image			loadingButton;

	public	GameObject		MainMenu_Base;
	public	GameObject		ViewerUI_Base;
	public	GameObject		flyTimePanel;
	public	GameObject		liveRacePrompt;

	public	UI_ToggleMove	legendToggle;
	public	UI_ToggleMove	settingsToggle;

	public enum	enMenuState {MainOn, MainCall, MainHold, GUIOn, GUICall};
	public	enMenuState			menuState = enMenuState.MainCall;

	private bool	bMenuButtonsActive	= false;
	private bool	bMenuForceActive	= false;

	/// <summary>
	/// Writing requests a state change picked up in the next Update; the getter returns the last
	/// requested value, not the current state.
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
	/// Shows or hides every menu button together.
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
			menuButtons.SetActive(value);
		}
	}

	/// <summary>
	/// One button per menu item, named and labelled with its venue; a click chooses that event.
	/// </summary>
	public void	callRaceListPopulate()
	{
		foreach(PostRacesMenuItem thisItem in StartupConfig.Instance.menuItems)
		{
			string	thisTag = thisItem.eventVenue;
			GameObject newButton = Instantiate(eventButtonPrefab, menuButtons.transform.position, menuButtons.transform.rotation) as GameObject;
			newButton.transform.SetParent(menuButtons.transform);
			newButton.name = thisTag;
			newButton.GetComponentInChildren<Text>().text = thisTag;
			newButton.GetComponent<Button>().onClick.AddListener( () => {postRaceSelection(thisTag);} );
		}
	}

	public void	setLoadingDetails(string name, float progress)
	{
		loadingBar.gameObject.SetActive(true);
		loadingBar.transform.localScale = new Vector3(progress, 1, 1);

		// An empty name keeps the previous loading text.
		if(name != String.Empty)		loadingText.text	= name;
	}

	/// <summary>
	/// A fading set hides the bar and leaves its text showing.
	/// </summary>
	public void	setHardLoadingDetails(string name, float progress, bool bFading = false)
	{
		setLoadingDetails(name, progress);
		loadingBar.gameObject.SetActive(!bFading);
	}

	public void	setHardSet(string name, float progress)
	{
		setHardLoadingDetails(name, progress, false);
	}

	public void	setLoadingComments(string newComment)
	{
		loadingComments.text	= newComment;
	}

	public void	setFlyTimePanel(bool state)
	{
		flyTimePanel.SetActive(state);
	}

	public void	promptLiveRace()
	{
		liveRacePrompt.SetActive(true);
	}

	/// <summary>
	/// Switches to the live race StateController offered last (newRaceID).
	/// </summary>
	public void	acceptLiveRace()
	{
		liveRacePrompt.SetActive(false);
		StateController.Instance.newRaceAvaliable = false;

		for(int i = 0; i < StateController.Instance.yachtRaces.Count; i++)
		{
			if(StateController.Instance.yachtRaces[i].GetComponent<YachtRace>().ID == StateController.Instance.newRaceID)
				StateController.Instance.selectLiveRace(i);
		}
	}

	public void SetMenu()
	{
		if(instance != null && instance != this)
		{   Debug.LogError("Duplicate attempt to create UI_MainMenuHandler"); Destroy(this); return;    }

		instance = this;
	}

	/// <summary>
	/// Buttons stay off until something sets setMenuButtons to true; the event list is built once
	/// StartupConfig has menu items.
	/// </summary>
	IEnumerator Start ()
	{
		MainMenu_Base.SetActive(true);
		setMenuButtons = false;

		while(StartupConfig.Instance == null)
			yield return null;

		while(StartupConfig.Instance.menuItems.Length == 0)
			yield return null;

		callRaceListPopulate();
	}

	void Update ()
	{
		if(menuState == enMenuState.MainCall)
		{
			MainMenu_Base.SetActive(true);
			ViewerUI_Base.SetActive(false);

			// In live mode with a race already active the menu holds, so liveRaceSelection can
			// switch straight to the viewer.
			if(StateController.Instance.getRunMode() == StateController.LIVE && StateController.Instance.getActiveYachtRace())
				menuState = enMenuState.MainHold;
			else
				menuState = enMenuState.MainOn;
		}

		if(menuState == enMenuState.GUICall)
		{
			MainMenu_Base.SetActive(false);
			ViewerUI_Base.SetActive(true);

			menuState = enMenuState.GUIOn;
		}

		// Live status is shown only in live mode; in other modes the comment is cleared and the
		// button is white.
		if(StateController.Instance.getRunMode() != StateController.LIVE)
		{
			setLoadingComments(string.Empty);
			loadingButton.color	= Color.white;
		}
		else if(ServerData.Instance != null)
		{
			if(ServerData.Instance.connected == false)
			{
				setLoadingComments("NO CONNECTION");
				loadingButton.color	= Color.red;
			}
			else if(ServerData.Instance.firstBoat == true)
			{
				setLoadingComments("CONNECTED - RECEIVING RACE DATA");
				loadingButton.color	= Color.green;
			}
			else if(ServerData.Instance.heartBeat == true)
			{
				setLoadingComments("CONNECTED - OPEN CHANNEL");
				loadingButton.color	= Color.magenta;
			}
			else
			{
				setLoadingComments("CONNECTED - WAITING FOR DATA");
				loadingButton.color	= Color.yellow;
			}

			// Once live boats arrive, the viewer opens automatically from the plain main menu, but
			// not from the held state.
			if(StateController.Instance.hasBoats() == true && menuState == enMenuState.MainOn)
			{
				mainMenuState = false;
			}
		}
	}

	public void liveRaceSelection()
	{
		// Without boats yet, a fresh live run starts even while held.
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
		// The buttons come back on when a load is cancelled (StateController.runModeSharedBreak).
		setMenuButtons = false;

		StartCoroutine(loadPostRace(listItem));
	}

	/// <summary>
	/// Starts the load of every item with that venue and feeds the bar until it ends ("NULL") or is
	/// cancelled ("BREAK", which leaves "Load Cancelled" showing). runModeShared closes the menu.
	/// </summary>
	IEnumerator	loadPostRace(String listItem)
	{
		foreach(PostRacesMenuItem thisItem in StartupConfig.Instance.menuItems)
		{
			if(thisItem.eventVenue == listItem)
			{
				StartCoroutine(StateController.Instance.runModeShared(thisItem, false));
			}
		}

		while(StateController.Instance.postRaceState != "NULL")
		{
			if(StateController.Instance.postRaceState == "BREAK")
				yield break;

			if(!StateController.Instance.methodLoading)
				setHardLoadingDetails("Loading Data...", StateController.Instance.coroutineProgress, false);

			yield return null;
		}
	}
}
