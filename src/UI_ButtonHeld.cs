/*
 * Invokes callFunction on every frame between pressed and notpressed; both of those take the event
 * data that event triggers supply.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MyIntEvent : UnityEngine.Events.UnityEvent<int> {}

public class UI_ButtonHeld : MonoBehaviour, IEventSystemHandler {

	private bool buttonHeld;
	
	public UnityEngine.Events.UnityEvent callFunction;

	public void pressed (BaseEventData eventData) {
		buttonHeld = true;
	}

	public void notpressed (BaseEventData eventData) {
		buttonHeld = false;
	}

	public void Update () {
		if (buttonHeld) {
			callFunction.Invoke();
		}
	}
}
