/*
 * Drives a race timeline made of a slider that shows race progress and a row of leg marker buttons
 * labelled S and F at the ends. Update builds the markers once the leg count is known and, unless
 * sliderSelect reports the slider selected, recomputes progress from StateController.
 * pushSliderTime turns a dragged position back into a race time and seeks there. Each leg takes an
 * equal share of the bar, whatever its duration.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_TimeSlider : MonoBehaviour 
{
	/// <summary>
	/// Refreshed only in setRaceProgress and pushSliderTime, so it is 0 until progress is first
	/// computed, and no markers are built before then.
	/// </summary>
	int numLegs;
	int maxLegs = 10;
	float LegWidth;
	public float barWidth = 300.0f;
	public float buttonWidth = 6.0f;
	float RaceProgress;

	public GameObject timeMarkerSystem;
	public GameObject timeMarkerBase;
	public GameObject timeMarker_Prefab;
	public GameObject legMarker_Prefab;
	Vector3 markerStart = new Vector3(0.0f,-12.0f,0.0f);
	Vector3 markerEnd = new Vector3(432.0f,-12.0f,0.0f);
	public GameObject[] timeMarkerArray;

	public UI_SelectHandler sliderSelect;
	public Slider timeSlider;
	bool bMovePause;

	void timeLineButton(int thisButton)
	{
		Debug.Log("Time Line Set: " + thisButton) ;
		// Marker index equals leg number: the last index goes to the finish, 0 to the race start,
		// and the rest to the end of that leg.
		if(thisButton == StateController.Instance.numLegs())// Last
		{
			StateController.Instance.toRaceFinish();
		}
		else if (thisButton == 0) // First
		{
			StateController.Instance.rewindStart();
		}
		else
		{
			StateController.Instance.jumpToEndOfLeg(thisButton);
		}
	}

	void Start () 
	{
		sliderSelect = timeSlider.gameObject.GetComponent<UI_SelectHandler>();
	}

	public void snapLeg(string thisNumber)
	{
		timeLineButton(int.Parse(thisNumber));
	}

	public void getClick()
	{
		Debug.Log("Got Click");
	}
	
	void Update () 
	{
		if(StateController.Instance && StateController.Instance.getStatus() == YachtRace.NORMSTAT  && !StateController.Instance.IsSpeedTrial() && StateController.Instance.HasActiveYachtRace())
		{
			timeMarkerSystem.SetActive(true);

			if(timeMarkerArray.Length!= (numLegs+1) && numLegs!=0)
			{
				// build the markers:
				if(timeMarkerArray != null)
				{
					foreach(GameObject o in timeMarkerArray)
					{
						Destroy(o);
					}
				}

				timeMarkerArray = new GameObject[numLegs+1];
				for(int i = 0; i<numLegs+1; i++)
				{
					GameObject newButton;
					if(i==0 || i==numLegs)
					{
						newButton = (GameObject)Instantiate(timeMarker_Prefab,timeMarkerBase.transform.position,timeMarkerBase.transform.rotation);
					}
					else
					{
						newButton = (GameObject)Instantiate(legMarker_Prefab,timeMarkerBase.transform.position,timeMarkerBase.transform.rotation);
					}

					newButton.transform.SetParent(timeMarkerBase.transform);
					newButton.transform.localScale = Vector3.one;

					Text txt = newButton.GetComponentInChildren<Text>();
					if(i==0)
					{
						txt.text = "S";
					}
					else if(i==numLegs)
					{
						txt.text = "F";
					}
					else
					{
						txt.text = string.Empty + i;
					}

					Button thisButton = newButton.GetComponent<Button>();
					// Copied for each iteration so every listener keeps its own index instead of
					// sharing the loop variable.
					string legCall = i.ToString();
					thisButton.onClick.RemoveAllListeners();
					thisButton.onClick.AddListener(()=>{snapLeg(legCall);});

					timeMarkerArray[i] = newButton;
				}
				HorizontalLayoutGroup hlg = timeMarkerBase.GetComponent<HorizontalLayoutGroup>();
				// Spreads the leftover width evenly: barWidth 300, buttonWidth 6 and 5 legs give
				// (300-30)/5 = 54 spacing.
				hlg.spacing = (barWidth - (buttonWidth * numLegs) ) / (float)numLegs;
			}

			// Skipping the recompute while selected keeps the slider at the drag position that
			// pushSliderTime stored in RaceProgress.
			if(!sliderSelect.IsSelected)
			{
				setRaceProgress();
			}
			timeSlider.value = RaceProgress;
		}
		else
		{
			timeMarkerSystem.SetActive(false);
		}
	}
	
	void setRaceProgress()
	{
		numLegs = StateController.Instance.numLegs();
		// Live with a valid next mark: completed legs plus the reported leg progress, each leg
		// worth 1/numLegs. Example: 4 legs, leg 3, progress 0.5 gives 2/4 + 0.5/4 = 0.625.
		if(StateController.Instance.isLive() && StateController.Instance.nextMarkValid())
		{
			if(numLegs!=0 && StateController.Instance.getCurrentLeg() > 0)
			{
				RaceProgress = Mathf.Clamp01((float)(StateController.Instance.getCurrentLeg()-1)/(float)numLegs);
				RaceProgress += StateController.Instance.getLegProg()/numLegs;
				RaceProgress = Mathf.Clamp01(RaceProgress);
			}
			else
			{
				RaceProgress =  0.0f;
			}
		}
		else if(numLegs!=0 && StateController.Instance.getCurrentLeg() > 0)
		{
			RaceProgress = Mathf.Clamp01((float)(StateController.Instance.getCurrentLeg()-1)/(float)numLegs);
			
			// Here the share within the leg is the time since the last mark divided by the time
			// between the previous and next marks.
			RaceProgress += StateController.Instance.getTimeSinceLastMark() / (StateController.Instance.getTimeAtNextMark() - StateController.Instance.getTimeAtPreviousMark())/ numLegs;
			RaceProgress = Mathf.Clamp01(RaceProgress);
		}
		else
		{
			RaceProgress =  0.0f;
		}
	}
	
	public void pushSliderTime(float sliderIntendedPosition)
	{
		// Positions that arrive while the slider isn't selected cause no seek.
		if(!sliderSelect.IsSelected)
			return;

		numLegs = StateController.Instance.numLegs();
		if(StateController.Instance.isLive())
		{            
			// Splits the position into a leg index and the fraction through that leg: 0.55 with 4
			// legs gives 2.2, so leg 2 and fraction 0.2.
			int gotoLeg = Mathf.FloorToInt(sliderIntendedPosition * (float)numLegs);
			float leftOvers = (sliderIntendedPosition * (float)numLegs) - (float)gotoLeg;
			// possible to advance past tracking point:
			float manualTime = StateController.Instance.getRaceTime();
            
			// If both marks of the leg are known, interpolate between their times; if neither is
			// set, the seek goes to the current race time.
			if(StateController.Instance.thisMarkSet(gotoLeg+1))
			{
				float legProg =  Mathf.Lerp(StateController.Instance.getTimeAtMark(gotoLeg),StateController.Instance.getTimeAtMark(gotoLeg+1),leftOvers);
				manualTime = legProg - StateController.Instance.getRaceStartTime();
			}
			else if(StateController.Instance.thisMarkSet(gotoLeg))
			{
				// With only the start mark known, the full leg duration is estimated as the
				// elapsed time in the leg divided by the active leg progress, and the seek
				// interpolates across that estimate.
				float legTot = (StateController.Instance.getRaceMaxTime()- StateController.Instance.getTimeAtMark(gotoLeg))/StateController.Instance.getActiveLegProg();
				// creep beyond current marker up to race finish or live dimension
				float sndPos = (StateController.Instance.getTimeAtMark(gotoLeg)+legTot);
				float crossLegProg = Mathf.Lerp(StateController.Instance.getTimeAtMark(gotoLeg),sndPos,leftOvers);
				// Below 5% progress the estimate divides by a tiny value, so the seek is pinned to
				// the leg's start mark instead.
				if(StateController.Instance.getActiveLegProg()<0.05f){crossLegProg = StateController.Instance.getTimeAtMark(gotoLeg);}
				manualTime = crossLegProg - StateController.Instance.getRaceStartTime();
			}
			StateController.Instance.toTime(manualTime);
			RaceProgress = sliderIntendedPosition;
		}
		else
		{
			int gotoLeg = Mathf.FloorToInt(sliderIntendedPosition * (float)numLegs);
			float leftOvers = (sliderIntendedPosition * (float)numLegs) - (float)gotoLeg;
			float singleLegProg =  Mathf.Lerp(StateController.Instance.getTimeAtMark(gotoLeg),StateController.Instance.getTimeAtMark(gotoLeg+1),leftOvers);
			StateController.Instance.toTime(singleLegProg - StateController.Instance.getRaceStartTime());
			RaceProgress = sliderIntendedPosition;
		}
	}
}
