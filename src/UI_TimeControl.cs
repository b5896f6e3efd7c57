/*
 * Keeps the replay playback mode and a speed index into timeSteps, writes the chosen speed to the
 * active race's raceTimeScale, and passes seek requests to StateController. The play, stop and
 * fast buttons each set mode and index together, and Update copies the mode onto four
 * UI_StateButtons every frame. In the fast paths an index below 1 means FBWD, 1 means PLAY and
 * above 1 means FFWD, and its absolute value picks the scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TimeControl : MonoBehaviour 
{
	public enum ePlayBackMode
	{
		PLAY,
		STOP,
		FFWD,
		FBWD
	}
	public ePlayBackMode currentPlayBackMode;

	/// <summary>
	/// Speed multipliers indexed by the absolute value of currentTimeStep; with nine entries the
	/// index is clamped to -8..8.
	/// </summary>
	public int[] timeSteps = new int[]{1,2,4,8,16,32,64,128,256};
	public int currentTimeStep = 1;

	public UI_StateButton playButton,stopButton,fastForwardButton,fastRewindButton;
	
	// Update is called once per frame
	void Update () 
	{
		playButton.bState = (currentPlayBackMode==ePlayBackMode.PLAY);
		stopButton.bState = (currentPlayBackMode==ePlayBackMode.STOP);
		fastForwardButton.bState = (currentPlayBackMode==ePlayBackMode.FFWD);
		fastRewindButton.bState = (currentPlayBackMode==ePlayBackMode.FBWD);
	}

	public void setPlayStop()
	{
		if(currentPlayBackMode == ePlayBackMode.PLAY)
		{
			setStop();
		}
		else
		{
			setPlay();
		}
	}

	public void setPlay()
	{
		currentPlayBackMode = ePlayBackMode.PLAY;
		currentTimeStep = 0;
		StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = (float)timeSteps[currentTimeStep] ;
		FFFB_SPEED = 1.0f;
	}

	public void setStop()
	{
		currentPlayBackMode = ePlayBackMode.STOP;
		// Stop uses index 1, so with the default table it writes scale 2, and a following
		// setFastForward moves to index 2 (scale 4, FFWD).
		currentTimeStep = 1;
		StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = (float)timeSteps[currentTimeStep];
	}
	
	public void rewind()
	{
		StateController.Instance.rewind();
		currentPlayBackMode =  ePlayBackMode.PLAY;
		currentTimeStep = 0;
		StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = (float)timeSteps[currentTimeStep];
	}
	
	void skipForward()
	{
		int leg = StateController.Instance.getCurrentLeg();
		// When rewinding beyond three quarters of a leg, the next leg counts as current, so the
		// skip targets the end of that following leg.
		if(StateController.Instance.getLegProg()>0.75f && currentPlayBackMode == ePlayBackMode.FBWD)
		{
			leg++;
		}
		
		if(leg<StateController.Instance.numLegs())
		{
			jumpToEndOfLeg(leg);
		}
		else if(leg==StateController.Instance.numLegs())
		{
			toRaceFinish();
		}
		else
		{
			end();
		}
	}
	
	void skipBackwards()
	{
		int leg = StateController.Instance.getCurrentLeg();
		// Early in a leg (under a quarter) and not rewinding, go back one more leg. Example: leg 3
		// at 10% becomes 2 and jumps to the end of leg 1, while leg 3 at 50% jumps to the end of
		// leg 2.
		if(StateController.Instance.getLegProg()<0.25f && currentPlayBackMode != ePlayBackMode.FBWD)
		{
			leg--;
		}
		
		if(leg>1)
		{
			jumpToEndOfLeg(leg-1);
		}
		else if(leg==1)
		{
			rewindStart();
		}
		else
		{
			rewind();
		}
	}

	public void rewindStart()
	{
		StateController.Instance.rewindStart();
	}
	
	public void jumpToEndOfLeg(int i)
	{
		StateController.Instance.jumpToEndOfLeg(i);
	}

	public void jumpToEndOfLegOffset(int i, float timeOffset)
	{
		StateController.Instance.jumpToEndOfLegOffset(i,timeOffset);
	}
	
	public void toRaceFinish()
	{
		StateController.Instance.toRaceFinish();
	}
	
	public void stepForward()
	{
		setStop();
		// Above -2.0 since the current leg's mark, target the next leg (clamped to 0..numLegs),
		// otherwise the current leg, both with offset 1.0.
		if(StateController.Instance.getTimeSinceMark(StateController.Instance.getActiveYachtRace().currentLeg) > -2.0f)
		{
			jumpToEndOfLegOffset(Mathf.Clamp(StateController.Instance.getActiveYachtRace().currentLeg+1,0,StateController.Instance.getActiveYachtRace().numLegs()),1.0f);
		}
		else
		{
			jumpToEndOfLegOffset(StateController.Instance.getActiveYachtRace().currentLeg,1.0f);
		}
	}
	
	public void stepBack()
	{
		setStop();
		// Checks the previous leg's mark (not below leg 0): under 2.0 since it, go two legs back,
		// otherwise one, clamped to 0..numLegs with offset -1.0. Example: currentLeg 3 and 1.5
		// since mark 2 targets leg 1.
		if(StateController.Instance.getTimeSinceMark(Mathf.Max(StateController.Instance.getActiveYachtRace().currentLeg-1,0)) < 2.0f)
		{
			jumpToEndOfLegOffset(Mathf.Clamp(StateController.Instance.getActiveYachtRace().currentLeg-2,0,StateController.Instance.getActiveYachtRace().numLegs()),-1.0f);
		}
		else
		{
			jumpToEndOfLegOffset(Mathf.Clamp(StateController.Instance.getActiveYachtRace().currentLeg-1,0,StateController.Instance.getActiveYachtRace().numLegs()),-1.0f);
		}
	}
	
	public void end()
	{
		StateController.Instance.end();
		currentPlayBackMode = ePlayBackMode.PLAY;
		// Writes scale 1 directly and leaves currentTimeStep as it was, so the next fast press
		// steps from the old index.
		StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = 1.0f;
	}
	
	public void setFastForward()
	{
		// Example from play (index 0): one press gives index 1, scale 2, PLAY; another gives index
		// 2, scale 4, FFWD; presses beyond index 8 stay at 256.
		currentTimeStep++;
		if(currentTimeStep>timeSteps.Length - 1)
		{
			currentTimeStep = timeSteps.Length - 1;
		}
		
		// Zero and negative steps run backwards: step -2 gives scale 4, which TimeController runs
		// backwards in FBWD.
		if(currentTimeStep>0)
		{
			StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = (float)timeSteps[currentTimeStep] ;
		}
		else
		{
			StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = (float)timeSteps[Mathf.Abs(currentTimeStep)] ;
		}
		if(currentTimeStep==1)
		{currentPlayBackMode =  ePlayBackMode.PLAY;}
		else if(currentTimeStep>1)
		{currentPlayBackMode =  ePlayBackMode.FFWD;}
		else if(currentTimeStep<1)
		{currentPlayBackMode =  ePlayBackMode.FBWD;}
	}
	
	public void setFastRewind()
	{
		// Example from stop (index 1): one press gives index 0, scale 1, FBWD; another gives -1,
		// scale 2, FBWD; the floor is -8, which is scale 256.
		currentTimeStep--;
		if(currentTimeStep<-timeSteps.Length + 1)
		{
			currentTimeStep = -(timeSteps.Length -1);
		}
		
		if(currentTimeStep>0)
		{
			StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = (float)timeSteps[currentTimeStep] ;
		}
		else
		{
			StateController.Instance.getActiveYachtRace().RaceTimeLink.raceTimeScale = (float)timeSteps[Mathf.Abs(currentTimeStep)] ;
		}
		
		if(currentTimeStep==1)
		{currentPlayBackMode =  ePlayBackMode.PLAY;}
		else if(currentTimeStep>1)
		{currentPlayBackMode =  ePlayBackMode.FFWD;}
		else if(currentTimeStep<1)
		{currentPlayBackMode =  ePlayBackMode.FBWD;}
	}
	
	public float FFFB_SPEED = 1.0f;
	public float FFFB_INC = 1.0f;
	float ffFactor = 0.0f;

}
