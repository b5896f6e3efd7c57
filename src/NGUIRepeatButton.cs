/*
 * While the object is held pressed, sends a named message over and over on a real-time timer that
 * Time.timeScale does not slow. OnPress stores the press state and schedules the first repeat one
 * interval later. Update calls Send each time that moment passes, or every frame when interval is
 * zero.
 */
using UnityEngine;

public class NGUIRepeatButton : MonoBehaviour {

	public GameObject target;
	public string functionName;
	public bool includeChildren;

	public float interval = 0.25f;
	private bool mIsPressed;
	private float mNextClick;

	private void OnPress(bool isPressed) {
		mIsPressed = isPressed;
		mNextClick = Time.realtimeSinceStartup + interval;
	}

	private void Update() {
		if (!Mathf.Approximately(interval, 0f)) {
			if (mIsPressed && mNextClick < Time.realtimeSinceStartup) {
				mNextClick = Time.realtimeSinceStartup + interval;
				Send();
			}

		} else if (mIsPressed) {
			Send();
		}
	}

	void Send() {
		if (string.IsNullOrEmpty(functionName)) return;
		// A missing target falls back to this object and stays assigned for later sends. The
		// message carries this button's GameObject, and DontRequireReceiver means objects without
		// a handler are skipped quietly.
		if (target == null) target = gameObject;
		if (includeChildren) {
			Transform[] children = target.GetComponentsInChildren<Transform>();
			for (int i = 0, imax = children.Length; i < imax; ++i) {
				Transform t = children[i];
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		} else {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
