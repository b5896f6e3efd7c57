/*
 * Drives race playback speed from on-screen controls. Each speed handler sets currentPlayBackMode
 * and currentTimeStep, then writes a multiplier from timeSteps into the active race's
 * RaceTimeLink.raceTimeScale. The skip and jump handlers pass seeking to stateLink. Update only
 * mirrors currentPlayBackMode onto the four button pairs. currentTimeStep is signed: steps above 1
 * mean fast-forward, steps below 1 mean backward play, and the fast handlers index timeSteps with
 * the step's magnitude.
 */
using UnityEngine;

public class NGUI_TimeControl : NGUI_Base
{
    public enum ePlayBackMode
    {
        PLAY,
        STOP,
        FFWD,
        FBWD
    }

    public ePlayBackMode currentPlayBackMode = ePlayBackMode.PLAY;

    /// <summary>
    /// Multipliers for raceTimeScale. The last index caps both fast-forward and fast-rewind.
    /// </summary>
    public int[] timeSteps = { 1, 2, 4, 8, 16, 32, 64, 128, 256 };
    /// <summary>
    /// Signed index that the fast handlers keep between -(timeSteps.Length - 1) and
    /// timeSteps.Length - 1, which is -8 to 8 with the default table.
    /// </summary>
    public int currentTimeStep = 1;

    public GameObject stopButton;
    public GameObject playButton;
    public GameObject fastForwardButton;
    public GameObject fastRewindButton;

    /// <summary>
    /// Highlighted counterparts; Update shows exactly one object of each plain/active pair.
    /// </summary>
    public GameObject stopButtonActive;
    public GameObject playButtonActive;
    public GameObject fastForwardButtonActive;
    public GameObject fastRewindButtonActive;

    private float ffFactor;

    public float FFFB_SPEED = 1.0f;
    public float FFFB_INC = 1.0f;

    private void Update()
    {

        playButton.SetActive(currentPlayBackMode != ePlayBackMode.PLAY);
        playButtonActive.SetActive(currentPlayBackMode == ePlayBackMode.PLAY);

        stopButton.SetActive(currentPlayBackMode != ePlayBackMode.STOP);
        stopButtonActive.SetActive(currentPlayBackMode == ePlayBackMode.STOP);

        fastForwardButton.SetActive(currentPlayBackMode != ePlayBackMode.FFWD);
        fastForwardButtonActive.SetActive(currentPlayBackMode == ePlayBackMode.FFWD);

        fastRewindButton.SetActive(currentPlayBackMode != ePlayBackMode.FBWD);
        fastRewindButtonActive.SetActive(currentPlayBackMode == ePlayBackMode.FBWD);
    }

    protected void setPlay()
    {
        currentPlayBackMode = ePlayBackMode.PLAY;
        // Step 0 selects timeSteps[0], which is 1 with the default table.
        currentTimeStep = 0;
        StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = timeSteps[currentTimeStep];
        FFFB_SPEED = 1.0f;
    }

    protected void setStop()
    {
        currentPlayBackMode = ePlayBackMode.STOP;
        currentTimeStep = 1;
        StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = timeSteps[currentTimeStep];
    }

    protected void rewind()
    {
        stateLink.rewind();
        currentPlayBackMode = ePlayBackMode.PLAY;
        currentTimeStep = 0;
        StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = timeSteps[currentTimeStep];
    }

    void skipForward()
    {
        // Targets the end of the current leg. When fast-rewinding more than 75% through a leg, the
        // target moves one leg on. With 4 legs: leg 2 jumps to the end of leg 2, leg 4 goes to the
        // finish, and a bumped leg 5 calls end().
        int currentLeg = stateLink.getCurrentLeg();

        if (stateLink.getLegProg() > 0.75f && currentPlayBackMode == ePlayBackMode.FBWD)
            currentLeg++;

        if (currentLeg < stateLink.numLegs())
            jumpToEndOfLeg(currentLeg);
        else if (currentLeg == stateLink.numLegs())
            toRaceFinish();
        else
            end();
    }

    void skipBackwards()
    {
        // Under 25% into a leg, while not fast-rewinding, the previous leg counts as current, so a
        // press just after a mark goes back past it. Example: leg 3 at 10% becomes leg 2 and jumps
        // to the end of leg 1. Leg 1 calls rewindStart, and 0 or below calls rewind().
        int currentLeg = stateLink.getCurrentLeg();

        if (stateLink.getLegProg() < 0.25f && currentPlayBackMode != ePlayBackMode.FBWD)
            currentLeg--;

        if (currentLeg > 1)
            jumpToEndOfLeg(currentLeg - 1);
        else if (currentLeg == 1)
            rewindStart();
        else
            rewind();
    }

    protected void rewindStart()
    {
        stateLink.rewindStart();
    }

    protected void jumpToEndOfLeg(int i)
    {
        stateLink.jumpToEndOfLeg(i);
    }

    protected void toRaceFinish()
    {
        stateLink.toRaceFinish();
    }

    protected void end()
    {
        // Writes 1.0 directly and leaves currentTimeStep unchanged.
        stateLink.end();
        currentPlayBackMode = ePlayBackMode.PLAY;
        StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = 1.0f;
    }

    protected void setFastForward()
    {
        // Moves one step up, capped at the last index (256). From -3 (scale 8, FBWD) one call
        // gives -2 (scale 4, FBWD), so a rewind slows before running forward.
        currentTimeStep++;
        if (currentTimeStep > timeSteps.Length - 1)
        {
            currentTimeStep = timeSteps.Length - 1;
        }
        if (currentTimeStep > 0)
        {
            StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = timeSteps[currentTimeStep];
        }
        else
        {
            // Non-positive steps play backwards at the mirrored magnitude, e.g. step -3 gives 8, which
            // TimeController runs backwards in FBWD.
            StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = timeSteps[Mathf.Abs(currentTimeStep)];

        }

        // Exactly 1 is PLAY, above 1 is FFWD, and 0 or below is FBWD.
        if (currentTimeStep == 1)
        {
            currentPlayBackMode = ePlayBackMode.PLAY;
        }
        else if (currentTimeStep > 1)
        {
            currentPlayBackMode = ePlayBackMode.FFWD;
        }
        else if (currentTimeStep < 1)
        {
            currentPlayBackMode = ePlayBackMode.FBWD;
        }
    }

    protected void setFastRewind()
    {
        // Mirror of setFastForward, one step down and floored at -(timeSteps.Length - 1). From 1
        // (scale 2, PLAY) one call gives 0 (scale timeSteps[0], FBWD).
        currentTimeStep--;
        if (currentTimeStep < -timeSteps.Length + 1)
        {
            currentTimeStep = -(timeSteps.Length - 1);
        }
        if (currentTimeStep > 0)
        {
            StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = timeSteps[currentTimeStep];
        }
        else
        {
            StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = timeSteps[Mathf.Abs(currentTimeStep)];
        }

        if (currentTimeStep == 1)
        {
            currentPlayBackMode = ePlayBackMode.PLAY;
        }
        else if (currentTimeStep > 1)
        {
            currentPlayBackMode = ePlayBackMode.FFWD;
        }
        else if (currentTimeStep < 1)
        {
            currentPlayBackMode = ePlayBackMode.FBWD;
        }
    }
}
