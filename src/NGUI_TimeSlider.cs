/*
 * Shows a race timeline slider with numLegs + 1 markers labelled S, 1 to n-1 and F, and links
 * slider and race time both ways. Each frame, Update rebuilds the markers when the leg count
 * changes. UpdateLegBar then either derives RaceProgress from race state or, while slideBarToggle
 * is held, turns the slider position into a time and seeks with toTime. Update writes RaceProgress
 * back to the slider. The panel hides unless a normal-status, non-speed-trial race is active.
 */
using UnityEngine;

public class NGUI_TimeSlider : NGUI_Base
{
    private int maxLegs = 10;
    private int numLegs;
    private float LegWidth;

    private float RaceProgress;

    public GameObject timeMarkerSystem;

    public GameObject timeMarker_Prefab;
    public GameObject[] timeMarkerArray;

    /// <summary>
    /// Marker i of n legs sits at i/n along this row; with 4 legs the x values are 0, 108, 216, 324
    /// and 432.
    /// </summary>
    Vector3 markerStart = new Vector3(0, -12, 0);
    Vector3 markerEnd = new Vector3(432, -12, 0);

    public NGUI_ButtonPressed slideBarToggle;
    public UISlider timeSlider;

    private void timeLineButton(int thisButton)
    {
        // The last number (F) seeks to the finish, 0 (S) to the start, and any other n to the end
        // of leg n.
        Debug.Log("Time Line Set: " + thisButton);

        if (thisButton == StateController.Instance.numLegs())
        {
            StateController.Instance.toRaceFinish();
        }
        else if (thisButton == 0)
        {
            StateController.Instance.rewindStart();
        }
        else
        {
            StateController.Instance.jumpToEndOfLeg(thisButton);
        }
    }

    private void Update()
    {
        if (StateController.Instance 
            && StateController.Instance.getStatus() == YachtRace.NORMSTAT
            && !StateController.Instance.IsSpeedTrial() 
            && StateController.Instance.HasActiveYachtRace())
        {
            timeMarkerSystem.SetActive(true);
            // numLegs is refreshed only by UpdateLegBar below, so markers appear one frame after
            // activation. A zero leg count builds none, which also keeps i / numLegs from dividing
            // by zero.
            if (timeMarkerArray.Length != numLegs + 1 && numLegs != 0)
            {
                if (timeMarkerArray != null)
                {
                    foreach (GameObject thisMarker in timeMarkerArray)
                    {
                        Destroy(thisMarker);
                    }
                }

                timeMarkerArray = new GameObject[numLegs + 1];
                for (int i = 0; i < numLegs + 1; i++)
                {
                    GameObject tempObj = (GameObject)Instantiate(timeMarker_Prefab, timeMarkerSystem.transform.position, timeMarkerSystem.transform.rotation);

                    tempObj.transform.parent = timeMarkerSystem.transform;
                    tempObj.transform.localPosition = Vector3.Lerp(markerStart, markerEnd, (float)i / (float)numLegs);
                    tempObj.transform.localScale = Vector3.one;
                    tempObj.layer = LayerMask.NameToLayer("NGUI_Leaderboard");

                    NGUI_TimeButton thisButton = tempObj.GetComponent<NGUI_TimeButton>();
                    if (i == 0)
                    {
                        thisButton.setLabel("S");
                    }
                    else if (i == numLegs)
                    {
                        thisButton.setLabel("F");
                    }
                    else
                    {
                        thisButton.setLabel("" + i);
                    }
                    // Each marker keeps this object as target and its index as buttonNumber, the
                    // numbers timeLineButton expects.
                    thisButton.target = gameObject;
                    thisButton.buttonNumber = i;

                    timeMarkerArray[i] = tempObj;
                }
            }
            UpdateLegBar();
            timeSlider.sliderValue = RaceProgress;
        }
        else
        {
            timeMarkerSystem.SetActive(false);
        }
    }

    private void UpdateLegBar()
    {

        numLegs = StateController.Instance.numLegs();

        if (!slideBarToggle.bIsPressed())
        {
            // Progress is completed legs plus the live leg fraction, over numLegs. Example: 5
            // legs, leg 3 at 0.5 gives 2/5 + 0.5/5 = 0.5.
            if (StateController.Instance.isLive() && StateController.Instance.nextMarkValid())
            {
                if (numLegs != 0 && StateController.Instance.getCurrentLeg() > 0)
                {
                    RaceProgress = Mathf.Clamp01((StateController.Instance.getCurrentLeg() - 1) / (float)numLegs);
                    RaceProgress += (StateController.Instance.getLegProg() / ((float)numLegs));
                    RaceProgress = Mathf.Clamp01(RaceProgress);
                }
                else
                {
                    RaceProgress = 0;
                }
            }
            else
            {
                // Here the leg fraction comes from times: time since the last mark over the gap
                // between the previous and next mark times.
                if (numLegs != 0 && StateController.Instance.getCurrentLeg() > 0)
                {
                    RaceProgress = Mathf.Clamp01((StateController.Instance.getCurrentLeg() - 1) / (float)numLegs);
                    RaceProgress += ((StateController.Instance.getTimeSinceLastMark() / (StateController.Instance.getTimeAtNextMark() - StateController.Instance.getTimeAtPreviousMark())) / ((float)numLegs));
                    RaceProgress = Mathf.Clamp01(RaceProgress);

                }
                else
                {

                    RaceProgress = 0;

                }
            }
        }
        else
        {
            float currentSlideProgress = timeSlider.sliderValue;
            if (StateController.Instance.isLive())
            {
                // Splits the slider value into a mark index and a fraction. Example: 0.55 with 4
                // legs gives 2.2, so i = 2 and t = 0.2.
                int i = Mathf.FloorToInt(currentSlideProgress * numLegs);
                float t = currentSlideProgress * numLegs - (float)i;

                float newTime;
                newTime = StateController.Instance.getRaceTime();

                if (StateController.Instance.thisMarkSet(i + 1))
                {
                    float t2 = Mathf.Lerp(StateController.Instance.getTimeAtMark(i), StateController.Instance.getTimeAtMark(i + 1), t);
                    newTime = t2 - StateController.Instance.getRaceStartTime();
                }
                else if (StateController.Instance.thisMarkSet(i))
                {
                    // Mark i + 1 is not reached yet, so the leg duration is guessed as time since
                    // mark i over the active leg progress. Example: 120 s at 0.4 gives 300 s.
                    float maxRaceTimeGuess = (StateController.Instance.getRaceMaxTime() - StateController.Instance.getTimeAtMark(i)) / StateController.Instance.getActiveLegProg();
                    float maxGuessedTimeAtLeg = StateController.Instance.getTimeAtMark(i) + maxRaceTimeGuess;

                    float t2 = Mathf.Lerp(StateController.Instance.getTimeAtMark(i), maxGuessedTimeAtLeg, t);

                    // Below 5% progress that division would inflate the guess, so the time is
                    // pinned to mark i.
                    if (StateController.Instance.getActiveLegProg() < 0.05f)
                    {
                        t2 = StateController.Instance.getTimeAtMark(i);
                    }

                    newTime = t2 - StateController.Instance.getRaceStartTime();
                }
                StateController.Instance.toTime(newTime);
                // Holding RaceProgress at the slider value keeps Update from moving the handle
                // while it is dragged.
                RaceProgress = currentSlideProgress;
            }
            else
            {
                int i = Mathf.FloorToInt(currentSlideProgress * (float)numLegs);
                float t = currentSlideProgress * numLegs - (float)i;

                float timepoint = Mathf.Lerp(StateController.Instance.getTimeAtMark(i), StateController.Instance.getTimeAtMark(i + 1), t);

                StateController.Instance.toTime(timepoint - StateController.Instance.getRaceStartTime());
                RaceProgress = currentSlideProgress;
            }

        }
    }
}
