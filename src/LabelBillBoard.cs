/*
 * Keeps a label over a target yacht. The target plus an offset is projected through the main
 * camera to screen space, then back into the world through the camera tagged GUICAM. The label
 * faces the same way as the main camera. setTarget must run before PosOrthoLabels does anything.
 */
using UnityEngine;

public class LabelBillBoard : MonoBehaviour {

	public Transform targetT;
	public Vector3 offset = new Vector3(0, 35, 0);
	private Transform transformLink;
	private Transform camTrans;
	Camera cam;
	Vector3 currentPos;
	Camera orthoCam;
	YachtController yachtLink;
	Fader labelFade;
	Fader textFade;
	
	void Start() {
		transformLink = transform;
		cam = Camera.main;
		orthoCam = GameObject.FindWithTag("GUICAM").GetComponent<Camera>();
		camTrans = Camera.main.transform;
		labelFade = transform.Find("Label").GetComponent<Fader>();
		textFade = transform.Find("BoatLabelText").GetComponent<Fader>();
	}
	
	public void setTarget(Transform t) {
		targetT = t;
		yachtLink = targetT.gameObject.GetComponent<YachtController>();
	}
	
	public void PosOrthoLabels() {
		if(targetT && orthoCam) {
			// Both the global label switch and the yacht's own flag must be on for the label and
			// its text to fade in.
			bool vis = StateController.Instance.bLabelsOn && yachtLink.spdLabVis;
			labelFade.Display(vis);
			textFade.Display(vis);
			Vector3 aux = cam.WorldToScreenPoint(targetT.position + offset);
			// Lifts the label by up to 40 screen pixels as the main camera pitches down, so a 45
			// degree pitch adds 20.
			aux.y += camTrans.eulerAngles.x / 90 * 40;
			aux = orthoCam.ScreenToWorldPoint(aux);
			transformLink.position = aux;
			transformLink.rotation = camTrans.rotation;
		}
	}
}
