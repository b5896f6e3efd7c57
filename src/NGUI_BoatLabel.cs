using UnityEngine;

public class NGUI_BoatLabel : MonoBehaviour
{
	/// <summary>
	/// Class to control the boat labels, each is independant but due to static references it is more efficient to use the
	/// NGUI boat label system script to run these attached to each label
	/// </summary>
	///
	
	//	Fixed information about this boat label
	
	public float	alpha;
	public Transform target;
	public UILabel boatName;
	public UISprite boatTab;
	
	public UILabel[] additionalLabels;
	public UISprite[] additionalSprites;
	
	private Vector3 screenPoint;

	void Start () {
	}
	
	public void setupBoat(YachtController thisYacht)
	{
		// Falls back to the yacht's root transform so the label still tracks the boat.
		if(thisYacht.mastTip) target = thisYacht.mastTip;
		else
		{
		    Debug.LogError("Mast Tip Not Assigned in Boat Prefab");
		    target = thisYacht.gameObject.transform;
		}

		boatName.text = thisYacht.teamName;
		boatTab.color = thisYacht.colour;
	}
	
	void LateUpdate()
	{
		//	Calculate the position of the label in relation to the boat
		
		if(target)	updateLabelPosition();
		
		//	Process labels for distance based fade
		
		sortAlphas();
	}
	
	void sortAlphas()
	{
		// A negative screen depth means the point is behind the camera, so the label is hidden
		// rather than drawn mirrored.
		if(screenPoint.z < 0)
		{
			alpha = 0f;	
		}
		
		// Only alpha is replaced; the existing RGB, including the team colour set on the tab, is
		// kept.
		boatName.color = new Color(boatName.color[0], boatName.color[1], boatName.color[2], alpha);
		boatTab.color = new Color(boatTab.color[0], boatTab.color[1], boatTab.color[2], alpha);
		
		// Additional labels are not faded here, only additional sprites.
		foreach (UISprite thisSprite in additionalSprites)
		{
			thisSprite.color = new Color(thisSprite.color[0], thisSprite.color[1], thisSprite.color[2], alpha);
		}
	}
	
	void updateLabelPosition()
	{
		// Screen pixels are used directly as local position, so the label parent must map one unit
		// to one pixel with its origin at the bottom-left.
		screenPoint = Camera.main.WorldToScreenPoint(target.position);

		transform.localPosition = new Vector3(screenPoint[0], screenPoint[1], 0);
	}

}
