using UnityEngine;

public class KeyDoubleTap : MonoBehaviour {
	/*	
		Some scripts might need to use the KeyDoubleTap.doubleClickedKey but this script 
		has to be in your scene for the static string to be assigned. 
		(Some scripts will check if the script is there 
		and if it isn't will assume no double click occured.)
		example; if(KeyDoubleTap.doubleClickedKey.Equals("f")) {do stuff}
	*/
	public static string doubleClickedKey = string.Empty;
	float lastkeyDownTime = 0;
	public string doubleClickeKeyInspector = string.Empty;
	public float doubleClickDelay = 0.2f;
	string lastkeyDown = string.Empty;
	
	/// <summary>
	/// Only the current key is compared with the previous one; a second press within
	/// doubleClickDelay of real time sets doubleClickedKey.
	/// </summary>
	void Update() {
		float interval = Time.realtimeSinceStartup - lastkeyDownTime;
		if(Input.anyKeyDown) {
			if(interval < doubleClickDelay) {
				// Input.inputString holds typed characters, so keys without text do not count.
				if(lastkeyDown.Equals(Input.inputString)) {
					doubleClickedKey =	Input.inputString;
					doubleClickeKeyInspector =	doubleClickedKey;
				}
				else Retain();
			} else Retain();
		}
		// The double-tap value stays readable until the delay has passed, then it is cleared.
		if(interval > doubleClickDelay && !doubleClickedKey.Equals(string.Empty))
			Reset();
	}
	
	void Retain() {
		doubleClickedKey = string.Empty;
		lastkeyDown = Input.inputString;
		lastkeyDownTime =	Time.realtimeSinceStartup;
	}
	
	void Reset() {
		doubleClickedKey = string.Empty;
	}
		
}
