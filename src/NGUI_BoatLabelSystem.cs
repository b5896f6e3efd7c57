using System;
using UnityEngine;

[System.Serializable]
public class boatLabelList
	{
		//	Holding class, we are just storing a set of arrays of the boat label 'base' objects and its controller component
		
		public GameObject thisObject;
		public NGUI_BoatLabel thisLabel;
		public YachtController thisYacht;
	}
	
public class NGUI_BoatLabelSystem : NGUI_Base
{
	
	/// <summary>
	/// NGUI copmonent to control the label display and creation
	/// </summary>
	/// 
	
	//	Build Variables
	
	public Vector2 labelBounds;
	public GameObject boatLabelPrefab;
	public boatLabelList[] boatLabels;
	
	//	Velocity Fade (prevent the sorting order from snapping if it changes too quickly)
	
	protected float labelFade = 0f;
	
	//	Label clamping parameters
	public float labelBuffer = 20f;

	private int currentRaceID = -1;
	
	/// <summary>
	/// Called every frame as a basic module pointer check and to preset the boat labels
	/// </summary>
	
	void Update()
	{
		// Rebuilds are attempted whenever the active race ID differs, but the ID is not stored
		// here, so this check passes every frame once a race is active.
		if(stateLink && stateLink.getActiveYachtRace() && currentRaceID != stateLink.getActiveYachtRace().ID)
		{
			populateBoatLabels();
		}

		if (boatLabels.Length > 0)
			setBoatLabelFade();
	}

	void setBoatLabelFade()
	{
		//	Hard Coded Here (too many classes to reference at runtime efficiently)

		//	Global fade in/out
		float labelSetFade = 0f;
		if(StateController.Instance.bLabelsOn == true)
			labelFade = Mathf.Lerp(labelFade, 1f, Time.deltaTime);
		else
			labelFade = Mathf.Lerp(labelFade, 0f, Time.deltaTime);
	    
		foreach(boatLabelList yachtLabel in boatLabels)
		{
			// A hovered boat can show its label even when global labels are off, since the hover
			// fade is not scaled by the global fade.
			labelSetFade = Mathf.Max(labelFade * yachtLabel.thisYacht.LabelFade, yachtLabel.thisYacht.HoverLabelFade);
			
			yachtLabel.thisLabel.alpha = labelSetFade;
		}
	}

	void setBoatLabelAlpha()
	{
	    //  OLD TEST CODE, NOT USED ANYMORE
	    
		foreach(boatLabelList thisLabel in boatLabels)
		{
			float	newAlpha = 1f;
			
			foreach(boatLabelList testLabel in boatLabels)
			{
				float	localDist = Mathf.Abs(thisLabel.thisObject.transform.localPosition.y - testLabel.thisObject.transform.localPosition.y);
						localDist = Mathf.Floor(localDist - labelBounds[1]);

				newAlpha = Mathf.Clamp01(Mathf.Lerp(0f, 1f, (localDist / labelBuffer)));
				
				if(Mathf.Approximately(newAlpha, 0f))	break;
			}
			
			thisLabel.thisLabel.alpha = newAlpha;
		}
	}
	
	void populateBoatLabels()
	{
	    YachtRace race = stateLink.getActiveYachtRace();
		
		// Labels are rebuilt when the yacht count changes, or when the first label's yacht is not
		// the new race's, so a new race with the same count gets its own labels.
		if(boatLabels == null || boatLabels.Length != stateLink.getActiveYachtRace().Yachts.Count || (race.Yachts.Count > 0 && boatLabels[0].thisYacht != race.Yachts[0].contr))
		{
			//	Destroy any old boat labels then build new ones

			foreach(Transform child in this.gameObject.transform)
	        {
	            // Destroy takes effect at end of frame, so old children still exist while the new
	            // ones are added.
	            GameObject.Destroy(child.gameObject);
	
	        }

			boatLabels = new boatLabelList[race.Yachts.Count];
			
			for(int x = 0; x < race.Yachts.Count; x++)
			{
				boatLabels[x] = new boatLabelList();
					
				boatLabels[x].thisObject = (GameObject)Instantiate(boatLabelPrefab, this.gameObject.transform.position, Quaternion.identity);
				boatLabels[x].thisObject.transform.parent = this.gameObject.transform;
				boatLabels[x].thisObject.transform.localScale = Vector3.one;
				// The layer name must exist in the project; an unknown name gives -1.
				boatLabels[x].thisObject.layer = LayerMask.NameToLayer("NGUI_Leaderboard");
				
				boatLabels[x].thisLabel = boatLabels[x].thisObject.GetComponent("NGUI_BoatLabel") as NGUI_BoatLabel;
				// Label index matches yacht index in the race list.
				boatLabels[x].thisLabel.setupBoat(race.Yachts[x].contr);
				boatLabels[x].thisYacht = race.Yachts[x].contr;
			}
		}
	}
}
