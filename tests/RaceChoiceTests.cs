using System.Linq;
using UnityEngine;
using Xunit;

public class RaceChoiceTests
{
	// The race list picks another race of the event, and another event from the menu replaces it: one race at a time, its labels with it.
	[Fact]
	public void ReplaysTheChosenEventsLastRace()
	{
		TestScene.Start();
		YachtRace race = TestScene.Load("Demo Venue");
		Assert.Equal(1021, race.ID);
		Assert.Equal(2, race.Yachts.Count);
		Assert.Contains("RACE 2 Demo Bay", EngineHost.ScreenText());

		EngineHost.Command("click RaceList");
		EngineHost.Frames(10);
		Assert.Equal(new[] { "AUH TEL", "PUM CPR" }, GameObject.Find("Races").GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text.Substring(0, 7)));
		race = TestScene.Load("EventButton(Clone)");
		Assert.Equal(new[] { 1011 }, StateController.Instance.yachtRaces.Select(r => r.GetComponent<YachtRace>().ID));
		Assert.Equal(new[] { "AUH", "TEL" }, TestScene.BoatLabels());

		EngineHost.Command("send NGUITopBar menuReturn");
		race = TestScene.Load("Demo2 Venue");
		Assert.Equal(new[] { 2011 }, StateController.Instance.yachtRaces.Select(r => r.GetComponent<YachtRace>().ID));
		Assert.Equal(new[] { "GMA", "SAN" }, TestScene.BoatLabels());
		Assert.Contains("RACE 1 Demo Harbour", EngineHost.ScreenText());
		Assert.False(UI_MainMenuHandler.Instance.liveRacePrompt.activeSelf);
	}
}
