/*
 * Declares handlers for a mouse button event and a scroll amount, each returning a bool.
 */
using UnityEngine;

public interface MouseInputReceiver  {

	bool ReceiveMouseButton(int mb, MouseButtonAction action);
	bool ReceiveMouseScroll(float scrollValue);

}
