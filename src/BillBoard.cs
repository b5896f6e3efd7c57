/*
 * Each LateUpdate projects the target position plus offset to screen space with the main camera,
 * then back into world space through the GUI camera, and places this object there facing the same
 * way as that camera.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
	private Camera cam;

	public Transform targetT;

	private Vector3 currentPos;

	public Vector3 offset = new Vector3(0f, 35f, 0f);

	private Transform transformLink;

	private Camera orthoCam;

	private Transform orthoCamTrans;

	private void Start()
	{
		transformLink = transform;
		cam = Camera.main;
		// A GameObject tagged GUICAM with a Camera must exist when Start runs.
		orthoCam = GameObject.FindWithTag("GUICAM").GetComponent<Camera>();
		orthoCamTrans = orthoCam.transform;
	}

	public void setTarget(Transform t)
	{
		targetT = t;
	}

	private void LateUpdate()
	{
		if(targetT == null || orthoCam == null) {
			return;
		}
		Vector3 pnt = cam.WorldToScreenPoint(targetT.position + offset);
		pnt = orthoCam.ScreenToWorldPoint(pnt);
		transformLink.position = pnt;
		transformLink.rotation = orthoCamTrans.rotation;
	}
}
