/*
 * Builds and refreshes the race leaderboard every frame from the active race. Update picks the
 * race, updates the titles, clears the entries when the race ID changes, and creates a legend
 * entry for each yacht that lacks one. It then fills every entry by speed-trial distance, by
 * distance behind the leader, or by time behind at the last mark, and reorders the entries
 * whenever a placing changes. SetMenu registers the singleton.
 */
using UnityEngine;
using UnityEngine.UI;
	
public class UI_LeaderBoard : MonoBehaviour {
	
    // game state
    static UI_LeaderBoard instance = null;
	public bool bLeaderboadActive = false;

    public GameObject leaderboardEntry;

	protected YachtRace race;

	public Text raceActualTitle, raceInfoTitle, raceTimeLabel;
	public Image legendTitle;

	
	public UICheckbox timesCheckbox;
	
	protected bool bRequestPopulate;
	protected bool repositionNow;

	public int nameTrimLength = 14;

	// State
	private bool displayTimes = true; // default is time, not distance
	private int raceID = -1;
	
	public static UI_LeaderBoard Instance {
		get {
			return instance;
		}
	}
	
	/// <summary>
	/// In Update, true fills entries with metre gaps to the leader and false fills them with time
	/// gaps at the previous mark.
	/// </summary>
	public bool bDisplayTimes 
	{
		get
		{
		    return displayTimes;
		}

		set
		{
			displayTimes = value;
		}
	}

	public void toggleDisplayTimes(bool setValue) {
		bDisplayTimes = setValue;
	}
	
    public void SetMenu() {
        // A second instance removes its own component and logs an error, keeping the first.
        if (instance != this && instance != null) 
		{
            Destroy(this.GetComponent<UI_LeaderBoard>());
			Debug.LogError("Duplicate attempt to create a UI_LeaderBoard");
            return;
        }
        instance = this;
    }
	
	void Start ()
	{
	}

	public void SetGraphics(Texture2D newLegend)
	{
	}
	
	// Update is called once per frame
	void Update () {
		// The race is fetched again on every frame while raceID differs from the active ID. raceID
		// is updated only once that race has boats.
		if (raceID != StateController.Instance.activeRaceID && StateController.Instance.HasActiveYachtRace())
		{
			race = StateController.Instance.getActiveYachtRace();
		}

		if (race && race.hasBoats())
		{ 
			if ( raceActualTitle )
			{
				raceActualTitle.text = race.InfoTitles[1];
			}

			if (!race.speedTrials)
			{
				if ( raceInfoTitle )
				{
					raceInfoTitle.text = race.InfoTitles[2];
				}

				if ( raceTimeLabel )
				{
					raceTimeLabel.text = race.ElapsedTimeStr;
				}
			}
			else
			{
				int round = race.RaceTimeLink.SpeedTrialRound;
				if (raceInfoTitle)
				{
					raceInfoTitle.text = "Round - " + round;
				}
			}
			
			// A new race clears all entries and requests a repopulate, which creates entries for
			// yachts whose legend entry is null.
			if (raceID != race.ID)
			{
				if (gameObject.transform.childCount>0)
				{
					foreach (Transform child in gameObject.transform)
					{
						Destroy(child.gameObject);
					}
				}
				raceID = race.ID;
				bRequestPopulate = true;
			}

			// When all boats are on one leg, the distance view is forced and the toggle is hidden.
			// Otherwise the distance view starts 180 seconds after the first listed yacht rounded
			// the previous mark; for example, race time 500 against a mark time of 400 gives 100,
			// so the time view is used. Past the finish time the time view always applies.
			if (race.allBoatsSameLeg())
			{
				bDisplayTimes = true;
				if (timesCheckbox)
				{
					if (!timesCheckbox.isChecked)
					{
						timesCheckbox.isChecked = true;
					}
					timesCheckbox.gameObject.SetActive(false);
				}
			}
			else if (race.RaceTimeLink.raceTime - race.Yachts[0].contr.getMarkTime(race.currentLeg - 1) > 180)
			{
				bDisplayTimes = true;
			}
			else
			{
				bDisplayTimes = false;
			}

			if (race.RaceTimeLink.raceTime>race.RaceTimeLink.getFinishTime()) 
			{
				bDisplayTimes = false;
			}

			// Entries are created only for yachts whose controller has none; each is parented here
			// and put on the UI layer.
			if (gameObject.transform.childCount < race.Yachts.Count || bRequestPopulate)
			{
				for (int i = 0; i < race.Yachts.Count; i++)
				{
					if (race.Yachts[i].contr.ourUILegendEntry == null)
					{
						GameObject child = Instantiate(leaderboardEntry, gameObject.transform.position, Quaternion.identity) as GameObject;	
						child.transform.SetParent(gameObject.transform);
						child.transform.localScale = Vector3.one;
						child.layer = LayerMask.NameToLayer("UI");
						
						race.Yachts[i].contr.ourUILegendEntry = child.GetComponent("UI_LegendValues") as UI_LegendValues;
					}
				}
			}

			if (race.speedTrials)
			{
				// Speed trial: only yachts with a trial time get an entry update, each showing
				// metres behind the first sorted yacht. For example, 1250 m to the mark against
				// the winner's 1200 m shows +50m.
				YachtWrapper[] sortedYachts = race.SortSpeedTrialOrder();
				race.SpeedTrialClockVisible = false;

				bool bProceedSpeedTrial = false;

				float winnerDist = sortedYachts[0].contr.currentLegDistToMark;

				for (int i = 0; i < sortedYachts.Length; i++)
				{
					if (sortedYachts[i].contr.HasSpeedTrialTime)
					{
						string distanceStr = "+" + Mathf.Round(sortedYachts[i].contr.currentLegDistToMark - winnerDist) + "m";

						if (sortedYachts[i].contr.ourUILegendEntry == null)
						{
							bRequestPopulate = true;
						}
						else
						{
							// A placing mismatch flags a reorder. After the loop, setPlacing then
							// applies the list index to every entry.
							if (!sortedYachts[i].contr.ourUILegendEntry.placingIs(i+1))
							{
								repositionNow = true;
							}
							sortedYachts[i].contr.ourUILegendEntry.setvalues(i+1, sortedYachts[i].contr.teamName, sortedYachts[i].contr.legendHover, distanceStr, sortedYachts[i].contr.colour, 1, sortedYachts[i]);
						}

						bProceedSpeedTrial = sortedYachts[i].contr.getCurrentLeg() == race.currentLeg;
					}
				}

				if (repositionNow){
					repositionNow = false;

					for (int i = 0; i < sortedYachts.Length; i++)
					{
						sortedYachts[i].contr.ourUILegendEntry.setPlacing(i);
					}
				}
			}
			else
			{
				if (bDisplayTimes)
				{

					// Distance view: race.Yachts is used in its stored order, with index 0 as the
					// leader. A yacht on the leader's leg shows its distance to the mark minus the
					// leader's. A yacht on an earlier leg adds the leader's distance from the
					// previous mark instead; for example, 300 m to its mark plus 150 m gives
					// +450m.
					float winnerDist = race.Yachts[0].contr.currentLegDistToMark;
					float prevWinnerDist = race.Yachts[0].contr.currentLegDistToPrevMark;

					int winnerLeg = race.Yachts[0].contr.getCurrentLeg();

					for (var i = 0; i < race.Yachts.Count; i++)
					{
						float dist = Mathf.Round(race.Yachts[i].contr.currentLegDistToMark - winnerDist);
						if (winnerLeg > race.Yachts[i].contr.getCurrentLeg())
						{
							dist = Mathf.Round(race.Yachts[i].contr.currentLegDistToMark+ prevWinnerDist);
						}
						string distanceStr = "+" + dist + "m";

						// Before the start the gap is zeroed, and a zero gap or the leader row
						// shows no text.
						if (StateController.Instance.getRaceElapsedTime()<0)
						{
							dist = 0;
						}

						if (dist == 0 || i == 0)
						{
							distanceStr = string.Empty;
						};
						

						if (race.Yachts[i].contr.ourUILegendEntry == null)
						{
							bRequestPopulate = true;
						}
						else
						{
							if (!race.Yachts[i].contr.ourUILegendEntry.placingIs(i+1))
							{
								repositionNow = true;
							}
							race.Yachts[i].contr.ourUILegendEntry.setvalues(i+1, race.Yachts[i].contr.teamName, race.Yachts[i].contr.legendHover, distanceStr, race.Yachts[i].contr.colour, 1, race.Yachts[i]);
						}
					}

					if (repositionNow){
						repositionNow = false;
						for (int i = 0; i < race.Yachts.Count; i++)
						{
							race.Yachts[i].contr.ourUILegendEntry.setPlacing(i);
						}
					}
				}
				else
				{
					YachtWrapper[] sortedYachts = race.sortMarkRoundingOrder();



					for (var i = 0; i < sortedYachts.Length; i++)
					{

						string timeDeltaString = string.Empty;

						float alpha = 1;

						// Time view: yachts not on the race's current leg are dimmed to 0.66 alpha
						// and timed up to the current race time. Yachts on the current leg are
						// timed up to their own rounding of the previous mark. Both cases go
						// through getDeltaTimeFromMark for that mark, and the leader row is left
						// blank.
						if (sortedYachts[i].contr.getCurrentLeg() != race.currentLeg)
						{
							alpha = 0.66f;
							timeDeltaString = UtilitiesCS.minSecsToStr(race.RaceTimeLink.getDeltaTimeFromMark(race.currentLeg - 1, race.RaceTimeLink.raceTime));
						}
						else
						{
							timeDeltaString = UtilitiesCS.minSecsToStr(race.RaceTimeLink.getDeltaTimeFromMark(race.currentLeg - 1, sortedYachts[i].contr.getMarkTime(race.currentLeg - 1)));
						}
						if (i == 0) 
						{
							timeDeltaString = string.Empty;
						};
						
						if (sortedYachts[i].contr.ourUILegendEntry == null)
						{
							bRequestPopulate = true;
						}
						else
						{
							if (!sortedYachts[i].contr.ourUILegendEntry.placingIs(i+1))
							{
								repositionNow = true;
							}
							sortedYachts[i].contr.ourUILegendEntry.setvalues(i+1, sortedYachts[i].contr.teamName, sortedYachts[i].contr.legendHover, timeDeltaString, sortedYachts[i].contr.colour, alpha, sortedYachts[i]);
						}
					}
					if (repositionNow){
						repositionNow = false;
						for (int i = 0; i < sortedYachts.Length; i++)
						{
							sortedYachts[i].contr.ourUILegendEntry.setPlacing(i);
						}
					}
				}
			}
		}
	}
}
