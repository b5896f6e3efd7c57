using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Live, spectator and native-host feeds, the packet formats, audio packets and the framing rules.
public class FeedTests
{
	// The live feed stand-in (referenced project) as a process in the scene's data folder, killed when disposed.
	sealed class Feed : IDisposable
	{
		readonly Process p;
		public Feed(params string[] args)
		{
			var si = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = TestScene.Folder };
			si.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "LiveFeed.dll"));
			foreach (string a in args) si.ArgumentList.Add(a);
			p = Process.Start(si);
			string line;
			while ((line = p.StandardOutput.ReadLine()) != null && !line.StartsWith("waiting") && !line.StartsWith("sending")) { }
			Assert.NotNull(line);
		}
		public void Dispose()
		{
			if (!p.HasExited) p.Kill();
			p.WaitForExit(5000);
			p.Dispose();
		}
	}

	static readonly Dictionary<string, Color> TeamColour = new Dictionary<string, Color> {
		{ "PUM", new Color(230 / 255f, 40 / 255f, 40 / 255f) }, { "CPR", new Color(40 / 255f, 90 / 255f, 220 / 255f) },
		{ "AUH", new Color(240 / 255f, 200 / 255f, 40 / 255f) }, { "TEL", new Color(40 / 255f, 180 / 255f, 80 / 255f) },
		{ "GMA", new Color(140 / 255f, 60 / 255f, 200 / 255f) }, { "SAN", new Color(250 / 255f, 140 / 255f, 30 / 255f) } };

	static string Config(string extra)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StartupConfig.dat")) + extra;
	}

	// Frames until done, at least 2 ms of real time each, for data arriving from another process.
	static void Wait(Func<bool> done)
	{
		TestScene.Until(() => { Thread.Sleep(2); return done(); });
	}

	static YachtRace Active() { return StateController.Instance.getActiveYachtRace(); }

	static string[] Boats() { return Active().Yachts.Select(y => y.contr.teamName).ToArray(); }

	static string[] HostCalls(string prefix) { return AndroidJavaObject.HostCalls.Where(c => c.StartsWith(prefix)).ToArray(); }

	internal static byte[] Frame(params byte[] body)
	{
		var f = new List<byte> { 16 };
		foreach (byte b in body)
		{
			f.Add(b);
			if (b == 16) f.Add(16);
		}
		f.Add(16);
		f.Add(3);
		return f.ToArray();
	}

	// Rewrites a race file of the scene's events in place.
	internal static void Patch(string file, Func<byte[], byte[]> change)
	{
		string path = Path.Combine(TestScene.Folder, "events", file);
		File.WriteAllBytes(path, change(File.ReadAllBytes(path)));
	}

	// The packets of a race file's frames, unescaped.
	static List<byte[]> Bodies(byte[] file)
	{
		var bodies = new List<byte[]>();
		var body = new List<byte>();
		for (int i = 1; i < file.Length; i++)
			if (file[i] == 16 && file[i + 1] == 3) { bodies.Add(body.ToArray()); body.Clear(); i += 2; }
			else { body.Add(file[i]); if (file[i] == 16) i++; }
		return bodies;
	}

	static byte[] Splash(string text)
	{
		return Frame(new byte[] { 3, 0, 0, 0, 0, (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray());
	}

	[Fact]
	public void LiveChoiceReportsTheConnectionCreatesRacesAndSwitchesToTheOfferedRace()
	{
		TestScene.Start();
		Text comments = GameObject.Find("LoadingComments").GetComponent<Text>();
		EngineHost.Command("click Live");
		TestScene.Until(() => comments.text == "NO CONNECTION");
		using (new Feed("events/Demo/Demo_R1.bin", "events/Demo/Demo_R2.bin", "--speed", "10", "--port", "8010"))
		{
			EngineHost.Command("click Live");
			Wait(() => comments.text.StartsWith("CONNECTED"));
			Assert.Equal("CONNECTED - WAITING FOR DATA", comments.text);
			Wait(() => StateController.Instance.yachtRaces.Count == 2 && StateController.Instance.hasBoats());
			EngineHost.Frames(3);
			Assert.Equal("CONNECTED - OPEN CHANNEL", comments.text);
			Assert.Equal(1011, Active().ID);
			Assert.True(UI_MainMenuHandler.Instance.liveRacePrompt.activeSelf);

			// The race list offers the new race, as the prompt does
			EngineHost.Command("click RaceList");
			Assert.Equal("New Live Race", TestScene.Text("Races/EventButton(Clone)/Text"));
			EngineHost.Command("click EventButton(Clone)");
			EngineHost.Frames(10);
			Assert.Equal(1021, Active().ID);
			Assert.Equal(new[] { "PUM", "CPR" }, Boats());
			Assert.Equal(new[] { "PUM", "CPR" }, TestScene.BoatLabels());
			Assert.False(UI_MainMenuHandler.Instance.liveRacePrompt.activeSelf);
			Assert.Contains("RACE 2 Demo Bay", EngineHost.ScreenText());
		}
	}

	[Fact]
	public void SpectatorConfigReceivesTheLiveRaceOverUdp()
	{
		TestScene.Start(Config("live_event_cartridge;MIROVIABank\nlive_event_folder;events/MIROVIA\nstart_spectator\nspectator_port;8101\n"));
		Text comments = GameObject.Find("LoadingComments").GetComponent<Text>();
		EngineHost.Command("click Live");
		TestScene.Until(() => comments.text == "CONNECTED - WAITING FOR DATA");
		using (new Feed("events/MIROVIA/MIROVIA_R1.bin", "--udp", "8101", "--speed", "10"))
		{
			Wait(() => StateController.Instance.hasBoats());
			EngineHost.Frames(3);
			Assert.Equal(3013, Active().ID);
			Assert.Equal(new[] { "PUM", "TEL" }, Boats());
			Assert.Equal("CONNECTED - RECEIVING RACE DATA", comments.text);
			Assert.Equal("CONNECTED - RECEIVING RACE DATA", NGUI_MainMenuHandler.Instance.loadingComments.text);
			Assert.False(UI_MainMenuHandler.Instance.MainMenu_Base.activeSelf);
		}

		// Back to the menu, a replay, and Live again: the port is bound anew and the feed read again
		EngineHost.Command("send NGUITopBar menuReturn");
		TestScene.Load("Demo Venue");
		EngineHost.Command("send NGUITopBar menuReturn");
		EngineHost.Command("click Live");
		TestScene.Until(() => comments.text == "CONNECTED - WAITING FOR DATA");
		using (new Feed("events/MIROVIA/MIROVIA_R1.bin", "--udp", "8101", "--speed", "10"))
		{
			Wait(() => StateController.Instance.hasBoats());
			Assert.Equal(3013, Active().ID);
		}
	}

	// bRunningSlave is an inspector value of the host's scene; the first command sets it before start-up, as that scene would.
	[Fact]
	public void NativeHostPushesARaceAndClosesAndIsAnsweredWithItsCodes()
	{
		AndroidJavaObject.HostCalls.Clear();
		TestScene.Start(null, "set Engine StateController bRunningSlave true");
		string race = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(TestScene.Folder, "events/Demo/Demo_R1.bin")));
		EngineHost.Command("send Engine ReceiveNativeData events/Demo;DemoBank;" + race);
		TestScene.Until(() => HostCalls("sendReady(99)").Length == 2);
		Assert.Equal(1011, Active().ID);
		Assert.Equal(new[] { "AUH", "TEL" }, Boats());
		Assert.Equal(new[] { "sendReady(101)", "sendRaceName(Race 1;Demo Bay)", "sendReady(99)", "sendReady(99)" }, HostCalls("send"));

		EngineHost.Command("send Engine callCloseUnity now");
		TestScene.Until(() => HostCalls("sendReady(102)").Length == 1);
		Assert.False(StateController.Instance.HasActiveYachtRace());
		Assert.Single(HostCalls("callCloseUnity"));
	}

	// The host sends the live bytes after its OK; the audio packet comes once the boats are on screen. A click on a button switches its channel on, the next off.
	[Fact]
	public void AudioPacketOfALiveRaceGivesAChannelButtonPerBoatThatSwitchesItsChannel()
	{
		TestScene.Start();
		AndroidJavaObject.HostCalls.Clear();
		EngineHost.Command("send Engine Setup");
		EngineHost.Command("send Engine setLiveRace events/PROCESSORU5;PROCESSORU5Bank;");
		TestScene.Until(() => HostCalls("sendReady(99)").Length == 1);
		byte[] live = File.ReadAllBytes(Path.Combine(TestScene.Folder, "events/PROCESSORU5/PROCESSORU5_R1.bin"));
		EngineHost.Command("send Engine sendLiveData " + Convert.ToBase64String(live));
		TestScene.Until(() => GameObject.Find("AudioButtons") != null && GameObject.Find("AudioButtons").transform.childCount == 2);

		UI_audioControlButton[] buttons = GameObject.Find("AudioButtons").GetComponentsInChildren<UI_audioControlButton>();
		Assert.Equal(new[] { "TEL", "CPR" }, buttons.Select(b => b.labelText.text));
		Assert.Equal(new[] { 0, 1 }, buttons.Select(b => b.channel));
		Assert.Equal(TeamColour["CPR"], buttons[1].colorTab.color);
		EngineHost.Command("click AudioButtons/AudioButton(Clone)");
		EngineHost.Command("click AudioButtons/AudioButton(Clone)");
		Assert.Equal(new[] { "sendAudioChannel(audio;0;true)", "sendAudioChannel(audio;0;false)" }, HostCalls("sendAudioChannel"));

		// The next race shows only its own buttons, and the host's clear takes them away.
		int ready = HostCalls("sendReady(99)").Length;
		EngineHost.Command("send Engine setLiveRace events/PROCESSORU5;PROCESSORU5Bank;");
		TestScene.Until(() => HostCalls("sendReady(99)").Length > ready);
		EngineHost.Command("send Engine sendLiveData " + Convert.ToBase64String(live));
		TestScene.Until(() => StateController.Instance.hasBoats());
		EngineHost.Frames(60);
		Assert.Equal(2, GameObject.Find("AudioButtons").transform.childCount);

		// The same race as 7014 and 7015 in the same live run: at the race limit (2 here) 7015 evicts
		// 7013, and 7013's buttons go with it; the audio packet gives each live race its two
		foreach (byte id in new byte[] { 102, 103 })
		{
			byte[] next = (byte[])live.Clone();
			for (int i = 0; i + 4 < next.Length; i++)
				if (next[i] == 16 && next[i + 1] >= 177 && next[i + 1] <= 181 && next[i + 3] == 27) next[i + 4] = id;
			EngineHost.Command("send Engine sendLiveData " + Convert.ToBase64String(next));
		}
		TestScene.Until(() => StateController.Instance.yachtRaces.Count == 2 && StateController.Instance.yachtRaces[1].GetComponent<YachtRace>().ID == 7015);
		EngineHost.Frames(60);
		Assert.Equal(7014, StateController.Instance.yachtRaces[0].GetComponent<YachtRace>().ID);
		Assert.Equal(4, GameObject.Find("AudioButtons").transform.childCount);
		EngineHost.Command("send Engine clearAll");
		EngineHost.Frames(2);
		Assert.Equal(0, GameObject.Find("AudioButtons").transform.childCount);
	}

	[Theory]
	[InlineData("Demo2 Venue", 2011, "GMA", "SAN", -187.87f, 196.35f)]
	[InlineData("MIROVIA Venue", 3013, "PUM", "TEL", -67.87f, 76.35f)]
	[InlineData("STAR Venue", 4013, "CPR", "GMA", -67.87f, 76.35f)]
	[InlineData("STAR1 Venue", 5013, "AUH", "SAN", -67.87f, 76.35f)]
	[InlineData("PROCESSORU4 Venue", 6013, "PUM", "SAN", -67.87f, 76.35f)]
	[InlineData("PROCESSORU5 Venue", 7013, "TEL", "CPR", -67.87f, 76.35f)]
	public void EachPacketFormatReplaysItsBoatsAtTheirPlacesInTheirColours(string venue, int id, string first, string second, float x1, float x2)
	{
		TestScene.Start();
		YachtRace race = TestScene.Load(venue);
		EngineHost.Command("click Stop");
		StateController.Instance.toTime(60f);
		EngineHost.Frames(3);
		Assert.Equal(id, race.ID);
		Assert.Equal(new[] { first, second }, Boats());
		var expected = new[] { new Vector3(x1, 0f, 212.13f), new Vector3(x2, 0f, 203.65f) };
		for (int i = 0; i < 2; i++)
		{
			YachtController boat = race.Yachts[i].contr;
			Assert.InRange(Vector3.Distance(boat.transform.position, expected[i]), 0f, 1f);
			Assert.InRange(Mathf.Abs(boat.colour.r - TeamColour[boat.teamName].r) + Mathf.Abs(boat.colour.g - TeamColour[boat.teamName].g) + Mathf.Abs(boat.colour.b - TeamColour[boat.teamName].b), 0f, 0.02f);
		}
	}

	// A key whose team bits are zero takes the bank's first entry: here GMA's boat (0x8141) sent as 0x8001.
	[Fact]
	public void StarBoatWithoutTeamBitsTakesTheFirstEntry()
	{
		TestScene.Start();
		Patch("STAR/STAR_R1.bin", d =>
		{
			for (int i = 0; i + 6 < d.Length; i++)
				if (d[i] == 16 && d[i + 1] == 179 && d[i + 5] == 0x81 && d[i + 6] == 0x41) { d[i + 5] = 0x80; d[i + 6] = 1; }
			return d;
		});
		TestScene.Load("STAR Venue");
		Assert.Equal(new[] { "CPR", "PUM" }, Boats());
	}

	// Wind sensor packets are not tied to a race: sensor 2's packets sent with another source ID still reach the race.
	[Fact]
	public void WindPointsOfAnotherSourceReachTheRace()
	{
		TestScene.Start();
		Patch("Demo/Demo_R2.bin", d =>
		{
			for (int i = 0; i + 5 < d.Length; i++)
				if (d[i] == 16 && d[i + 1] == 190 && d[i + 5] == 2) d[i + 4] = 99;
			return d;
		});
		YachtRace race = TestScene.Load("Demo Venue");
		Assert.Single(StateController.Instance.yachtRaces);
		Assert.Equal(2, race.GetComponentsInChildren<WindPointController>().Length);
	}

	// A boat whose packets all come without a position (latitude and longitude zero: status only) has no track; the load and the frames run on without errors.
	[Fact]
	public void BoatWithoutAPositionYetLeavesTheFramesRunning()
	{
		TestScene.Start();
		Patch("PROCESSORU5/PROCESSORU5_R1.bin", d => Bodies(d).SelectMany(b =>
		{
			if (b[0] == 179 && b[4] == 0x80 && b[5] == 0x81)
				for (int k = 10; k < 18; k++) b[k] = (byte)(k == 10 || k == 14 ? 0x80 : 0);
			return Frame(b);
		}).ToArray());
		Assert.DoesNotContain("Exception", TestScene.Log(() => TestScene.Load("PROCESSORU5 Venue")));
		Assert.Equal(new[] { "CPR", "TEL" }, Boats().OrderBy(n => n));
	}

	// Through the spectator socket: an escaped 16 (a 16-character text's length byte), a frame split
	// over two reads, and short scrambled packets (207, 224) dropped without losing the frame after them.
	[Fact]
	public void FramingUnescapesJoinsSplitFramesAndDropsShortScrambledPackets()
	{
		TestScene.Start(Config("start_spectator\nspectator_port;8102\n"));
		EngineHost.Command("click Live");
		TestScene.Until(() => StateController.Instance.isLive());
		using (var udp = new UdpClient())
		{
			Action<byte[]> send = b =>
			{
				udp.Send(b, b.Length, new IPEndPoint(IPAddress.Loopback, 8102));
				Thread.Sleep(20);
				EngineHost.Frames(20);
			};
			send(Splash("Sixteen chars!!!"));
			Assert.Equal("Sixteen chars!!!", StateController.Instance.splashScreenMessage);

			byte[] split = Splash("Split over reads");
			send(split.Take(10).ToArray());
			Assert.Equal("Sixteen chars!!!", StateController.Instance.splashScreenMessage);
			send(split.Skip(10).ToArray());
			Assert.Equal("Split over reads", StateController.Instance.splashScreenMessage);

			// A read that ends just after the next frame's 16 and type 3
			byte[] next = Splash("Split after type");
			send(Splash("Before the split").Concat(next.Take(2)).ToArray());
			send(next.Skip(2).ToArray());
			Assert.Equal("Split after type", StateController.Instance.splashScreenMessage);

			send(Frame(207, 1, 2, 3, 4, 5, 6).Concat(Frame(224, 1, 2, 3)).Concat(Splash("After short ones")).ToArray());
			Assert.Equal("After short ones", StateController.Instance.splashScreenMessage);
			Assert.False(ServerData.Instance.firstBoat);
		}
	}
}
