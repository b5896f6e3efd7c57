/*
 * Unit tests build a TimeController, GPSDegMinSec, FlagManager and AnimatedTexture2D directly on
 * fresh GameObjects after EngineHost.Reset. Scene tests load the Demo venue to check lay-line
 * angles and buoy visibility. Parallel test runs are turned off for the whole assembly, since
 * every test drives shared singletons such as EngineHost and StateController.Instance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RaceModelTests
{
	/// <summary>
	/// Resets the engine host first, so no state from an earlier test reaches the new clock.
	/// </summary>
	static TimeController NewClock()
	{
		EngineHost.Reset();
		return new GameObject("race").AddComponent<TimeController>();
	}

	[Fact]
	public void MarkTimesKeepTheEarliestRounding()
	{
		TimeController clock = NewClock();
		// The same mark is set three times in no particular order. Only the earliest time, 100, is
		// kept.
		clock.setMark(0, 120f);
		clock.setMark(0, 100f);
		clock.setMark(0, 130f);
		clock.setMark(2, 400f);

		Assert.Equal(100f, clock.getTimeAtMark(0));
		// Mark 1 was never set and reads 100000 in markTimesCopy.
		Assert.Equal(100000f, clock.markTimesCopy[1]);
		// At 399 the clock is still at mark 0, because unset mark 1 does not count. At exactly 400
		// it reports mark 2, so that boundary is inclusive.
		Assert.Equal(0, clock.GetMarkAtTime(399f));
		Assert.Equal(2, clock.GetMarkAtTime(400f));
	}

	[Fact]
	public void SouthernAndWesternDegreesTakeTheirMinutesAwayFromZero()
	{
		// Worked through: 10 + 30/60 = 10.5, then made negative; 3 + 15/60 + 36/3600 = 3.26, then
		// made negative.
		GPSDegMinSec gps = new GPSDegMinSec { degLat = -10, minLat = 30, degLon = -3, minLon = 15, secLon = 36f };
		Assert.Equal(-10.5f, gps.DecimalLatitude, 4);
		Assert.Equal(-3.26f, gps.DecimalLongitude, 4);
	}

	// Once the wind has come, the downwind lay lines take the wind manager's downwind angle (65% of the upwind one).
	[Fact]
	public void DownwindLayLinesTakeTheDownwindAngle()
	{
		TestScene.Start();
		TestScene.Load("Demo Venue");
		// A non-null wind manager shows the wind has arrived before the two angles are compared.
		Assert.NotNull(StateController.Instance.getActiveYachtRace().windManager);
		Assert.Equal(0.65f * StateController.Instance.GetLayLinesAngleUW(), StateController.Instance.GetLayLinesAngleDW(), 4);
	}

	// Mark 2 gets a hidden sample between its two visible ones: with three samples, the buoy hides once that time has passed.
	[Fact]
	public void DataControlledBuoyTakesTheStateOfItsLatestSample()
	{
		TestScene.Start();
		// Frame adds the feed's leading 16 and trailing 16, 3, and doubles any 16 in the body.
		byte[] hidden = FeedTests.Frame(0xB5, 1, 0x03, 0xFD, 0, 2, 1, 0, 0x32, 0, 0x4D, 0x0E, 0x90, 0x7F, 0xFF, 0x15, 0xA0, 0x80, 0, 0xC3, 0x50, 0, 0, 0, 0xFF);
		// after the course information and the first five marks
		FeedTests.Patch("Demo/Demo_R2.bin", d => d.Take(160).Concat(hidden).Concat(d.Skip(160)).ToArray());
		YachtRace race = TestScene.Load("Demo Venue");
		BuoyController mark = race.GetComponentsInChildren<BuoyController>().Single(b => b.ID == 2);
		EngineHost.Command("click Stop");
		// The two absolute times fall on either side of the inserted hidden sample's time.
		StateController.Instance.toTimeAbs(50490f);
		EngineHost.Frames(3);
		Assert.True(mark.shouldBeVisible());
		StateController.Instance.toTimeAbs(50550f);
		EngineHost.Frames(3);
		Assert.False(mark.shouldBeVisible());
	}

	[Fact]
	public void FlagsAreFoundByLowerCaseAcronymAndUnknownOnesGetTheBlank()
	{
		EngineHost.Reset();
		EngineHost.BeginScene();
		FlagManager flags = new GameObject("FlagManager").AddComponent<FlagManager>();
		flags.blank = new Texture2D(1, 1);
		Texture2D pum = new Texture2D(2, 2), other = new Texture2D(2, 2), cpr = new Texture2D(4, 4);
		// Two static flags share the acronym "pum". The lookup below must return the first one
		// added.
		AddFlag(flags, "pum", pum);
		AddFlag(flags, "pum", other);
		// The test then reads an AnimatedTexture2D from this same object and gives it the single
		// frame that GetIcon must return.
		GameObject animated = new GameObject("cpr", typeof(AnimatedFlag));
		animated.transform.SetParent(flags.transform);
		animated.GetComponent<AnimatedFlag>().acronym = "cpr";
		animated.GetComponent<AnimatedTexture2D>().targets = new[] { cpr };
		EngineHost.EndScene();
		// One frame runs before any lookup, after the scene has been closed.
		EngineHost.Frames(1);

		Assert.Same(pum, flags.GetFlag("PUM"));
		Assert.Same(cpr, flags.GetIcon("Cpr"));
		Assert.Same(flags.blank, flags.GetFlag("XXX"));
	}

	// An animated flag's loop shows every frame, and one played forward and back turns at its last frame.
	[Fact]
	public void AnimatedFlagsLoopThroughEveryFrameAndTurnAtTheEnd()
	{
		EngineHost.Reset();
		EngineHost.BeginScene();
		// frameTime is zero in Animated, so the current frame can move on every tick. Eight ticks
		// run over three frames.
		Texture2D[] frames = { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
		AnimatedTexture2D loop = Animated(frames, AnimatedTextureType.LOOP), back = Animated(frames, AnimatedTextureType.FORWARDREVERSE);
		EngineHost.EndScene();
		string looped = "", turned = "";
		for (int i = 0; i < 8; i++)
		{
			EngineHost.Frames(1);
			looped += System.Array.IndexOf(frames, loop.Current);
			turned += System.Array.IndexOf(frames, back.Current);
		}

		Assert.Equal(3, looped.Distinct().Count());
		// "21" in the index trace means that after the last frame, index 2, the forward-reverse
		// texture steps back to 1.
		Assert.Contains("21", turned);
	}

	static AnimatedTexture2D Animated(Texture2D[] frames, AnimatedTextureType type)
	{
		AnimatedTexture2D a = new GameObject(type.ToString()).AddComponent<AnimatedTexture2D>();
		a.targets = frames;
		a.type = type;
		a.frameTime = 0f;
		return a;
	}

	/// <summary>
	/// The same texture serves as both the flag and the icon.
	/// </summary>
	static void AddFlag(FlagManager flags, string acronym, Texture2D tex)
	{
		StaticFlag f = new GameObject(acronym).AddComponent<StaticFlag>();
		f.transform.SetParent(flags.transform);
		f.acronym = acronym;
		f.tex = f.icon = tex;
	}
}
