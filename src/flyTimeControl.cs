/*
 * Drives a fly-time panel for up to two yachts. Each Update checks whether the active race
 * changed, binds its first one or two yacht controllers to the left and right items, and starts
 * coroutines that load round flag sprites for them. setFlyTimeActive opens the panel and sets fade
 * to 1. Closing only clears bDisplayState, after which Update eases fade to 0 and hides the area.
 * systemGotFlyData sets bHasData, which is cleared together with bUserNoticed when the race
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;

public class flyTimeControl : MonoBehaviour
{
	protected int raceID = -1;
	protected YachtRace race;

	public GameObject flyTimeArea;
	public CanvasGroup flyTimeCanvas;

	public flyTimeItem entryLeft;
	public flyTimeItem entryRight;

	public bool bDisplayState;
	
	public float fade;
	
	public Image IXVIVANButton;
	
	public bool bHasData;
	public bool bUserNoticed;

	public Color fadeHigh;
	public Color fadeLow;

	public void systemGotFlyData()
	{
		bHasData = true;
	}

	// Use this for initialization
	void Start ()
	{
		flyTimeArea.SetActive(false);
		bDisplayState = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// raceID records the bound race, so binding reruns only when activeRaceID changes; while
		// the new race has no boats, raceID stays old and both flags are reset every frame.
		if(StateController.Instance.getActiveYachtRace() != null && raceID != StateController.Instance.activeRaceID && StateController.Instance.HasActiveYachtRace()) //Make sure we didn't quick switch while still fading
		{
			if(StateController.Instance.getActiveYachtRace().hasBoats())
			{
				race = StateController.Instance.getActiveYachtRace();
				raceID = StateController.Instance.activeRaceID;
				
				if(StateController.Instance.boatCount() > 1)
				{
					if(entryLeft.ourYacht == null || entryRight.ourYacht == null)
					{
						// Bound entries are kept; data is reassigned only while an entry is still
						// empty.
						assignBoatData(race.Yachts[0].contr,race.Yachts[1].contr);
					}
				}
				else
				{
					if(entryLeft.ourYacht == null)
					{
						assignBoatData(race.Yachts[0].contr,null);
					}
				}
				
			}

			bUserNoticed = false;
			bHasData = false;
		}
		
		// Runs every frame once a race is bound and indexes Yachts[0] and [1] without checks, so the
		// race must hold as many yachts as boatCount reports.
		if(StateController.Instance.boatCount() > 1)
		{
			if(entryLeft.ourYacht == null || entryRight.ourYacht == null)
			{
				assignBoatData(race.Yachts[0].contr,race.Yachts[1].contr);
			}
		}
		else if(race != null)
		{
			if(entryLeft.ourYacht == null)
			{
				assignBoatData(race.Yachts[0].contr,null);
			}
		}
		
		
		
		// Fade only runs while above zero, so once it reaches 0 the area stays hidden until
		// setFlyTimeActive(true) sets it back to 1; at 3 per second, closing takes about a third
		// of a second.
		if(fade > 0f)
		{
			fade = Mathf.MoveTowards(fade,bDisplayState ? 1 : 0,Time.deltaTime*3f);

			flyTimeCanvas.alpha = UI_Math.evaluateLerp(fade);
			
			if(Mathf.Approximately(fade,0f))
			{
				flyTimeArea.SetActive(false);
			}
				
		}

		if(entryLeft.ourYacht != null && entryLeft.ourYacht.getFlying())
		{
			systemGotFlyData();
		}

		if(entryRight.ourYacht != null && entryRight.ourYacht.getFlying())
		{
			systemGotFlyData();
		}
	}

	public void assignBoatData(YachtController yachtLeft, YachtController yachtRight)
	{
		entryLeft.ourYacht = yachtLeft;
		// The right entry is hidden when there is no second yacht.
		entryRight.gameObject.SetActive(yachtRight != null);
		entryRight.ourYacht = yachtRight;

		if(yachtLeft != null)
		{
			StartCoroutine(getFlagGraphic(entryLeft,yachtLeft.Flag));
		}
		else
		{
			entryLeft.setFlag(null);
		}

		if(yachtRight != null)
		{
			StartCoroutine(getFlagGraphic(entryRight,yachtRight.Flag));
		}
		else
		{
			entryRight.setFlag(null);
		}
	}
	
	protected IEnumerator getFlagGraphic(flyTimeItem thisItem,string thisFlag)
	{
		ResourceLoader ourLoader = new ResourceLoader();

		// The sprite name is "Round" plus the yacht's Flag; whatever ResourceLoader holds after
		// its search is assigned one frame later.
		yield return StartCoroutine(ourLoader.findSprite("Round"+thisFlag));

		yield return null;

		thisItem.setFlag(ourLoader.thisSprite);
		yield return null;
	}
		
	public void setFlyTimeActive(bool state)
	{
		// Any open or close while fly data exists marks it as seen.
		if(bHasData) bUserNoticed = true; //That remove it as a new span
	
		if(state)
		{
			flyTimeArea.SetActive(true);
			entryLeft.SetEnable();
			entryRight.SetEnable();
			fade = 1f;
		}
		
		bDisplayState = state;
	}
}
