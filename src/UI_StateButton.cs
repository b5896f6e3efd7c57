using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button showing an on or off state: the base tints buttonimg white when on, grey when off;
/// UI_ImageStateButton swaps images instead.
/// </summary>
public class UI_StateButton : MonoBehaviour 
{
	public Image buttonimg;
	protected bool mState;

	public virtual bool bState {
		get
		{
			return mState;
		}

		set {
			mState = value;
			buttonimg.color = value ? Color.white : Color.grey;
		}
	}
}
