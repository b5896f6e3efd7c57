/*
 * Polls StateController's active race every frame to keep the title bar text and the elapsed-time
 * label up to date.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TopBar : MonoBehaviour 
{
	protected YachtRace race;
	public Text titleBarTitle;
	public Text raceTimeLabel;

	protected int currentRaceID = -1;
	
	public void setYachtRace(YachtRace thisRace)
	{
		race = thisRace;
	}

	public void pushTitles(string mainTitle)
	{
		titleBarTitle.text = mainTitle;
	}
	
	void Update ()
	{
		if(StateController.Instance.getActiveYachtRace() != null)
		{
			// The race ID is stored only once the race has boats, so the title is retried each
			// frame until they exist.
			if(currentRaceID != StateController.Instance.GetRaceID() && StateController.Instance.getActiveYachtRace().hasBoats())
			{
				currentRaceID = StateController.Instance.GetRaceID();
				race = StateController.Instance.getActiveYachtRace();
				pushTitles(race.InfoTitles[1].ToUpper() + " " + race.InfoTitles[2]);
			}
			
			// In speed trials the title is rewritten every frame with the current round.
			if(race != null && race.speedTrials)
			{
				pushTitles(race.InfoTitles[1].ToUpper() + " Round - "+ race.RaceTimeLink.SpeedTrialRound);
			}
			
			if(raceTimeLabel && race != null)
			{
				raceTimeLabel.text = race.ElapsedTimeStr;
			}
		}
	}
}
