/*
 * Setting the state shows buttonimg when true and buttonOff when false, so only one of the pair is
 * active.
 */
using UnityEngine;

public class UI_ImageStateButton : UI_StateButton {
	public UnityEngine.UI.Image buttonOff;

	public override bool bState {
		get
		{
			return mState;
		}
		
		set {
			mState = value;
			buttonimg.gameObject.SetActive(value);
			buttonOff.gameObject.SetActive(!value);
		}
	}
}
