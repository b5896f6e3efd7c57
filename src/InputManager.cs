using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads the mouse each frame and hands its button actions and scroll to the subscribers in their
/// order; the first receiver that returns true takes the event.
/// </summary>
public class InputManager : MonoBehaviour {

	public enum InputOrder {
		CameraManager
	}

	private static InputManager instance = null;

	public static InputManager Instance {
		get { return instance; }
	}

	/// <summary>
	/// A second press of a button within this many seconds also sends DOUBLE.
	/// </summary>
	public float doubleClickTime = 0.3f;

	List<InputOrder> orders = new List<InputOrder>();
	List<MouseInputReceiver> receivers = new List<MouseInputReceiver>();
	float[] lastDown = new float[] { -1f, -1f, -1f };

	void Awake() {
		if (instance) {
			Destroy(this);
			return;
		}
		instance = this;
	}

	/// <summary>
	/// Receivers of the same order keep the order they subscribed in.
	/// </summary>
	public void SubscribeToMouseActions(InputOrder order, MouseInputReceiver receiver) {
		int i = 0;
		while (i < orders.Count && orders[i] <= order)
			i++;
		orders.Insert(i, order);
		receivers.Insert(i, receiver);
	}

	/// <summary>
	/// The mouse belongs to the camera behaviours while it is on the screen.
	/// </summary>
	public bool mouseFree() {
		Vector3 m = Input.mousePosition;
		return m.x >= 0 && m.y >= 0 && m.x <= Screen.width && m.y <= Screen.height;
	}

	void Update() {
		for (int mb = 0; mb < 3; mb++) {
			if (Input.GetMouseButtonDown(mb)) {
				SendButton(mb, MouseButtonAction.DOWN);
				if (Time.time - lastDown[mb] < doubleClickTime)
					SendButton(mb, MouseButtonAction.DOUBLE);
				lastDown[mb] = Time.time;
			} else if (Input.GetMouseButton(mb)) {
				SendButton(mb, MouseButtonAction.HELD);
			}
			if (Input.GetMouseButtonUp(mb))
				SendButton(mb, MouseButtonAction.UP);
		}
		// Sent every frame, a still wheel too: the behaviours keep a scroll's zoom until the next one.
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		for (int i = 0; i < receivers.Count && !receivers[i].ReceiveMouseScroll(scroll); i++) { }
	}

	void SendButton(int mb, MouseButtonAction action) {
		for (int i = 0; i < receivers.Count && !receivers[i].ReceiveMouseButton(mb, action); i++) { }
	}
}
