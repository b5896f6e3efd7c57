/*
 * A singleton key panel. Its instance is registered by SetMenu, not Awake, so Instance stays null
 * until SetMenu is called. Show and Hide pass the opposite flag to a UI_ToggleMove.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BaselineKey : MonoBehaviour {

	private static UI_BaselineKey instance = null;
	
	public static UI_BaselineKey Instance	{
		get	{	
			return instance;
		}
	}
	
	public bool show;

	public Text header;
	public Text message;
	
	private UI_ToggleMove thisToggle;
	
	public void SetMenu() {
		// don't destroy
		DontDestroyOnLoad (this);
		
		// On a duplicate, this component is removed and the first instance is kept.
		if (instance) {
			Destroy(GetComponent<UI_BaselineKey>());
			
			Debug.LogError("Duplicate attempt to create a Base line key on " + gameObject.name);
			return;
		}
		
		instance = this;
		
		thisToggle = gameObject.GetComponent<UI_ToggleMove>();
	}
	
	public void Show () {
		show = true;
		
		// not showing
		thisToggle.setState(false);
	}
	
	public void Hide () {
		show = false;
		
		// showing
		thisToggle.setState(true);
	}

	/// <summary>
	/// A null argument leaves that text unchanged.
	/// </summary>
	public void setStrings (string newHeader, string newMessage) {
		if (newHeader != null)
			header.text = newHeader;
		
		if (newMessage != null)
			message.text = newMessage;
	}

	// Use this for initialization
	public void Start () {
	}
}
