/*
 * Keeps the last OnPress state so other code can poll it with bIsPressed. OnPress is virtual, so
 * subclasses can override it.
 */
using UnityEngine;

public class NGUI_ButtonPressed : MonoBehaviour
{
	private bool	buttonPressed = false;
	
	public bool bIsPressed()
	{
		return buttonPressed;
	}
	public virtual void OnPress(bool isPressed)
	{
        buttonPressed = isPressed;		
	}
}
