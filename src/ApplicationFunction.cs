/*
 * Blanks this camera's culling mask while the application is unfocused, so it renders nothing, and
 * restores the mask saved in Start once focus returns.
 */
using UnityEngine;

public class ApplicationFunction : MonoBehaviour
{
	private Camera ourCamera;
	private int camCullingMask;
	// Use this for initialization
	private void Start()
	{
		ourCamera = this.gameObject.GetComponent<Camera>();
		this.camCullingMask = this.ourCamera.cullingMask;
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		if(ourCamera) {
			if(focusStatus) {
				ourCamera.cullingMask = this.camCullingMask;
			} else {
				ourCamera.cullingMask = 0;
			}
		}
	}
}
