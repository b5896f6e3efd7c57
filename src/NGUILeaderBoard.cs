/*
 * Keeps an NGUI grid of yacht entries in step with StateController's active race, through a single
 * shared instance. Each Update refreshes the title labels, clears the grid when the race ID
 * changes and chooses between distance gaps and time gaps. It then creates an entry for any yacht
 * whose controller lacks one and writes placing, name, gap text, colour and alpha into each entry.
 * When an entry's stored placing differs from the new one, the grid is repositioned.
 */
using UnityEngine;

/// <summary>
/// Pairs a scene object with its legend values so both can be assigned in the inspector.
/// </summary>
[System.Serializable]
public class LegendItem
{
    public GameObject thisObject;
    public NGUI_LegendValues thisValueSet;
}

public class NGUILeaderBoard : MonoBehaviour
{

    public bool bLeaderboadActive;
    public GameObject leaderboardEntry;
    protected LegendItem[] boatList;
    protected YachtRace race;
    public UIGrid ourGrid;
    public UILabel raceActualTitle;
    public UILabel raceInfoTitle;
    public UILabel raceTimeLabel;
    public UITexture legendTitle;
    public UICheckbox timesCheckbox;
    private bool displayTimes = true;
    protected bool bRequestPopulate;
    private int raceID = -1;
    public int nameTrimLength = 14;
    private static NGUILeaderBoard instance = null;
    
    public static NGUILeaderBoard Instance
    {
    	get { return instance; }
    }

    /// <summary>
    /// True selects metre gaps in race order, and false selects time gaps in mark-rounding order.
    /// </summary>
    public bool bDisplayTimes
    {
        get { return displayTimes; }
        set
        {
            displayTimes = value;
        }
    }

    public void toggleDisplayTimes(bool setValue)
    {
        bDisplayTimes = setValue;
    }

    /// <summary>
    /// The first instance wins. A later one removes the DatafileDownloader on its own object and
    /// logs an error, leaving instance unchanged.
    /// </summary>
    public void Awake()
    {
        if (instance)
        {
            Destroy(GetComponent<DatafileDownloader>());
            Debug.LogError("Duplicate attempt to create a NGUILeaderBoard");
            return;
        }
        instance = this;
    }




    // Use this for initialization
    void Start()
    {

    }
    
    public void SetGraphics(Texture2D newLegend)
    {
    	legendTitle.mainTexture = newLegend;
	}

    // Update is called once per frame
    void Update()
    {
        // Switches to the controller's active race only when its ID differs from the last one
        // built.
        if (raceID != StateController.Instance.activeRaceID && StateController.Instance.HasActiveYachtRace())
        {
            race = StateController.Instance.getActiveYachtRace();
        }

        if (race && race.hasBoats())
        {
            if (raceActualTitle)
            {
                raceActualTitle.text = race.InfoTitles[1];
            }
            if (!race.speedTrials)
            {
                if (raceInfoTitle)
                {
                    raceInfoTitle.text = race.InfoTitles[2];
                }
                if (raceTimeLabel)
                {
                    raceTimeLabel.text = race.ElapsedTimeStr;
                }
            }
            else
            {
                int round = race.RaceTimeLink.SpeedTrialRound;
                if (raceInfoTitle)
                {
                    raceInfoTitle.text = ("Round - " + round);
                }
            }
            // A new race destroys every grid entry and requests a repopulate.
            if (raceID != race.ID)
            {
                if (ourGrid.gameObject.transform.childCount > 0)
                {
                    foreach (Transform child in ourGrid.gameObject.transform)
                    {
                        GameObject.Destroy(child.gameObject);
                    }
                }

                raceID = race.ID;
                bRequestPopulate = true;
            }
            
            // When every boat is on the same leg, metre gaps are forced, and the checkbox is
            // ticked and hidden.
            if( race.allBoatsSameLeg())
            {
            	bDisplayTimes = true;	//grayed out
            	if(!timesCheckbox.isChecked)
            		timesCheckbox.isChecked = true;
            	timesCheckbox.gameObject.SetActive(false);
            }
            else
            {
            	// Otherwise metre gaps show once the leader (Yachts[0]) has been past the previous
            	// mark for more than 180 of race time; before that, time gaps from the rounding
            	// are shown.
            	if( race.RaceTimeLink.raceTime - race.Yachts[0].contr.getMarkTime(race.currentLeg-1) > 180)
            		bDisplayTimes = true;
            	else
					bDisplayTimes = false;
            }
            
            if(race.RaceTimeLink.raceTime > race.RaceTimeLink.getFinishTime())
            {
            	bDisplayTimes = false;							//once over always ordinal
            }
            
            //update the leaderboard
            if (ourGrid.gameObject.transform.childCount < race.Yachts.Count || bRequestPopulate)
            {
                // Creates entries only for yachts whose controller has none. Unity treats
                // destroyed objects as null, so entries cleared on a race change count as missing
                // and are rebuilt here.
                for (int i = 0; i < race.Yachts.Count; i++)
                {
                    if (race.Yachts[i].contr.ourLegendEntry == null)
                    {
                        GameObject newObject = (GameObject)Instantiate(leaderboardEntry, ourGrid.gameObject.transform.position, Quaternion.identity);
                        newObject.transform.parent = ourGrid.gameObject.transform;
                        newObject.transform.localScale = Vector3.one;
                        newObject.layer = LayerMask.NameToLayer("NGUI_Leaderboard");
                                              
                        
                        // Linking the entry back to the yacht controller is what the branches
                        // below use to update it.
                        race.Yachts[i].contr.ourLegendEntry = newObject.GetComponent("NGUI_LegendValues") as NGUI_LegendValues;
                        ourGrid.repositionNow = true;
                    }
                }
            }
            
            if( race.speedTrials)		//order by distance to finish of the contributing laps
            {
               	YachtWrapper[] speedtrialboats = race.SortSpeedTrialOrder();		//always within the round for a speedtrial
               	race.SpeedTrialClockVisible = false;
               	bool anythingStarted = false;
               	float lowestDist = race.Yachts[0].contr.currentLegDistToMark;
               		for (int i = 0; i < race.Yachts.Count; i++)
						{
							if(race.Yachts[i].contr.HasSpeedTrialTime)
							{
								// Only yachts with a speed trial time are listed. The gap is
								// metres to the mark beyond Yachts[0], so 185.4 against 120 shows
								// "+65m".
								string diststr = "+"+ Mathf.Round(race.Yachts[i].contr.currentLegDistToMark - lowestDist) +"m";

								if (race.Yachts[i].contr.ourLegendEntry == null)
									bRequestPopulate = true;
								else
								{
									if (i + 1 != race.Yachts[i].contr.ourLegendEntry.placing)
										ourGrid.repositionNow = true;
									race.Yachts[i].contr.ourLegendEntry.setvalues(i + 1, race.Yachts[i].contr.teamName, race.Yachts[i].contr.legendHover, diststr, race.Yachts[i].contr.colour,1f, race.Yachts[i]);
								}
								anythingStarted = (race.Yachts[i].contr.getCurrentLeg() == race.currentLeg);
							}
						}
						
            }
            else if (bDisplayTimes)
            {
                float lowestDist = race.Yachts[0].contr.currentLegDistToMark;
                float lowestPrevDist = race.Yachts[0].contr.currentLegDistToPrevMark;
                int lowestLeg = race.Yachts[0].contr.getCurrentLeg();
                
                for (int i = 0; i < race.Yachts.Count; i++)
                {
                	float delta = Mathf.Round(race.Yachts[i].contr.currentLegDistToMark - lowestDist);
                	// A yacht a leg behind the leader gets its distance to the mark plus the
                	// leader's distance from that mark. A yacht 80 m short while the leader is 150
                	// m past shows "+230m".
                	if( lowestLeg > race.Yachts[i].contr.getCurrentLeg() )						//next leg starting points are different
                		delta = Mathf.Round(race.Yachts[i].contr.currentLegDistToMark + lowestPrevDist);
                	
                    string diststr = "+" + delta + "m";

                    //show dist difference
					if(StateController.Instance.getRaceElapsedTime() < 0)
					{
						// Before the start, every gap is zeroed, and so it is blanked below.
						delta = 0;
					}
                    // The leader and any boat level with it show no gap.
                    if( delta == 0 || i == 0)
                    	diststr = "";
                    
                    if (race.Yachts[i].contr.ourLegendEntry == null)
                        bRequestPopulate = true;
                    else
                    {
                    	// A placing that differs from the entry's current one triggers a grid
                    	// reposition.
                    	if (i + 1 != race.Yachts[i].contr.ourLegendEntry.placing)
                        	ourGrid.repositionNow = true;
                        race.Yachts[i].contr.ourLegendEntry.setvalues(i + 1, race.Yachts[i].contr.teamName, race.Yachts[i].contr.legendHover, diststr, race.Yachts[i].contr.colour, 1f, race.Yachts[i]);
                   	}
                }

            }
            else
            {
                // Time gaps follow mark-rounding order. Yachts not yet on the current leg are
                // faded to 0.66 alpha and measured at the current race time, while the others use
                // their own rounding time of the previous mark (currentLeg - 1). The first entry
                // shows no gap.
                YachtWrapper[] markRoundingOrder = race.sortMarkRoundingOrder();

                for (int i = 0; i < markRoundingOrder.Length; i++)
                {
                    string diststr = "";
                    float alpha = 1f;
                    
                    if( markRoundingOrder[i].contr.getCurrentLeg() != race.currentLeg)
                    {
                    	alpha = 0.66f;
                    	diststr = UtilitiesCS.minSecsToStr(race.RaceTimeLink.getDeltaTimeFromMark(race.currentLeg-1,race.RaceTimeLink.raceTime));
                    }
                    else
                    	diststr = UtilitiesCS.minSecsToStr(race.RaceTimeLink.getDeltaTimeFromMark(race.currentLeg-1,markRoundingOrder[i].contr.getMarkTime(race.currentLeg-1)));
                    
                    if (i == 0)
                        diststr = "";

                    if (markRoundingOrder[i].contr.ourLegendEntry == null)
                        bRequestPopulate = true;
                    else
                    {
                    	if (i + 1 != markRoundingOrder[i].contr.ourLegendEntry.placing)
                        	ourGrid.repositionNow = true;
                        markRoundingOrder[i].contr.ourLegendEntry.setvalues(i + 1, markRoundingOrder[i].contr.teamName, markRoundingOrder[i].contr.legendHover, diststr, markRoundingOrder[i].contr.colour,alpha,markRoundingOrder[i]);
	                
                   	}
                }
            }
        }
    }
}
