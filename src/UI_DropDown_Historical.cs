/*
 * Fills the list from StartupConfig's menu items, labelled by venue. Choosing an entry switches to
 * post-race mode and starts loading that item. hist_button turns green while the list is open and
 * white when it folds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class UI_DropDown_Historical : UI_DropDownMenu {

	public UI_MainMenuButton hist_button;
	
	IEnumerator Start() {
		// The coroutine waits frame by frame until the config exists and has items, then builds
		// the list and hides it folded.
		while (StartupConfig.Instance == null) {
			yield return null;
		}
		
		while (StartupConfig.Instance.menuItems.Length == 0) {
			yield return null;
		}

		PostRacesMenuItem[] items = StartupConfig.Instance.menuItems;
		
		populateMenuItems(items);
		
		transform.localScale = new Vector3(1, 0, 1);
		
		gameObject.SetActive(false);
	}
	
	public void populateMenuItems (PostRacesMenuItem[] theseEvents)
	{
		string[] labels = new string[theseEvents.Length];
		for (int i = 0;i < theseEvents.Length;i++) {
			// Labels follow menuItems order, so a button's index selects the same entry in
			// returnSelectButton.
			labels[i] = theseEvents[i].eventVenue;
		}
		
		labelArray = labels;
		
		populateButtons(labels);
	}
	
	public override void returnSelectButton (string button) {
		int thisLeg = int.Parse(button);
		
		listPanelCollapse();
		StateController.Instance.runMode = StateController.POSTRACE;
		StartCoroutine(StateController.Instance.runModeShared(StartupConfig.Instance.menuItems[thisLeg], false));
	}

	public override void animateList()
	{
		if (!bFoldOut) {
			foldScale = 0;
			bFoldOut = true;
			
			if (hist_button != null)
				hist_button.set_Green();
			
			transform.localScale = new Vector3(1, foldScale, 1);
		} else {
			
			if (hist_button != null)
				hist_button.set_White();
			bFoldOut = false;
		}
	}

	public override void listPanelCollapse()
	{
		bFoldOut = false;
		
		if (hist_button != null)
			hist_button.set_White();
	}
}
