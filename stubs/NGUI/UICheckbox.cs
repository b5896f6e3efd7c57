// Stand-in for the NGUI library: UICheckbox, a toggle that a click flips and that tells its receiver the new state.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	private bool mChecked = true;

	/// <summary>
	/// A change sends functionName with the new state to eventReceiver, if one is set.
	/// </summary>
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
