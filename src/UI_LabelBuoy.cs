/*
 * Label for a course mark or gate that shows only around the race's current leg. setController
 * reads the buoy key: keys of 100 or more are gates whose leg is the key modulo 100. For gates, a
 * coroutine waits for the sister buoy and its label, then names the gate and pins the label midway
 * between the pair. LateUpdate re-runs setup when the buoy key or the race's leg count changes,
 * then fades the label, and destroys the label if the buoy is gone.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UI_LabelBuoy : UI_Label {

	public Text number;
	public GameObject stem;
	public GameObject longStem;

	protected YachtController ourYacht;
	
	BuoyController ourBuoy;

	public bool bDataChanged;
	bool bDoingSetup = true;

	int legKey = -1;
	int buoyKey = -1;
	int legCount = -1;

	void LateUpdate () {
		if (targets != null && targets.Length > 0)
		{
			 trackTargets();
		} 
		else if (target){
			trackTarget(target);
		}

		if (ourBuoy)
		{
			// A change of key or leg count also reconfigures the sister buoy's label, through
			// recheckBuoyStats after the fade.
			if (buoyKey != ourBuoy.key || StateController.Instance.getActiveYachtRace().legs != legCount)
			{
				legCount = StateController.Instance.getActiveYachtRace().legs;
				bDataChanged = true;
				setController(ourBuoy);
			}

			trackStats();

			if (bDataChanged)
			{
				bDataChanged = false;
				recheckBuoyStats();
			}
		}
		else 
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// A buoy counts as visible unless it has neither a halo radius nor laylines.
	/// </summary>
	private bool bBuoyVisActive {
		get
		{
			if (ourBuoy.haloRadius == 0 && !ourBuoy.bHasLaylines)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}

	public override void setBoatLabelFade ()
	{

		if (bBuoyVisActive && StateController.Instance.bLabelsOn)
		{

			// The label shows for the current leg, and also for the previous leg while boats are
			// spread across legs. For example, with currentLeg 3, legKey 3 shows, and legKey 2
			// shows too unless all boats are on the same leg.
			if (StateController.Instance.getActiveYachtRace().currentLeg == legKey || 
				(StateController.Instance.getActiveYachtRace().currentLeg - 1 == legKey && !StateController.Instance.getActiveYachtRace().allBoatsSameLeg()))
			{
				alpha = Mathf.Lerp(alpha, 1, Time.deltaTime*2);
			}
			else
			{
				alpha = Mathf.Lerp(alpha, 0, Time.deltaTime*2);
			}

		}
		else
		{
			alpha = Mathf.Lerp(alpha, 0, Time.deltaTime*2);
		}

		if (bIsVisible)
		{
			ourGroup.alpha = alpha;
		}
		else 
		{
			ourGroup.alpha = 0;
		}
	}

	void trackTargets ()
	{
		// Centres the label between targets[0] and targets[1], the two buoys of a gate.
		trackPosition(Vector3.Lerp(targets[0].transform.position, targets[1].transform.position, 0.5f));
	}

	protected override void trackStats() {

		setBoatLabelFade();
	}
	
	public override void setupLabel (string labelName, string labelDetail, Color labelColor, string labelFlag)
	{
		name.text = labelName;
		number.text = labelDetail;
	}

	public GameObject[] targets;

	void recheckBuoyStats ()
	{
				
		if (ourBuoy.SisterBuoy != null)
		{
			// Re-enables the sister buoy's label and reruns its setup with the sister's own
			// controller.
			ourBuoy.SisterBuoy.gameObject.GetComponent<BuoyController>().ourLabel.gameObject.SetActive(true);
			ourBuoy.SisterBuoy.gameObject.GetComponent<BuoyController>().ourLabel.setController(ourBuoy.SisterBuoy.gameObject.GetComponent<BuoyController>());
		}

		setController(ourBuoy);
	}

	public void setController (BuoyController thisBuoy)
	{
		ourBuoy = thisBuoy;

		buoyKey = ourBuoy.key;

		// For example, key 103 gives legKey 3, while key 7 gives legKey 7.
		if (ourBuoy.key >= 100){ //gate

			legKey = (ourBuoy.key % 100);
			setupBuoyLabel(ourBuoy.key);

			StartCoroutine(setupBuoyGate());

		}
		else //buoy
		{
			legKey  = ourBuoy.key;
			setupBuoyLabel(ourBuoy.key);
		}
	}


	IEnumerator setupBuoyGate()
	{
		bDoingSetup = true;

		while (ourBuoy.SisterBuoy==null)
		{
			yield return null;
		}

		while (ourBuoy.SisterBuoy.gameObject.GetComponent<BuoyController>().ourLabel == null)
		{
			yield return null;
		}

		// Takes the three bits of displayState starting at bit 5, giving a value from 0 to 7; a
		// non-zero value makes the pair a named gate.
		int haloRad = ((ourBuoy.displayState>>5)&7);

		if (ourBuoy.key%100 == 0) //is start
		{
			name.text = "START";
			number.text = string.Empty;

			gateTargets();
		}
		else if (ourBuoy.key%100 == StateController.Instance.getActiveYachtRace().numLegs()) //is finish
		{
			name.text = "FINISH";
			number.text = string.Empty;

			gateTargets();
		}
		else if (haloRad>0)
		{
			name.text = "GATE";
			number.text = (ourBuoy.key%100).ToString();

			gateTargets();
		}
		else
		{
			// A gate pair that is neither start, finish nor haloed gets no text and no stems, and
			// drops its targets, so the label falls back to following its single target.
			name.text = string.Empty;
			number.text = string.Empty;

			if (longStem)
			{
				longStem.SetActive(false);
			}
			stem.SetActive(false);

			targets = null;
		}

		yield return null;
		bDoingSetup = false;
	}

	void gateTargets ()
	{
		stem.SetActive(false);
		ourBuoy.SisterBuoy.gameObject.GetComponent<BuoyController>().ourLabel.gameObject.SetActive(false);
		targets = new GameObject[2];
		targets[0] = ourBuoy.gameObject;
		targets[1] = ourBuoy.SisterBuoy.gameObject;
	}

	void setupBuoyLabel (int key)
	{
		// For keys 0 and 200, the start text is cleared again and the stem is hidden.
		if (key%100 == 0){ //is start
			name.text = "START";
			number.text = string.Empty;
			if (key == 200)
			{
				name.text = string.Empty;
				number.text = string.Empty;
				stem.SetActive(false);
			}
			
			if (key == 0)
			{
				name.text = string.Empty;
				number.text = string.Empty;
				stem.SetActive(false);
			}
		}
		else if (key%100 == StateController.Instance.getActiveYachtRace().numLegs()) //is finish
		{
			name.text = "FINISH";
			number.text = string.Empty;
		}
		else
		{
			name.text = "MARK";
			number.text = (key).ToString();
		}

	}
}
