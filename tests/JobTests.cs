using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void Job2ReplaysTheChosenEventsLastRace()
	{
		TestScene.Start();
		YachtRace race = TestScene.Load("Demo Venue");
		Assert.Equal(1021, race.ID);
		Assert.Equal(2, race.Yachts.Count);
		Assert.Contains("RACE 2 Demo Bay", EngineHost.ScreenText());
	}
}
