/*
 * Start-up is checked by building the scene with TestScene.Start in a fresh copy of the data
 * folder, either from the default StartupConfig.dat or from config text and first commands given
 * by the test. The checks then read StartupConfig, FileLoadManager and the menu's screen text.
 * Tests that need other files write them into TestScene.Folder after one start and call
 * TestScene.Restart, so that the new scene reads them before its first frame. Load tests click a
 * venue and inspect the race list, the race and the texture bank that the load produced.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests
{
	/// <summary>
	/// Two config lines that tests put in front of their own event blocks, so that custom configs
	/// keep the demo's live cartridge and folder.
	/// </summary>
	const string LiveDemo = "live_event_cartridge;DemoBank\nlive_event_folder;events/Demo\n";
	/// <summary>
	/// One complete event block, closed by end_event; its venue text is the label that clicks and
	/// TestScene.Load look for in the menu.
	/// </summary>
	const string DemoEvent = "start_event\nvenue;Demo Venue\nserver;local\nfolder;events/Demo\ncartridge;DemoBank\nend_event\n";

	[Fact]
	public void StartReadsTheConfigAndListsTheEvents()
	{
		TestScene.Start();
		Assert.Equal(TestScene.Folder, FileLoadManager.Instance.folder);
		Assert.Contains("Race 2;Demo Bay", StartupConfig.Instance.GetMatchInfoTitles());
		// The count of seven comes from the default StartupConfig.dat copied by TestScene.Start.
		Assert.Equal(7, StartupConfig.Instance.menuItems.Length);
		string screen = EngineHost.ScreenText();
		Assert.Contains("\"Demo Venue\"", screen);
		Assert.Contains("\"STAR1 Venue\"", screen);
	}

	[Fact]
	public void ConfigKeysWithoutValueAndAnUnfinishedEventBlock()
	{
		TestScene.Start("serverip;127.0.0.5\nserverip\nbig_screen\n" + LiveDemo + "start_event\nvenue;Dropped Venue\ncomment;dropped\n" + DemoEvent);
		Assert.Equal("127.0.0.5", StartupConfig.Instance.server);
		Assert.True(StartupConfig.Instance.big_screen);
		Assert.Equal("Demo Venue", StartupConfig.Instance.menuItems.Single().eventVenue);
		Assert.Null(StartupConfig.Instance.menuItems[0].eventComment);
		Assert.DoesNotContain("Dropped Venue", EngineHost.ScreenText());
	}

	// A failed titles download, or a failed config download, still finishes start-up with the inspector's values.
	[Fact]
	public void FailedConfigOrTitlesDownloadsStillFinishStartUp()
	{
		// With live_event_folder pointing at events/Nowhere, the titles read fails and comes back
		// empty, but the event block still reaches the menu.
		TestScene.Start("live_event_folder;events/Nowhere\n" + DemoEvent);
		Assert.Equal("", StartupConfig.Instance.GetMatchInfoTitles());
		Assert.Contains("\"Demo Venue\"", EngineHost.ScreenText());
		// A null config keeps the default file; the first command renames the config to
		// Missing.dat before the first frame, so no items load, yet the menu buttons still show.
		TestScene.Start(null, "set StartupConfig StartupConfig configFilename Missing.dat");
		Assert.Empty(StartupConfig.Instance.menuItems);
		Assert.True(UI_MainMenuHandler.Instance.menuButtons.activeSelf);
	}

	// settings.xml without this platform's tag leaves the folder to the inspector's values.
	[Fact]
	public void SettingsWithoutThePlatformsTagLeaveTheFolderToTheInspector()
	{
		TestScene.Start();
		// The rewritten settings.xml carries only an osxplayerfolder tag, so the restart that asks
		// to load from the data path still ends with the copied folder.
		File.WriteAllText(Path.Combine(TestScene.Folder, "settings.xml"), "<settings><osxplayerfolder usedatapath=\"true\" folder=\"\"/></settings>");
		TestScene.Restart("set StartupConfig FileLoadManager windowsPlayerLoadFromDatapath true");
		Assert.Equal(TestScene.Folder, FileLoadManager.Instance.folder);
		Assert.Contains("\"Demo Venue\"", EngineHost.ScreenText());
	}

	[Fact]
	public void ConfigAndTitlesFromTheBuiltInResources()
	{
		TestScene.Start();
		// The restart sets loadFromResources, so both files are read from this Resources folder;
		// the titles then become Race 1;Resource Bay instead of the default Race 2;Demo Bay.
		string res = Directory.CreateDirectory(Path.Combine(TestScene.Folder, "Resources")).FullName;
		File.WriteAllText(Path.Combine(res, "StartupConfig.txt"), DemoEvent);
		File.WriteAllText(Path.Combine(res, "MatchInfoTitles.txt"), "Race 1;Resource Bay");
		TestScene.Restart("set StartupConfig StartupConfig loadFromResources true");
		Assert.Equal("Demo Venue", StartupConfig.Instance.menuItems.Single().eventVenue);
		Assert.Equal("Race 1;Resource Bay", StartupConfig.Instance.GetMatchInfoTitles());
	}

	[Fact]
	public void RaceListDropsEntriesWithoutY1AndLoadsTheLastCompleteOne()
	{
		TestScene.Start();
		// Trace: the Demo_R2 entry is complete; "not a field" is skipped; Demo_R1 keeps its
		// leading space and a CR, which are trimmed; the Missing.bin entry has a Y1 with no value
		// and is dropped. Two entries remain, and the load takes the last one.
		File.WriteAllText(Path.Combine(TestScene.Folder, "events/Demo/RacesList.dat"),
			"DataFile=Demo_R2.bin\nRace=2\nY0=0\nY1=1\nnot a field\nDataFile= Demo_R1.bin\r\nRace=1\nY0=2\nY1=3\nDataFile=Missing.bin\nRace=3\nY0=0\nY1\n");
		YachtRace race = TestScene.Load("Demo Venue");
		MatchEntriesArray list = StateController.Instance.postRaces;
		Assert.Equal(2, list.Count);
		Assert.Equal("Demo_R1.bin", ((MatchEntry)list[1]).dataFile);
		Assert.Equal(1011, race.ID);
	}

	// A race list refresh that fails leaves the list to be read again by the next load of that event.
	[Fact]
	public void AFailedRaceListRefreshIsReadAgainByTheNextLoad()
	{
		TestScene.Start();
		TestScene.Load("Demo Venue");
		string list = Path.Combine(TestScene.Folder, "events/Demo/RacesList.dat");
		// With the list moved away for five frames, the refresh fails. The list is then restored,
		// and clearing and returning to the menu make the next load read it again, giving race
		// 1021.
		File.Move(list, list + ".away");
		EngineHost.Command("send Engine refreshRacesList");
		EngineHost.Frames(5);
		File.Move(list + ".away", list);
		EngineHost.Command("send Engine clearAll");
		EngineHost.Command("send NGUITopBar menuReturn");
		Assert.Equal(1021, TestScene.Load("Demo Venue").ID);
	}

	[Fact]
	public void BankXmlGivesYachtEntriesProcessorAndBoatNamesAndColours()
	{
		TestScene.Start();
		YachtRace race = TestScene.Load("Demo Venue");
		TextureController bank = StateController.Instance.textureBank;
		Assert.Equal(new[] { "PUM", "CPR", "AUH", "TEL", "GMA", "SAN" }, bank.yachtEntries.Select(y => y.teamName));
		Assert.Equal(PacketProcessorType.ACUPV2, bank.packetProcessorType);
		YachtController pum = race.Yachts.Single(y => y.contr.teamName == "PUM").contr;
		YachtController cpr = race.Yachts.Single(y => y.contr.teamName == "CPR").contr;
		AssertColour(230, 40, 40, pum.colour);
		AssertColour(40, 90, 220, cpr.colour);
	}

	/// <summary>
	/// Each float channel is scaled by 255 and rounded before comparing, so 0.902 becomes 230;
	/// alpha is not checked.
	/// </summary>
	static void AssertColour(int r, int g, int b, Color c)
	{
		Assert.Equal(new[] { r, g, b }, new[] { c.r, c.g, c.b }.Select(v => (int)Math.Round(v * 255)));
	}

	[Fact]
	public void FailingLoadsEndInLoadCancelledWithTheMenuBack()
	{
		// Both venues fail: Nowhere Venue points at a folder and bank of its own, and Demo's
		// rewritten list names Gone.bin and has no Race line. Each click waits for postRaceState
		// BREAK, then 30 frames, and expects the menu, the Load Cancelled text and no boats.
		TestScene.Start(LiveDemo + "start_event\nvenue;Nowhere Venue\nserver;local\nfolder;events/Nowhere\ncartridge;NowhereBank\nend_event\n" + DemoEvent);
		UI_MainMenuHandler menu = UI_MainMenuHandler.Instance;
		File.WriteAllText(Path.Combine(TestScene.Folder, "events/Demo/RacesList.dat"), "DataFile=Gone.bin\nY0=0\nY1=1\n");
		foreach (string venue in new[] { "Nowhere Venue", "Demo Venue" })
		{
			EngineHost.Command("click " + venue);
			TestScene.Until(() => StateController.Instance.postRaceState == "BREAK");
			EngineHost.Frames(30);
			Assert.True(menu.menuButtons.activeSelf);
			Assert.Equal("Load Cancelled", TestScene.Text("LoadingText"));
			Assert.False(StateController.Instance.hasBoats());
		}
	}

	// A control whose handler throws (a bank naming no processor leaves Play without a race) is logged, and the host goes on.
	[Fact]
	public void AnExceptionInAControlsHandlerIsLoggedAndTheNextCommandRuns()
	{
		TestScene.Start();
		string bank = Path.Combine(TestScene.Folder, "events/Demo/DemoBank/DemoBank.xml");
		// Changing the bank's processor to NORMAL means the next Play click throws inside
		// UI_TimeControl.setPlay. The log captures that exception, and a later screen command must
		// still answer.
		File.WriteAllText(bank, File.ReadAllText(bank).Replace("processor=\"MIROVIA2\"", "processor=\"NORMAL\""));
		EngineHost.Command("click Demo Venue");
		EngineHost.Frames(100);
		Assert.Contains("at UI_TimeControl.setPlay", TestScene.Log(() => EngineHost.Command("click Play")));
		Assert.Contains("\"Play\"", EngineHost.Command("screen"));
	}
}
