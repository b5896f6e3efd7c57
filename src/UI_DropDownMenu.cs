/*
 * A button list that folds open and shut by easing its vertical scale. populateButtons makes one
 * button per label, and each button reports its index as a string to returnSelectButton, which
 * subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class UI_DropDownMenu : MonoBehaviour {

	public EventSystem eventSystem;
	
	public GameObject buttonPrefab;
	
	
	protected float foldScale;
	
	public string[] labelArray;

	protected string liveRaceString = "New Live Race";

	protected Color plainCol = new Color(0.9764706f, 0.9647059f, 0.94509804f, 0.6039216f);
	protected Color liveCol = new Color(1, 1, 1, 1);

	public bool bFoldOut;
	
	public virtual void animateList()
	{
		if (!bFoldOut) {
			foldScale = 0;
			bFoldOut = true;
			transform.localScale = new Vector3(1, foldScale, 1);
		} else {
			bFoldOut = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (gameObject.activeSelf) {
			// At a steady frame rate, a rate of 12 covers about 95 percent of the distance in a
			// quarter second.
			foldScale = Mathf.Lerp(foldScale, bFoldOut ? 1 : 0, Time.deltaTime * 12);
			
			transform.localScale = new Vector3(1, foldScale, 1);
		}
	}

	public virtual void listPanelCollapse()
	{
		bFoldOut = false;
	}

	public virtual void returnSelectButton (string button) {
		int thisLeg = int.Parse(button);
		Debug.Log ("got button select: " + button);
	}

	public void clearButtons()
	{
		foreach (Transform child in gameObject.transform) {
			// Destroy takes effect at the end of the frame, so the children are still present
			// until then.
			Destroy(child.gameObject);
		}
	}

	public virtual void populateButtons (string[] thisList)
	{	
		for (int i = 0;i < thisList.Length;i++)
		{
			
			GameObject newButton = Instantiate(buttonPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			newButton.transform.SetParent(gameObject.transform);
			newButton.transform.localScale = Vector3.one;
			newButton.GetComponentInChildren<Text>().text = thisList[i];

			Button thisButton = newButton.GetComponent<Button>();

			// A new local on each pass keeps each listener bound to its own index instead of the
			// loop's final value.
			string legCall = i.ToString();

			thisButton.onClick.RemoveAllListeners();
			thisButton.onClick.AddListener( () => {returnSelectButton(legCall);} );	

			// Child images of the live-race entry are recoloured with liveCol.
			if (thisList[i] == liveRaceString) {
				foreach(Transform child in newButton.transform) {
					Image imageComponent  = child.gameObject.GetComponent<Image>();
					if (imageComponent != null) {
						imageComponent.color = liveCol;
					}
				}
			}
		}
	}
}
