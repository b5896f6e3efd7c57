/*
 * On click, sends functionName to target with buttonNumber as its argument, and does nothing while
 * buttonNumber is -1 or target or name is missing.
 */
using UnityEngine;

public class NGUI_TimeButton : MonoBehaviour {
	public GameObject	target;
	public UILabel		buttonLabel;
	public int			buttonNumber = -1;
	public string		functionName = "timeLineButton";

	public	void	setLabel(string thisText)
	{
		if(buttonLabel)	buttonLabel.text	= thisText;
	}

	void OnClick()
	{
		if (enabled) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName) || target == null || buttonNumber == -1) return;

		target.SendMessage(functionName, buttonNumber);
	}
}
