/*
 * Draws the finish line between the two finish buoys as a child LineRenderer and fades it in once
 * the race reaches its final leg. Start builds the line and its Fader, and Update repositions the
 * line each frame unless inhibited and tells the Fader to show or hide.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour {
	
	private LineRenderer lineLink;
	private StateController stateLink;
	private Fader fade; 

	private Transform cam;

	public Material mat;

	public bool inhibit = false;
	
	void Awake () {
		stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
	}

	public void Renew () {
		fade.Display(false);
	}

	public void HideLines (bool hide) {
		inhibit = hide;
	}
	
	void Start () {
		cam = Camera.main.transform;
		
		GameObject newline = new GameObject("FinishLine");
		newline.transform.parent = transform;
		lineLink = newline.AddComponent<LineRenderer>();
		lineLink.GetComponent<Renderer>().material = new Material(mat);
		lineLink.SetVertexCount (2);
		lineLink.SetWidth (2.0f, 2.0f);

		fade = newline.AddComponent<Fader>();
		fade.Display(false);
	}

	void interpolate () {
		Vector3[] vec = null;

		float width = 1.0f;
		try {
			vec = stateLink.getFinishLineBuoysPos();
			// Width grows with camera distance to the first buoy and never drops below 0.5: 1000
			// units gives 4.0, while 100 units gives 0.4, which is raised to 0.5.
			width = Mathf.Max (.5f, Vector3.Distance (vec[0], cam.position) * .004f);
		} catch (System.Exception e) {
			Debug.Log(e);
			return;
		}

		lineLink.SetWidth (width, width);

		lineLink.SetPosition (0, new Vector3 (vec [0].x, 0.5f, vec [0].z));
		lineLink.SetPosition (1, new Vector3 (vec [1].x, 0.5f, vec [1].z));
	}

	void Update () {
		if (!inhibit)
			interpolate ();

		if (stateLink.numLegs() > 0 && stateLink.getCurrentLeg() >= stateLink.numLegs() && !inhibit) {
			fade.Display (true);
		} else {
			fade.Display (false);
		}
	}
}
