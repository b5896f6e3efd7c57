using UnityEngine;
using UnityEngine.UI;

public class UI_audioControlButton : MonoBehaviour 
{
	public Text labelText;
	public Image colorTab;
	public Image toggleTab;
	public Image commentaryIcon;
	public int channel;
	bool bToggleState;
	
	public string typeString = "audio";

	/// <summary>
	/// Sends an off state for this channel when the button is destroyed.
	/// </summary>
	void OnDestroy()
	{
		setToggleState(false);
	}

	public void createButton(int targetChannel, string newText, Color newColor, bool bCommentary,string  typeString)
	{
		this.typeString = typeString;
		labelText.text = newText;
		labelText.gameObject.SetActive(!bCommentary);
		commentaryIcon.gameObject.SetActive(bCommentary);
		if(bCommentary)
		{
			gameObject.transform.SetAsFirstSibling();
			// move this button to the top!
		}
		colorTab.color = newColor;
		toggleTab.color = Color.Lerp(newColor, Color.grey, 0.5f);

		// An active button moved to another channel re-sends its on state for the new one.
		if(bToggleState)
		{
			if(channel != targetChannel)
			{
				channel = targetChannel;
				setToggleState(bToggleState);
			}
		}
		channel = targetChannel;

		// should be a tab with a colour and a box below for it to highlight in when clicked - use two images
	}

	public void setToggleState(bool state)
	{
		bToggleState = state;
		if(state)
			Debug.Log("Got " + typeString + " StateCall: " + channel);

		// Sent on every call, off states included.
		nativeProxy.Instance.sendAudioChannel(channel,typeString,state);
	}
}
