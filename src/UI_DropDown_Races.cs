using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class UI_DropDown_Races : UI_DropDownMenu {

	/// <summary>
	/// Starts folded and inactive; the list is built fresh each time it opens.
	/// </summary>
	void Start() {
		transform.localScale = new Vector3(1, 0, 1);
		
		gameObject.SetActive(false);
	}

	public override void animateList()
	{
		if (!bFoldOut) {
			foldScale = 0;
			bFoldOut = true;
			transform.localScale = new Vector3(1, foldScale, 1);
			
			populateRaces();
			
		} else {
			bFoldOut = false;
		}
	}

	// This is the list of post races. We should also have a live race
	public void populateRaces ()
	{
		clearButtons();
		
		// if we're live, we either have another live race to go to (another V16 or team)
		// or we don't.
		if (StateController.Instance.isLive()) {
			if (StateController.Instance.newRaceAvaliable) {
				// When live, only the new-live-race entry is listed, and only if one is available.
				string[] tmpArray = {liveRaceString};
				
				populateButtons(tmpArray);
			}
			
		} else {
			string[] tmpArray = StateController.Instance.postRaces.getList();
			
			if (StateController.Instance.newRaceAvaliable) {
				
				string[] newArray = new string[tmpArray.Length + 1];
				for (int i  = 0;i < tmpArray.Length;i++) {
					newArray[i] = tmpArray[i];
				}
				
				// The live entry goes at the end, so its index equals the number of past races.
				newArray[tmpArray.Length] = liveRaceString;
				
				tmpArray = newArray;
				
				populateButtons(tmpArray);
				
			} else {
				populateButtons(tmpArray);
			}
		}
		
	}

	public override void returnSelectButton (string button) {
		int thisLeg = int.Parse(button);

		// The live entry is picked either by that end index, or by any press while live, since
		// then it is the only button.
		if (StateController.Instance.newRaceAvaliable && 
			(thisLeg == StateController.Instance.postRaces.getList().Length || StateController.Instance.isLive())) {

			listPanelCollapse();
			UI_MainMenuHandler.Instance.acceptLiveRace();

		} else {
			listPanelCollapse();
			StateController.Instance.setPostRace(thisLeg);
		}
	}


}
