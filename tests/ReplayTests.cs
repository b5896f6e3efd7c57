/*
 * Replays the Demo venue's race and drives it through the uGUI and NGUI controls, keyboard keys
 * and direct toTime seeks. Each check reads the race clock, boat positions or UI text. Times are
 * compared as seconds after T0, which is CPR's first rounding time in the summary written by the
 * F1 test. Helpers run a few frames after every seek or click, so the scene has updated before
 * anything is asserted.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReplayTests
{
	/// <summary>
	/// Matches the 50400.0 first rounding in the F1 test's summary, so Now() reads 0 there and
	/// after rewindStart.
	/// </summary>
	const float T0 = 50400f;

	static float Now() { return StateController.Instance.getRaceTime() - T0; }

	/// <summary>
	/// First throws if no boat of that team is in the active race.
	/// </summary>
	static Vector3 Boat(string name)
	{
		return StateController.Instance.getActiveYachtRace().Yachts.First(y => y.contr.teamName == name).contr.transform.position;
	}

	/// <summary>
	/// Three frames let the boats and both UI toolkits catch up with the new time.
	/// </summary>
	static void At(float t)
	{
		StateController.Instance.toTime(t);
		EngineHost.Frames(3);
	}

	static void Click(string name)
	{
		EngineHost.Command("click " + name);
		EngineHost.Frames(2);
	}

	/// <summary>
	/// Only x and z are checked, each within one unit; height is ignored.
	/// </summary>
	static void Near(float x, float z, Vector3 p)
	{
		Assert.InRange(p.x, x - 1, x + 1);
		Assert.InRange(p.z, z - 1, z + 1);
	}

	static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	[Fact]
	public void PlayStopStepTheJumpButtonsAndTheSliderMoveTheBoatsAlongTheirTracks()
	{
		TestScene.Start();
		TestScene.Load("Demo Venue");
		float z = Boat("PUM").z;
		EngineHost.Frames(30);
		// Thirty frames of normal play move PUM between 1 and 3 units along z.
		Assert.InRange(Boat("PUM").z - z, 1f, 3f);
		Click("Stop");
		float t = Now();
		EngineHost.Frames(30);
		Assert.Equal(t, Now());
		Click("FastRewind");
		EngineHost.Frames(30);
		Assert.InRange(t - Now(), 1f, 1.2f);
		// A fast forward while rewinding at 2x slows the rewind to 1x
		At(100);
		Click("FastRewind");
		Click("FastForward");
		t = Now();
		EngineHost.Frames(30);
		Assert.InRange(t - Now(), 1f, 1.2f);
		// Rewind plays from before the start at normal speed
		Click("Rewind");
		t = Now();
		EngineHost.Frames(30);
		Assert.InRange(Now() - t, 1f, 1.2f);

		At(60);
		Near(-187.87f, 212.13f, Boat("PUM"));
		Near(196.35f, 203.65f, Boat("CPR"));
		Click("StepForward");
		// A step lands one second past a rounding time. The NGUI marker "1" seeks to 113.14, so
		// stepping forward from 60 gives 114.14.
		Assert.Equal(114.14f, Now(), 1);
		At(140);
		Click("StepBack");
		// Stepping back goes to one second before the rounding: 113.14 − 1 = 112.14. A second step
		// back reaches 0 − 1 = −1.
		Assert.Equal(112.14f, Now(), 1);
		Click("StepBack");
		Assert.Equal(-1f, Now(), 1);
		// Before the start (leg 0) a step back goes to the start.
		At(-10);
		Click("StepBack");
		Assert.Equal(-1f, Now(), 1);
		Click("ToFinish");
		Assert.Equal(163.18f, Now(), 1);
		At(500);
		// A seek well past the end lands on the finish time, 163.18, the same as ToFinish. ToEnd
		// below gives 177 instead.
		Assert.Equal(163.18f, Now(), 1);
		Click("ToStart");
		Near(-40, 0, Boat("PUM"));
		Near(40, 0, Boat("CPR"));
		// At the start the boats sit 80 units apart on z = 0. The markers read S, 1 and F, in that
		// order.
		Assert.Equal("S 1 F", string.Join(" ", GameObject.Find("MarkerBase").GetComponentsInChildren<UnityEngine.UI.Text>().Select(x => x.text)));
		// Find returns the first clone. Its seek puts PUM at (0, 400).
		Click("LegMarker(Clone)");
		Near(0, 400, Boat("PUM"));
		Click("ToEnd");
		Assert.Equal(177f, Now(), 1);
		// Three quarters of two legs: half way between the mark times of leg 2.
		EngineHost.Command("drag TimeSlider/Slider 0.75");
		// Worked through: leg 2 runs from 113.14 to 163.18, and the midpoint is (113.14 + 163.18)
		// / 2 = 138.16.
		Assert.Equal(138.16f, Now(), 1);
	}

	[Fact]
	public void TheNguiControlsShowTheModeAndSeekThroughTheStateController()
	{
		TestScene.Start();
		TestScene.Load("Demo Venue");
		Click("Stop");
		EngineHost.Command("send NGUI setStop");
		// setStop swaps the NGUIStop button for NGUIStopActive.
		Assert.True(GameObject.Find("NGUIStopActive") != null && GameObject.Find("NGUIStop") == null);
		EngineHost.Command("send NGUI toRaceFinish");
		Assert.Equal(163.18f, Now(), 1);
		// Picks the NGUI marker whose label reads "1"; its click seeks to that rounding, 113.14.
		Transform one = GameObject.Find("NGUIMarkers").transform.Cast<Transform>().First(m => m.GetComponent<NGUI_TimeButton>().buttonLabel.text == "1");
		one.gameObject.SendMessage("OnClick");
		Assert.Equal(113.14f, Now(), 1);
		EngineHost.Command("send NGUI rewindStart");
		Assert.Equal(0f, Now(), 1);
		EngineHost.Command("drag NGUITimeSlider 0.75");
		Assert.Equal(138.16f, Now(), 1);
		// NGUI's rewind sets normal speed for the playing clock
		Click("Play");
		EngineHost.Command("send NGUI rewind");
		float t = Now();
		EngineHost.Frames(30);
		Assert.InRange(Now() - t, 1f, 1.2f);
	}

	// Rows top-down on the uGUI board, then by entry name on the NGUI board: place, name, gap, and "~" when dimmed.
	static string Rows()
	{
		// The uGUI rows are sorted by descending local y, so the top row comes first. The NGUI
		// rows are sorted by object name.
		var ui = GameObject.Find("LeaderBoard").GetComponentsInChildren<UI_LegendValues>().OrderByDescending(v => v.transform.localPosition.y)
			.Select(v => v.place.text + " " + v.name.text + " " + v.time.text + (v.time.color.a < 1 ? "~" : ""));
		var ng = GameObject.Find("NGUILeaderBoard/Grid").GetComponentsInChildren<NGUI_LegendValues>().OrderBy(v => v.gameObject.name)
			.Select(v => v.place.text + " " + v.name.text + " " + v.time.text + (v.time.color.a < 1 ? "~" : ""));
		return string.Join(" | ", ui) + " / " + string.Join(" | ", ng);
	}

	[Fact]
	public void TheLeaderboardsShowMetresOnOneLegAndTimesFromTheLastRounding()
	{
		TestScene.Start();
		TestScene.Load("Demo Venue");
		Click("Stop");
		At(60);
		// At 60 both boats are on leg one, so the gap is in metres. The leader has no gap, which
		// leaves two spaces after its name.
		Assert.Equal("1 PUM  | 2 CPR +8m / 1 PUM  | 2 CPR +8m", Rows());
		At(117);
		// Just after mark 1 the gap becomes a time and is shown dimmed, marked by "~".
		Assert.Equal("1 PUM  | 2 CPR +0:03~ / 1 PUM  | 2 CPR +0:03~", Rows());
		At(175);
		Assert.Equal("1 PUM  | 2 CPR +0:06 / 1 PUM  | 2 CPR +0:06", Rows());
		// 175 seconds shows as 02:55.
		Assert.Equal("02:55", Label("NGUILeaderBoard/RaceTime"));
		Assert.Equal(new[] { "flag_PUM", "flag_CPR" }, GameObject.Find("NGUILeaderBoard/Grid").GetComponentsInChildren<NGUI_LegendValues>().OrderBy(v => v.gameObject.name).Select(v => v.flag.spriteName));
	}

	// The fleet clocks' panel alphas, uGUI then NGUI.
	static float[] Panels()
	{
		return new[] { GameObject.Find("FleetClock").GetComponent<CanvasGroup>().alpha, GameObject.Find("NGUIFleetClock").GetComponent<UIPanel>().alpha };
	}

	[Fact]
	public void ClocksTitlesBaselineKeySplashAndHints()
	{
		TestScene.Start();
		TestScene.Load("Demo Venue");
		Click("Stop");
		At(-10);
		// Ten seconds before the start, the clock counts down with a leading space.
		Assert.Equal(" 0:10", TestScene.Text("FleetClock/Clock"));
		Assert.Equal(" 0:10", Label("NGUIFleetClock/Clock"));
		Assert.Contains("GUI: START\nGUI: START\nGUI: <>\nGUI: <>\nGUI:  0:10", EngineHost.ScreenText());
		Assert.Equal(new[] { 0.8f, 0.8f }, Panels());
		// Mid-leg the clocks stay up about five seconds, then fade out
		At(60);
		EngineHost.Frames(120);
		Assert.Equal(new[] { 0.8f, 0.8f }, Panels());
		EngineHost.Frames(60);
		// The panels still read 0.8 after 120 frames and reach 0 after 60 more.
		Assert.Equal(new[] { 0f, 0f }, Panels());
		At(115);
		EngineHost.Frames(30);
		Assert.Equal(new[] { 0.8f, 0.8f }, Panels());
		Assert.Equal(" 0:01", TestScene.Text("FleetClock/Clock"));
		Assert.Equal(" 0:01", Label("NGUIFleetClock/Clock"));
		Assert.Contains("GUI: MARK 1\nGUI: MARK 1\nGUI: <>\nGUI: <>\nGUI:  0:01", EngineHost.ScreenText());
		// 115 seconds shows as 01:55.
		Assert.Equal("01:55", TestScene.Text("TopBar/RaceTime"));
		Assert.Equal("RACE 2 Demo Bay", TestScene.Text("TopBar/Title"));
		Assert.Contains("GUI: [Double-click a boat to follow it]", EngineHost.ScreenText());

		// A second Start gives a fresh scene for another venue.
		TestScene.Start();
		TestScene.Load("PROCESSORU5 Venue");
		Assert.Equal("RACE 1 U5 Harbour", TestScene.Text("TopBar/Title"));
		Assert.Equal("Sample key: blue boat", TestScene.Text("BaselineKey/Header"));
		Assert.Equal("Bold line = leader", TestScene.Text("BaselineKey/Message"));
		Assert.True(UI_BaselineKey.Instance.show);
		Assert.Equal("Welcome to the sample race", StateController.Instance.SplashScreenMessage);
	}

	static string Summary(YachtRace r)
	{
		// Builds a text summary: race ID, leg count, each boat by team name with its ID, its first
		// three rounding times and its penalties, then the rounded x,z of marks 0, 100, 1, 2 and
		// 102.
		return r.ID + " " + r.numLegs() + " " + string.Join(" ", r.Yachts.OrderBy(y => y.contr.teamName).Select(y => y.contr.teamName + y.contr.ID + ":" + string.Join(",", y.contr.markRoundTimesCopy.Take(3).Select(t => t.ToString("F1")))
			+ string.Concat(y.contr.penalties.PenList.Select(p => " penalty " + p.number + "/" + p.type + "/" + p.distance))))
			+ " " + string.Join(" ", new[] { 0, 100, 1, 2, 102 }.Select(m => Mathf.RoundToInt(r.getMarkPos(m).x) + "," + Mathf.RoundToInt(r.getMarkPos(m).z)));
	}

	[Fact]
	public void F1WritesTheActiveRaceAndF2EveryRaceAndTheFileLoadsBackAsTheSameRace()
	{
		TestScene.Start();
		EngineHost.Command("key F1");
		// With no race loaded, F1 writes no list file.
		Assert.False(File.Exists(Path.Combine(TestScene.Folder, "events", "Demo", "RacesListTemp.dat")));
		string before = Summary(TestScene.Load("Demo Venue"));
		Assert.Contains("CPR32897:50400.0,50517.9,50569.4 penalty 1/0/25 ", before);
		string dir = Path.Combine(TestScene.Folder, "events", "Demo"), file = "RID_1021_Race2_15-06-24_14-00.bin";
		EngineHost.Command("key F1");
		byte[] written = File.ReadAllBytes(Path.Combine(dir, file));
		string list = File.ReadAllText(Path.Combine(dir, "RacesListTemp.dat"));
		Assert.StartsWith("DataFile\t= " + file, list);
		EngineHost.Command("key F2");
		Assert.Equal(list, File.ReadAllText(Path.Combine(dir, "RacesListTemp.dat")));
		// F2 leaves the list text the same, but the race file is rewritten at least 1000 bytes
		// smaller than the one F1 wrote.
		Assert.InRange(new FileInfo(Path.Combine(dir, file)).Length, 1000, written.Length - 1000);

		TestScene.Start();
		dir = Path.Combine(TestScene.Folder, "events", "Demo");
		File.WriteAllBytes(Path.Combine(dir, file), written);
		// The saved bytes and list go into a fresh scene, the list as RacesList.dat, so the load
		// reads them as the Demo race.
		File.WriteAllText(Path.Combine(dir, "RacesList.dat"), list);
		Assert.Equal(before, Summary(TestScene.Load("Demo Venue")));
		Click("Stop");
		At(60);
		Near(-187.87f, 212.13f, Boat("PUM"));
		Near(196.35f, 203.65f, Boat("CPR"));
	}
}
