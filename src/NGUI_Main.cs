using UnityEngine;

public class NGUI_Main : NGUI_Base
{
	/// <summary>
	/// Class for state handling along with States 'tick over' from main menu to display
	/// Also is used for basic GUI events as there is no specific class for this
	/// </summary>
	
	public void setTrailValue(bool thisValue)
	{
		// Each toggle writes one display flag on the StateController and does nothing before it
		// exists.
		if(StateController.Instance != null)
			StateController.Instance.bTrailsOn = thisValue;
	}
	
	public void setWindValue(bool thisValue)
	{
		if(StateController.Instance != null)
			StateController.Instance.bWindOn = thisValue;
	}
	
	public void setAdvantageLineValue(bool thisValue)
	{
		if(StateController.Instance != null)
			StateController.Instance.bAdvantageOn = thisValue;
	}
	
	public void setLabelsValue(bool thisValue)
	{
		if(StateController.Instance != null)
			StateController.Instance.bLabelsOn = thisValue;
	}
	
	public void setAdvantageLineDistanceValue(bool thisValue)
	{
		if(StateController.Instance != null)
			StateController.Instance.bAdvantageDistOn = thisValue;
	}
	
	public void setSpeedArrowValue(bool thisValue)
	{
		if(StateController.Instance != null)
			StateController.Instance.bBoatSpeedOn = thisValue;
	}
	public void setDistanceArrowValue(bool thisValue)
	{
		if(StateController.Instance != null)
			StateController.Instance.bDistanceArrowOn = thisValue;
	}
    
    void doStateFunction()
    {
    }
}
