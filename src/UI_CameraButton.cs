/*
 * Switches the camera mode when toggled on and flashes a label that then fades out. Because alpha
 * is multiplied by 5 before clamping, the text stays fully opaque until alpha drops below 0.2.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CameraButton : MonoBehaviour {

	public Text fadeableText;

	public int camState = 1;
	float alpha;
	float fadeSpeed = 2f;
	Color textCol = Color.white;

	void Start () {
		if (fadeableText != null) {
			textCol = fadeableText.color;
		}
	}

	/// <summary>
	/// Turning the toggle off does nothing.
	/// </summary>
	public void trigger (bool state) {
		if (state && CameraManager.Instance != null) {
				CameraManager.Instance.setCameraMode(camState);
		}
	}

	public void triggerText () {
		alpha = 1f;
	}

	public void stateTriggerText (bool state) {
		if (state)
			alpha = 1f;
	}
	
	void Update () {
		if (fadeableText != null) {
			alpha = Mathf.Lerp(alpha, 0, Time.deltaTime * fadeSpeed);
			fadeableText.color = new Color(textCol[0], textCol[1], textCol[2], textCol[3] * Mathf.Clamp01(alpha * 5f));
		}
	}
}
