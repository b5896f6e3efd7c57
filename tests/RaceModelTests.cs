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
	public void MarkTimesKeepTheEarliestRounding()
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
	}

	[Fact]
	public void FlagsAreFoundByLowerCaseAcronymAndUnknownOnesGetTheBlank()
	{
		EngineHost.Reset();
		EngineHost.BeginScene();
		FlagManager flags = new GameObject("FlagManager").AddComponent<FlagManager>();
		flags.blank = new Texture2D(1, 1);
		Texture2D pum = new Texture2D(2, 2), other = new Texture2D(2, 2), cpr = new Texture2D(4, 4);
		AddFlag(flags, "pum", pum);
		AddFlag(flags, "pum", other);
		GameObject animated = new GameObject("cpr", typeof(AnimatedFlag));
		animated.transform.SetParent(flags.transform);
		animated.GetComponent<AnimatedFlag>().acronym = "cpr";
		animated.GetComponent<AnimatedTexture2D>().targets = new[] { cpr };
		EngineHost.EndScene();
		EngineHost.Frames(1);

		Assert.Same(pum, flags.GetFlag("PUM"));
		Assert.Same(cpr, flags.GetIcon("Cpr"));
		Assert.Same(flags.blank, flags.GetFlag("XXX"));
	}

	static void AddFlag(FlagManager flags, string acronym, Texture2D tex)
	{
		StaticFlag f = new GameObject(acronym).AddComponent<StaticFlag>();
		f.transform.SetParent(flags.transform);
		f.acronym = acronym;
		f.tex = f.icon = tex;
	}
}
