/*
 * Keeps the replay clock for a race: raceTime is the playback time, bounded below by minTime and
 * above by a live edge, actMaxTime, which is derived from maxTime. The seek methods move raceTime
 * through setRaceTime, which also records the size of each jump in raceDeltaTime. Most seeks also
 * clear keepUp, so playback stops chasing the live edge. Each frame, Update recomputes actMaxTime
 * first. While the Active component reports inactive, it pins raceTime to that edge; otherwise it
 * advances or reverses raceTime by the playback mode of whichever time-control UI Start found,
 * trying the uGUI one first. Mark times are held per index in a MarkRoundTimes and mirrored into
 * markTimesCopy.
 */
using UnityEngine;
using System;

public class TimeController : MonoBehaviour {
    public float raceTime;
    public float maxTime;
    public float actMaxTime;
    public float minTime;
    public float raceTimeScale = 1.0f;
    public float raceDeltaTime;
    public float raceStartTime = -1;
    public DateTime raceStartDateAndTime;
    MarkRoundTimes markTimes = new MarkRoundTimes();
    Active activeLink;
    StateController stateLink;

    public float[] markTimesCopy;
    public string raceStartDateTime;
    public float timeScaleView = 1.0f;
    public bool keepUp = false;
    public DateTime liveRecMaxTime;

    NGUI_TimeControl GUILink;
    UI_TimeControl uGUILink;
	
    /// <summary>
    /// Both UI links are optional lookups by tag, but Update calls GUINGUI whenever uGUILink is
    /// missing, and GUINGUI reads GUILink directly, so one of the two controls has to be found
    /// here.
    /// </summary>
    void Start () {
        activeLink = this.GetComponent<Active>();
        stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();

        GameObject gGUI = GameObject.FindWithTag("NGUI");
        if (gGUI)
        {
            GUILink = gGUI.GetComponent<NGUI_TimeControl>();
        }

        GameObject guGUI = GameObject.FindWithTag("UIObject");
        if (guGUI)
        {
            uGUILink = guGUI.GetComponentInChildren<UI_TimeControl>();
        }
    }
	
    /// <summary>
    /// Marks are read in pairs: round x spans mark 2x to mark 2x+2. The result is the highest x+1
    /// whose span holds raceTime, or 1 if none does. Once raceTime passes the last mark, every x
    /// matches, so the count of pairs is returned. Example: raceTime between marks 2 and 4 gives 2.
    /// </summary>
    public int SpeedTrialRound
    {
        get
        {
            int i = 1;
            for (int x = 0; x < ((markTimes.marks.Length / 2)); x++)
            {
                if ((raceTime >= markTimes.getMark(x * 2) && raceTime <= markTimes.getMark((x * 2) + 2)) || raceTime > markTimes.getMark(markTimes.marks.Length - 1))
                {
                    i = Mathf.Max(x + 1, i);
                }
            }
            return i;
        }
    }


    /// <summary>
    /// Jumps to 300 s before the start. It does nothing unless a start is set (raceStartTime is not
    /// -1) and maxTime already reaches that point.
    /// </summary>
    public void rewind()
    {
        if( maxTime < (raceStartTime-5 *60) || raceStartTime == -1 )
            return;
            
        setRaceTime(raceStartTime -5 * 60);
        keepUp = false;
    }

    public void toStart()
    {
        if( maxTime < (raceStartTime) || raceStartTime == -1 )
            return;
            
        setRaceTime(raceStartTime);
        keepUp = false;
    }

    /// <summary>
    /// Returns tm minus mark i, or 0 for an index out of range or a mark still at 100000. Example:
    /// mark 3 at 500 and tm 620 gives 120.
    /// </summary>
    public float getDeltaTimeFromMark(int i,float tm)
    {
        if( i < markTimes.marks.Length && i >= 0 && markTimes.marks[i] != 100000)
            return tm - markTimes.marks[i];
        else     
            return 0;
    }


    /// <summary>
    /// Both bounds are exclusive, so minTime and maxTime themselves count as outside.
    /// </summary>
    public bool timeWithinRaceTime(float time)
    {
        if( time > minTime && time < maxTime )
            return true;
        else 
            return false;
    }

    /// <summary>
    /// markTimesCopy is refreshed after every change, so it shows the marks as they stand now.
    /// </summary>
    public void setMark(int i,float tm)
    {
        markTimes.setMarkIfLT(i,tm);
        markTimesCopy = markTimes.marks;
    }
    /// <summary>
    /// The last mark index holds the finish.
    /// </summary>
    public float getFinishTime()
    {
        return markTimes.getMark(markTimes.marks.Length-1);
    }

    public int GetMarkAtTime(float t)
    {
        return markTimes.getMarkAtTime(t);
    }

    /// <summary>
    /// The recorded span after the start, never below 0.
    /// </summary>
    public float totalTime()
    {

        if( maxTime - raceStartTime > 0.0)
            return maxTime - raceStartTime;
        else 
            return 0;
    }

    /// <summary>
    /// Every seek and playback step passes through here. raceDeltaTime keeps the size of the last
    /// move: going from 1000 to 940 gives 60.
    /// </summary>
    void setRaceTime(float tm)
    {
        raceDeltaTime = Mathf.Abs( tm - raceTime);
        raceTime = tm;
    }

    /// <summary>
    /// tm is relative to the race start, and the seek only happens while the target is before
    /// maxTime. keepUp is cleared even when the seek is skipped.
    /// </summary>
    public void toTime(float tm)
    {
        if( tm + raceStartTime < maxTime)
            setRaceTime(tm + raceStartTime);

	    keepUp = false;
    }
    /// <summary>
    /// Absolute time: minTime is excluded, maxTime is allowed.
    /// </summary>
    public void toTimeAbs(float tm)
    {
         
        if( tm > minTime && tm <= maxTime)
            setRaceTime(tm);

	    keepUp = false;

    }

    /// <summary>
    /// Skipped for an index past the marks, a mark later than maxTime, or no start time set.
    /// </summary>
    public void toMark(int i)
    {
        if( markTimes == null )
            return;
        if( i < markTimes.marks.Length) {
            float tm = markTimes.marks[i];
            if (maxTime < tm || raceStartTime == -1 )
                return;
            setRaceTime(tm);
            keepUp = false;
        } else
            return;
    }
    /// <summary>
    /// Same checks as toMark, run on the mark time itself. The offset is then added: a mark at 800
    /// with offset -30 seeks to 770.
    /// </summary>
    public void toMarkOffset(int i,float timeOffset)
    {
        if( markTimes == null )
            return;
        if( i < markTimes.marks.Length) {
            float tm = markTimes.marks[i];
            if (maxTime < tm || raceStartTime == -1 )
                return;
            setRaceTime(tm + timeOffset);
            keepUp = false;
        } else
            return;
    }

    /// <summary>
    /// Jumps to the live edge and sets keepUp, so the catch-up logic in the GUI methods keeps
    /// following it.
    /// </summary>
    public void toEnd()
    {
        setRaceTime(actMaxTime);
        keepUp = true;
    }
    public float getRaceStartTime()
    {
        return raceStartTime;
    }

    /// <summary>
    /// The label is built from today's date plus startTime in seconds, so startTime is read as
    /// seconds since midnight.
    /// </summary>
    public void setRaceStartTime(float startTime)
    {
        raceStartTime = startTime;
        raceStartDateTime = DateTime.Today.AddSeconds(raceStartTime).ToString("MMMM d, HH:mm");
    }

    /// <summary>
    /// raceStartTime comes from the time-of-day part only, in seconds; the full DateTime is kept
    /// separately.
    /// </summary>
    public void SetRaceStartTime(DateTime dt)
    {
        raceStartDateAndTime = dt;
        raceStartDateTime = dt.TimeOfDay.ToString();
        raceStartTime =  (float)(dt.TimeOfDay.TotalSeconds);
    }

    public string getRaceStartDateTime()
    {
        return raceStartDateTime;
    }

    /// <summary>
    /// -1 signals that no start time is set.
    /// </summary>
    public float getRaceElapsedTime()
    {
        if( raceStartTime  == -1 )
            return -1;

        return raceTime - raceStartTime;
    }
    /// <summary>
    /// The fraction of the recorded span already played, clamped to 0..1. Example: start 1000,
    /// maxTime 3000, raceTime 1500 gives 0.25.
    /// </summary>
    public float getRaceProgress()
    {
        return Mathf.Clamp((raceTime - raceStartTime) / (maxTime - raceStartTime), 0,1);
    }
    public void setKeepUp(bool b)
    {
        keepUp = b;
    }
    /// <summary>
    /// Can only lower minTime.
    /// </summary>
    public void setMinTime(float tm)
    {
        minTime = Mathf.Min(tm,minTime);
    }
    /// <summary>
    /// Can only raise maxTime. Each rise stamps liveRecMaxTime, which Update uses to ease the live
    /// edge up to the new value.
    /// </summary>
    public void setMaxTime(float tm)
    {
        if (tm > maxTime)
        {
            maxTime = tm;
            liveRecMaxTime = DateTime.Now;

        }
    }
    public float getTimeSinceMark(int t)
    {
        if( t >= markTimes.marks.Length ) 
            return 0;

        if (t >= markTimes.marks.Length || markTimes.marks[t] == 100000)
            return 0;
        else
            return raceTime - markTimes.marks[t];
        
    }
    public float getTimeAtMark(int t)
    {
        if (t >= markTimes.marks.Length || markTimes.marks[t] == 100000)
            return 0;
        else
            return markTimes.marks[t];
        
    }
    /// <summary>
    /// Unlike getTimeAtMark, an unset or out-of-range mark comes back as 100000, not 0.
    /// </summary>
    public float getFullTimeAtMark(int t)
    {
        print("t: " + t);
        if (t >= markTimes.marks.Length || markTimes.marks[t] == 100000)
            return 100000;
        else
            return markTimes.marks[t];

    }

    public bool getMarkSet(int i)
    {
        if (i >= markTimes.marks.Length || markTimes.marks[i] == 100000)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Assumed length of a leg in seconds, used to turn time into a fraction of the current leg. In
    /// POSTRACE mode it is replaced by maxTime / numLegs.
    /// </summary>
    public float approxLegTime = 600;

    /// <summary>
    /// Returns the leg reached at maxTime plus the fraction of that leg covered. Example: leg 2
    /// starts at 1200, maxTime is 1500 and approxLegTime is 600, giving 2.5. It returns numLegs
    /// once maxTime lies in or past the last leg.
    /// </summary>
    public float getMaxLegFraction()
    {
        int leg = 0;
        float legFraction = 0;
        leg = markTimes.getMarkAtTime(maxTime);

        if (leg >= stateLink.numLegs())
            return stateLink.numLegs();

        if (stateLink.getRunMode() == StateController.POSTRACE)
        {
            approxLegTime = maxTime/stateLink.numLegs();
        }
        legFraction = Mathf.Clamp((maxTime - markTimes.getMark(leg)) / approxLegTime, 0, 1);
        return leg + legFraction;
    }

    void Update () 
    {
        if (stateLink.getRunMode() == StateController.LIVE)
        {
            // For the first 2 s after maxTime grows, the edge runs 2 s behind and advances in real
            // time. Example: 0.5 s after an update, actMaxTime = maxTime - 1.5. After that it
            // holds at maxTime. The whole span is checked because Seconds is only the seconds component.
            TimeSpan diff = DateTime.Now.Subtract(liveRecMaxTime);
            if (diff.TotalSeconds < 2)
                actMaxTime = maxTime + diff.Seconds + (diff.Milliseconds / 1000.0f) - 2;
            else
                actMaxTime = maxTime;
        }
        else
        {
            actMaxTime = maxTime;
        }

	    // While inactive, the clock follows the live edge and the playback UI is ignored.
	    if( activeLink.getActive() == false ) {
		    setRaceTime(actMaxTime);
		    return;
	    }    

        if (uGUILink)
        {
            GUIuGUI();
        }
        else
        {
            GUINGUI();
        }
    }

    /// <summary>
    /// lastTime and deltaTime measure the wall-clock gap between GUI calls, exposed through
    /// timeDeltaTime. Playback itself steps by Time.deltaTime.
    /// </summary>
    float lastTime = 0;
    float deltaTime = 0;
    public float timeDeltaTime { get { return deltaTime; } }

    /// <summary>
    /// PLAY and FFWD share one branch; any speed difference has to come from raceTimeScale.
    /// </summary>
    void GUINGUI()
    {

        deltaTime = Time.time - lastTime;
        lastTime = Time.time;
        if (GUILink.currentPlayBackMode == NGUI_TimeControl.ePlayBackMode.PLAY ||
            GUILink.currentPlayBackMode == NGUI_TimeControl.ePlayBackMode.FFWD)
        {
            // Catch-up applies while following live and more than 5 s behind the edge. More than
            // 20 s behind, the lerp factor is five times larger. Example: deltaTime 0.02 at scale
            // 1.1 gives 0.11, closing 11% of the gap per frame.
            if (keepUp == true && raceTime < actMaxTime - 5.0 && stateLink.getRunMode() == StateController.LIVE)
            {
                raceTimeScale = 1.1f;
                if (raceTime < actMaxTime - 20)
                    setRaceTime(Mathf.Lerp(raceTime, actMaxTime, 5.0f * Time.deltaTime * raceTimeScale));
                else
                    setRaceTime(Mathf.Lerp(raceTime, actMaxTime, Time.deltaTime * raceTimeScale));
            }
            else
                setRaceTime(Mathf.Clamp(raceTime + Time.deltaTime * raceTimeScale, minTime, actMaxTime));
            // Playback that reaches the edge resets the speed and turns keepUp on, so from then on
            // it follows live data.
            if (Mathf.Approximately(raceTime, actMaxTime))
            {
                raceTimeScale = 1.0f;
                keepUp = true;
            }
        }
        // Reverse stops following the edge and clamps at minTime.
        if (GUILink.currentPlayBackMode == NGUI_TimeControl.ePlayBackMode.FBWD)
        {
            keepUp = false;
            setRaceTime(Mathf.Clamp(raceTime - Time.deltaTime * raceTimeScale, minTime, actMaxTime));
            if (Mathf.Approximately(raceTime, minTime))
            {
                raceTimeScale = 1.0f;
            }
        }
        if (GUILink.currentPlayBackMode == NGUI_TimeControl.ePlayBackMode.STOP)
        {
            keepUp = false;
        }
    }

    /// <summary>
    /// Same logic as GUINGUI but driven by the uGUI control; a change to one usually needs
    /// mirroring in the other.
    /// </summary>
    void GUIuGUI()
    {

        deltaTime = Time.time - lastTime;
        lastTime = Time.time;
        if (uGUILink.currentPlayBackMode == UI_TimeControl.ePlayBackMode.PLAY ||
            uGUILink.currentPlayBackMode == UI_TimeControl.ePlayBackMode.FFWD)
        {
            if (keepUp == true && raceTime < actMaxTime - 5.0 && stateLink.getRunMode() == StateController.LIVE)
            {
                raceTimeScale = 1.1f;
                if (raceTime < actMaxTime - 20)
                    setRaceTime(Mathf.Lerp(raceTime, actMaxTime, 5.0f * Time.deltaTime * raceTimeScale));
                else
                    setRaceTime(Mathf.Lerp(raceTime, actMaxTime, Time.deltaTime * raceTimeScale));
            }
            else
                setRaceTime(Mathf.Clamp(raceTime + Time.deltaTime * raceTimeScale, minTime, actMaxTime));
            if (Mathf.Approximately(raceTime, actMaxTime))
            {
                raceTimeScale = 1.0f;
                keepUp = true;
            }
        }
        if (uGUILink.currentPlayBackMode == UI_TimeControl.ePlayBackMode.FBWD)
        {
            keepUp = false;
            setRaceTime(Mathf.Clamp(raceTime - Time.deltaTime * raceTimeScale, minTime, actMaxTime));
            if (Mathf.Approximately(raceTime, minTime))
            {
                raceTimeScale = 1.0f;
            }
        }
        if (uGUILink.currentPlayBackMode == UI_TimeControl.ePlayBackMode.STOP)
        {
            keepUp = false;
        }
    }
}
