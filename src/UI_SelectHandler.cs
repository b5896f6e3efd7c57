using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// IsSelected is true while the control is held; pressed and notpressed must be wired to pointer
/// down and pointer up.
/// </summary>
public class UI_SelectHandler : MonoBehaviour, IEventSystemHandler {

	public bool IsSelected { get; private set; }

	public void pressed (BaseEventData eventData) {
		IsSelected = true;
	}

	public void notpressed (BaseEventData eventData) {
		IsSelected = false;
	}
}
