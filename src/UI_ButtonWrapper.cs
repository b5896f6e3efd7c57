using UnityEngine;
using UnityEngine.UI;

// The old wraper
public class UI_ButtonWrapper : Button {

	public Text buttonLabel;

	public int buttonNumber = -1;

	/// <summary>
	/// buttonLabel may be null, and in that case the call does nothing.
	/// </summary>
	public void setLabel(string thisText)
	{
		// becomes null when in hidden kit blank
		if (buttonLabel) {
			buttonLabel.text = thisText;
		}
	}
}
