/*
 * Keeps one persistent BaselineKey as a singleton; duplicates remove their component and log an
 * error. Show and Hide set show and the NGUI_ToggleMenu's bActive together, and setStrings
 * replaces the header and message texts, leaving either unchanged when passed null.
 */
using UnityEngine;

public class BaselineKey : MonoBehaviour
{
	
	public static BaselineKey Instance {// Singleton assigned in Awake
		get{
			return BaselineKey.instance;
		}
	}
	
	public void Awake()
	{
		// DontDestroyOnLoad runs before the duplicate check, so a duplicate's GameObject is also
		// kept across scene loads.
		DontDestroyOnLoad(this);
		if(BaselineKey.instance) {
			Destroy(this.GetComponent<BaselineKey>());
			Debug.LogError("Duplicate attempt to create a Base line key on " + this.gameObject.name);
			return;
		}
		BaselineKey.instance = this;
		// Show and Hide rely on an NGUI_ToggleMenu being on this GameObject.
		thisToggle = this.gameObject.GetComponent<NGUI_ToggleMenu>();
	}
	public bool show = false;
	private static BaselineKey instance = null; // Private variable used to hold the reference to this instance in the singleton
	
	public UILabel header;
	public UILabel message;
	NGUI_ToggleMenu thisToggle;
	public void Show(){
		this.show = true;
		thisToggle.bActive = true;
	}
	public void Hide(){
		this.show = false;
		thisToggle.bActive = false;
	}
	
	public void setStrings(string newHeader, string newMessage){
		if(newHeader != null){
			header.text = newHeader;
		}
		if(newMessage != null){
			message.text = newMessage;
		}
	}
	public void Start () {
	
	}
}
