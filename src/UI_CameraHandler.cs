/*
 * Each call zooms the camera in or out by five percent.
 */
using UnityEngine;

public class UI_CameraHandler : MonoBehaviour {

	public void onZoomIn () {
		CameraManager.Instance.commandGUIZoom(0.95f);
	}

	public void onZoomOut () {
		CameraManager.Instance.commandGUIZoom(1.05f);
	}
}
