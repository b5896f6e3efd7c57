using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RaceModelTests
{
	static TimeController NewClock()
	{
		EngineHost.Reset();
		return new GameObject("race").AddComponent<TimeController>();
	}

	[Fact]
	public void MarkTimesKeepTheEarliestRoundingAndShowDeltasAsMinutesAndSeconds()
	{
		TimeController clock = NewClock();
		clock.setMark(0, 120f);
		clock.setMark(0, 100f);
		clock.setMark(0, 130f);
		clock.setMark(2, 400f);

		Assert.Equal(100f, clock.getTimeAtMark(0));
		Assert.Equal(100000f, clock.markTimesCopy[1]);
		Assert.Equal(0, clock.GetMarkAtTime(399f));
		Assert.Equal(2, clock.GetMarkAtTime(400f));
		Assert.Equal("+1:15", UtilitiesCS.minSecsToStr(clock.getDeltaTimeFromMark(0, 175.4f)));
		Assert.Equal("-0:05", UtilitiesCS.minSecsToStr(clock.getDeltaTimeFromMark(0, 95f)));
		Assert.Equal("+0:00", UtilitiesCS.minSecsToStr(clock.getDeltaTimeFromMark(1, 500f)));
	}
}
