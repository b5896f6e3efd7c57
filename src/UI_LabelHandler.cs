/*
 * Keeps one child label for each yacht, buoy and free label of the active race under this
 * persistent object. Each Update compares the race ID, and the sum of those three counts, with the
 * current children. A mismatch rebuilds every label, and a race ID that drops below zero strips
 * them all. Buoy labels are also stored on their controllers so that gate labels can reach their
 * sister's label.
 */
using UnityEngine;

public class UI_LabelHandler : MonoBehaviour {
	public GameObject labelPrefab;
	public GameObject buoyLabelPrefab;
	public GameObject windLabelPrefab;
	int raceID = -1;

	void Awake () {
		// Survives scene loads, so the labels stay until the race changes.
		DontDestroyOnLoad(gameObject);
	}

	void Update () {
		if (StateController.Instance)
		{
			// raceID takes the negative ID here, so any later valid race ID differs from it and
			// triggers a rebuild.
			if (StateController.Instance.GetRaceID() < 0 && raceID >= 0)
			{
				raceID = StateController.Instance.GetRaceID();
				StripLabels();
			}

			if (StateController.Instance.HasActiveYachtRace())
			{
				if (StateController.Instance.GetRaceID() != raceID || 
				    StateController.Instance.getActiveYachtRace().Yachts.Count + 
				    StateController.Instance.getActiveYachtRace().Buoys.Count +
				    StateController.Instance.getActiveYachtRace().FreeLabels.Count != transform.childCount)
				{
					if (StateController.Instance.GetRaceID()>=0)
					{
						PopulateLabels();
						raceID = StateController.Instance.GetRaceID();
					}
				}
			}

		}
	}

	void StripLabels()
	{
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
	}

	public UI_LabelBuoy requestBuoyLabel (string thisName, GameObject thisTarget)
	{
		GameObject ourNewLabel = Instantiate (buoyLabelPrefab);
		ourNewLabel.name = "lablel_" + thisName;
		ourNewLabel.transform.SetParent(transform);
		ourNewLabel.transform.localScale = Vector3.one;

		UI_LabelBuoy ourLabel = ourNewLabel.GetComponent<UI_LabelBuoy>();
		ourLabel.setTarget(thisTarget.transform);

		return ourLabel;
	}


	void PopulateLabels()
	{
		// Every existing label is destroyed first, so the rebuild always starts from an empty set.
		StripLabels();

		//free labels
		System.Collections.Generic.List<FreeLabelWrapper> detritus = new System.Collections.Generic.List<FreeLabelWrapper>();

		foreach (FreeLabelWrapper thisFreeLabel in StateController.Instance.getActiveYachtRace().FreeLabels)
		{
			// Null entries are collected and removed after the loop, because removing items from a
			// List while enumerating it throws.
			if (thisFreeLabel == null)
			{
				detritus.Add(thisFreeLabel);
				continue;
			}

			GameObject newFreeLabel = Instantiate(thisFreeLabel.labelPrefab);
			newFreeLabel.name = "UIFreeLabel_";
			newFreeLabel.transform.SetParent(transform);
			newFreeLabel.transform.localScale = Vector3.one;

			// The free label's prefab must carry a SpeedBillboard. It follows the wrapper's
			// target, or the arrow controller when there is no target.
			SpeedBillboard newSta = newFreeLabel.GetComponent<SpeedBillboard>();
			newSta.sta = thisFreeLabel.arrowController;
			if (thisFreeLabel.target != null)
			{
				newSta.setTarget(thisFreeLabel.target.transform);
			}
			else
			{
				newSta.setTarget(thisFreeLabel.arrowController.transform);
			}
		}

		if (detritus.Count > 0)
		{
			foreach (FreeLabelWrapper thisFreeLabel in detritus)
			{
				StateController.Instance.getActiveYachtRace().FreeLabels.Remove(thisFreeLabel);
			}
		}

		foreach (BuoyWrapper thisBuoy in StateController.Instance.getActiveYachtRace().Buoys)
		{

			GameObject newLabel = Instantiate (buoyLabelPrefab);
			newLabel.name = "label_Mark";
			newLabel.transform.SetParent(transform);
			newLabel.transform.localScale = Vector3.one;

			UI_LabelBuoy ourBuoyLabel = newLabel.GetComponent<UI_LabelBuoy>();
			ourBuoyLabel.setTarget(thisBuoy.contr.gameObject.transform);
			ourBuoyLabel.setController(thisBuoy.contr);

			// Storing the label on the buoy controller lets a gate's label find its sister's label
			// during setup.
			thisBuoy.contr.ourLabel = ourBuoyLabel;
		}

		foreach (YachtWrapper thisYacht in StateController.Instance.getActiveYachtRace().Yachts)
		{
			GameObject newLabel = Instantiate (labelPrefab);
			newLabel.name = thisYacht.contr.teamName;
			newLabel.transform.SetParent(transform);
			newLabel.transform.localScale = Vector3.one;

			UI_Label ourNewLabel = newLabel.GetComponent<UI_Label>();
			ourNewLabel.setTarget(thisYacht.contr.mastTip);
			// The controller is attached after setup; a boat label without one destroys itself in
			// LateUpdate.
			ourNewLabel.setupLabel(thisYacht.contr.teamLabel, string.Empty, thisYacht.contr.colour, thisYacht.contr.flag);
			(ourNewLabel as UI_LabelBoat).setController(thisYacht.contr);

		}
	}
}
