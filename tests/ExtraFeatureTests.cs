/*
 * Tests for bank extras, the fly-time panel, the scores list, patch export and the screen helpers.
 * Each test builds a fresh scene in a new temporary data folder with TestScene.Start, edits the
 * copied files, then drives the scene with EngineHost commands and frames and checks the scene
 * objects. File edits come before the event is loaded, so the loader reads the changed files.
 * Screen size and full-screen state are static and shared by every test, so the test that changes
 * them restores them in a finally block.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class ExtraFeatureTests
{
	/// <summary>
	/// Replaces every occurrence of find in the copied file. If find is absent, the file is left
	/// unchanged without an error, and the failure shows up only in later asserts.
	/// </summary>
	static void Edit(string file, string find, string put)
	{
		File.WriteAllText(file, File.ReadAllText(file).Replace(find, put));
	}

	/// <summary>
	/// Joins the names of the direct children with commas and adds "(off)" where activeSelf is
	/// false. After the toggle this gives "land(off),tower(off)". A child hidden only through its
	/// parent would still show without the mark.
	/// </summary>
	static string Children(Transform t)
	{
		return string.Join(",", t.Cast<Transform>().Select(c => c.name + (c.gameObject.activeSelf ? "" : "(off)")));
	}

	[Fact]
	public void DemoBringsItsTerrainAndOceanTheToggleHidesTheTerrainAndAnotherEventClearsIt()
	{
		TestScene.Start();
		string bank = Path.Combine(TestScene.Folder, "events", "Demo", "DemoBank");
		File.WriteAllText(Path.Combine(bank, "ocean.xml"), "<oceanbank><values base=\"demo_colours.png\"/></oceanbank>");
		// Puts the ocean element just before the first "<coords " so the bank names the ocean file
		// written above.
		Edit(Path.Combine(bank, "DemoBank.xml"), "<coords ", "<ocean details=\"ocean.xml\"/><coords ");
		TestScene.Load("Demo Venue");
		TestScene.Until(() => StateController.Instance.terrainLink != null);
		Transform terrain = StateController.Instance.terrainLink.transform;
		Assert.Equal("land,tower", Children(terrain));
		Assert.Equal(4, terrain.GetChild(0).GetComponent<Renderer>().material.mainTexture.width);
		Assert.Equal("demo_colours", GameObject.Find("Water").GetComponent<cubeWaterDriver>().waterMaterial.mainTexture.name);
		Vector3 pt = new Vector3(130, 0, 70);
		int level = -1;
		GlobalSettings.Instance.TheTerrain.PointSampleHeight(ref pt, ref level);
		// The expected height follows from the point (130, 70): 2 + 13 + 3.5 + 9.1 = 27.6. The
		// comparison uses 2 decimal places.
		Assert.Equal(2 + 0.1f * 130 + 0.05f * 70 + 0.001f * 130 * 70, pt.y, 2);

		EngineHost.Command("send NGUITopBar toggleTerrain");
		Assert.Equal("land(off),tower(off)", Children(terrain));
		// The C# literal "\\" is a single backslash key.
		EngineHost.Command("key \\");
		Assert.Equal("land,tower", Children(terrain));

		// The host's clear empties the races and brings the menu back; from the menu another event dismantles the bank and clears memory.
		EngineHost.Command("send Engine clearAll");
		Assert.False(StateController.Instance.HasActiveYachtRace());
		Assert.True(UI_MainMenuHandler.Instance.mainMenuState);
		EngineHost.Command("send NGUITopBar menuReturn");
		// Demo2's terrain is an asset bundle: its copy is shown, and the toggle switches it.
		string bank2 = Path.Combine(TestScene.Folder, "events", "Demo2", "Demo2Bank");
		// An empty file, so the bundle path exists when the bank names it.
		File.WriteAllText(Path.Combine(bank2, "harbour.bundle"), "");
		Edit(Path.Combine(bank2, "Demo2Bank.xml"), "<coords url=\"coords.txt\"/>", "<coords url=\"coords.txt\"/><universal url=\"harbour.bundle\"/>");
		// TestScene.Log captures what the engine writes while Demo2 loads, so the stripping
		// message can be checked.
		Assert.Contains("Stripping Memory", TestScene.Log(() => TestScene.Load("Demo2 Venue")));
		Assert.Null(GameObject.Find("DemoBank"));
		Assert.Equal(0, GameObject.Find("UTRterrainLoader").transform.childCount);
		TestScene.Until(() => StateController.Instance.terrainLink != null);
		Assert.True(StateController.Instance.terrainLink.activeInHierarchy);
		EngineHost.Command("send NGUITopBar toggleTerrain");
		Assert.False(StateController.Instance.terrainActive.getActive());
		EngineHost.Command("key \\");
		Assert.True(StateController.Instance.terrainActive.getActive());
	}

	[Fact]
	public void ABankWithFlyTimesShowsThePanelWithBothBoats()
	{
		TestScene.Start();
		Edit(Path.Combine(TestScene.Folder, "events", "Demo2", "Demo2Bank", "Demo2Bank.xml"), "<customsettings ", "<customsettings flytime=\"true\" ");
		Assert.Null(GameObject.Find("FlyTimes"));
		TestScene.Load("Demo2 Venue");
		EngineHost.Command("click Stop");
		StateController.Instance.toTime(117f);
		EngineHost.Command("click FlyTimeButton");
		EngineHost.Frames(30);
		// At 117 s the race file moves GMA (left) at 7.0 m/s, 15.7 mph, and SAN (right) at 4.8 m/s, 10.7 mph;
		// the latitude, decoded as a float (BitPosition), moves the speed shown by up to 1.5 mph.
		foreach (string side in new[] { "Left", "Right" })
		{
			float mph = side == "Left" ? 15.7f : 10.7f;
			Assert.InRange(float.Parse(TestScene.Text("FlyTimeArea/" + side + "/Speed")), mph - 1.5f, mph + 1.5f);
			Assert.Equal("0.0", TestScene.Text("FlyTimeArea/" + side + "/FlyPercentage"));
		}
	}

	[Fact]
	public void TheScoresFileIsReadSortedByScoreAndShown()
	{
		TestScene.Start();
		OnGUIDisplaySolvetro scores = GameObject.Find("Scores").GetComponent<OnGUIDisplaySolvetro>();
		// The records appear only after some frames have run, so the test waits for them before
		// comparing.
		TestScene.Until(() => scores.boatRecords.Count > 0);
		// The header line has no ';' and is skipped; "none" does not parse, counts as 0 and sorts first.
		Assert.Equal(new[] { "TEL;none", "CPR;3", "AUH;7.25", "PUM;12.5" }, scores.boatRecords);
		EngineHost.Frames(1);
		Assert.Contains("1: TEL", EngineHost.ScreenText());
		Assert.Contains("4: PUM", EngineHost.ScreenText());

		// A file of one record (Demo2's LeadBoat.txt: "2011;5") shows it
		TestScene.Start(null, "set Scores OnGUIDisplaySolvetro scoresFile events/Demo2/LeadBoat.txt");
		scores = GameObject.Find("Scores").GetComponent<OnGUIDisplaySolvetro>();
		TestScene.Until(() => scores.boatRecords.Count > 0);
		EngineHost.Frames(1);
		Assert.Contains("1: 2011", EngineHost.ScreenText());
	}

	[Fact]
	public void TickingPatchExportWritesItsBoatsPatchesAndAppendsOnTheNextTick()
	{
		TestScene.Start();
		EngineHost.Command("set PatchExport PatchExport bProcessAssets true");

		string file = Path.Combine(TestScene.Folder, "StreamingAssets", "PatchExport.txt");
		XElement boat = XDocument.Load(file).Root.Element("boat");
		Assert.Equal("hull", (string)boat.Attribute("basetexture"));
		// Each patch is flattened to texture|text|placement values joined by spaces. The first
		// patch has no texture, so its string starts with "|".
		Assert.Equal(new[] { "|7|0.70 0.70 0.00 1.00 1.00", "flag_blank||0.30 0.30 90.00 2.00 0.50" }, boat.Elements("patch").Select(p =>
			(string)p.Element("texture").Attribute("tex") + "|" + (string)p.Element("textmesh").Attribute("text") + "|" + string.Join(" ", p.Element("placement").Attributes().Select(a => a.Value))));

		// Without an export file it only logs; the block is appended all the same.
		PatchExport export = GameObject.Find("PatchExport").GetComponent<PatchExport>();
		// With no export file, the next tick can only log. The flag going back to false shows the
		// tick ran, and two "</boats>" lines show it appended a second block.
		export.exportFile = null;
		EngineHost.Command("set PatchExport PatchExport bProcessAssets true");
		Assert.False(export.bProcessAssets);
		Assert.Equal(2, File.ReadAllLines(file).Count(l => l == "</boats>"));
	}

	[Fact]
	public void ScreenHelpersShowTheFrameRateSizeTheGuiCameraAndSwitchFullScreen()
	{
		// The inspector's viewport, given before the scene loads, is the main camera's.
		TestScene.Start(null, "set StartupConfig StartupConfig viewportXMin 0.25", "set StartupConfig StartupConfig viewportYMax 0.5");
		// A viewportXMin of 0.25 leaves a width of 1 - 0.25 = 0.75. A viewportYMax of 0.5 gives a
		// height of 0.5 starting at y = 0.
		Assert.Equal(new Rect(0.25f, 0f, 0.75f, 0.5f), Camera.main.rect);
		TestScene.Load("Demo Venue");
		try
		{
			// The FPS text stays empty until it is first filled, so the test waits for it before
			// matching the pattern.
			TestScene.Until(() => TestScene.Text("FPS").Length > 0);
			Assert.Matches(@"^FPS: \d+\.\d\d$", TestScene.Text("FPS"));
			// 720 px at 96 dpi is 7.5 inches: a tablet.
			Assert.Equal(800f, GameObject.Find("GUICAM").GetComponent<Camera>().orthographicSize);

			EngineHost.Command("send NGUIMaximize goFullScreen");
			Assert.True(Screen.fullScreen);
			Assert.Equal(2f / 576, GameObject.Find("NGUI").transform.localScale.y, 6);
			Assert.Null(GameObject.Find("NGUIMaximizeButton"));
			EngineHost.Command("send NGUIMaximize goSmallScreen");
			// Leaving full screen sets a fixed 980x735 window and restores the maximize button.
			Assert.Equal("980x735 False", Screen.width + "x" + Screen.height + " " + Screen.fullScreen);
			Assert.Null(GameObject.Find("NGUIMinimizeButton"));
			Assert.NotNull(GameObject.Find("NGUIMaximizeButton"));
		}
		finally
		{
			// Puts the static screen back to the 1280x720 windowed default so later tests start
			// from the same size.
			Screen.SetResolution(1280, 720, false);
		}
	}
}
