using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FeedTests
{
	// The live feed stand-in as its own process in the event folder, stopped when disposed.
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

	static string Config(string extra)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StartupConfig.dat")) + extra;
	}

	static Text Comments() { return GameObject.Find("LoadingComments").GetComponent<Text>(); }

	static void Diag(string tag)
	{
		var sc = StateController.Instance;
		Console.WriteLine(tag + ": races " + string.Join(",", sc.yachtRaces.Select(r => r.GetComponent<YachtRace>().ID)) + " active " + (sc.HasActiveYachtRace() ? sc.getActiveYachtRace().ID : -1));
		if (sc.HasActiveYachtRace())
			foreach (YachtWrapper y in sc.getActiveYachtRace().Yachts)
				Console.WriteLine("  " + y.contr.teamName + "/" + y.contr.teamAcr + "/" + y.contr.teamLabel + " num " + y.contr.boatNum + " " + y.trans.position + " " + y.trans.eulerAngles + " " + y.contr.colour);
	}

	[Fact]
	public void Job3LiveFeedReportsStatusCreatesRacesAndSwitchesToTheOfferedRace()
	{
		TestScene.Start();
		Text comments = Comments();
		EngineHost.Command("click Live");
		TestScene.Until(() => comments.text == "NO CONNECTION");
		var sw = Stopwatch.StartNew();
		using (new Feed("events/Demo/Demo_R1.bin", "events/Demo/Demo_R2.bin", "--speed", "10"))
		{
			Console.WriteLine("feed up " + sw.ElapsedMilliseconds);
			EngineHost.Command("click Live");
			TestScene.Until(() => comments.text.StartsWith("CONNECTED"));
			Console.WriteLine(comments.text + " " + sw.ElapsedMilliseconds);
			TestScene.Until(() => StateController.Instance.yachtRaces.Count == 2 && StateController.Instance.hasBoats());
			EngineHost.Frames(3);
			Console.WriteLine(comments.text + " " + sw.ElapsedMilliseconds);
			Diag("live");
			EngineHost.Command("click LiveRacePrompt");
			EngineHost.Frames(30);
			Diag("accepted");
		}
	}

	[Fact]
	public void Job4SpectatorFeed()
	{
		TestScene.Start(Config("live_event_cartridge;MIROVIABank\nlive_event_folder;events/MIROVIA\nstart_spectator\nspectator_port;8101\n"));
		Text comments = Comments();
		EngineHost.Command("click Live");
		TestScene.Until(() => comments.text == "CONNECTED - WAITING FOR DATA");
		using (new Feed("events/MIROVIA/MIROVIA_R1.bin", "--udp", "8101", "--speed", "10"))
		{
			TestScene.Until(() => StateController.Instance.hasBoats());
			EngineHost.Frames(3);
			Console.WriteLine(comments.text);
			Diag("spectator");
		}
	}

	[Fact]
	public void Job5NativeHost()
	{
		TestScene.Start();
		AndroidJavaObject.HostCalls.Clear();
		StateController.Instance.bRunningSlave = true;
		EngineHost.Command("send Engine Setup");
		string race = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(TestScene.Folder, "events/Demo/Demo_R1.bin")));
		EngineHost.Command("send Engine ReceiveNativeData events/Demo;DemoBank;" + race);
		TestScene.Until(() => StateController.Instance.hasBoats() && AndroidJavaObject.HostCalls.Count(c => c == "sendReady(99)") == 2);
		Diag("pushed");
		EngineHost.Command("send Engine callCloseUnity now");
		TestScene.Until(() => AndroidJavaObject.HostCalls.Contains("sendReady(102)"));
		Console.WriteLine(string.Join("\n", AndroidJavaObject.HostCalls));
		Console.WriteLine(StateController.Instance.HasActiveYachtRace());
	}

	[Fact]
	public void Job13Audio()
	{
		TestScene.Start();
		AndroidJavaObject.HostCalls.Clear();
		EngineHost.Command("send Engine Setup");
		EngineHost.Command("send Engine setLiveRace events/PROCESSORU5;PROCESSORU5Bank;");
		TestScene.Until(() => AndroidJavaObject.HostCalls.Contains("sendReady(99)"));
		byte[] live = File.ReadAllBytes(Path.Combine(TestScene.Folder, "events/PROCESSORU5/PROCESSORU5_R1.bin"));
		int audio = Enumerable.Range(2, live.Length - 3).First(i => live[i - 2] == 16 && live[i - 1] == 3 && live[i] == 16 && live[i + 1] == 186);
		EngineHost.Command("send Engine sendLiveData " + Convert.ToBase64String(live, 0, audio));
		TestScene.Until(() => UI_MainMenuHandler.Instance.ViewerUI_Base.activeSelf);
		EngineHost.Command("send Engine sendLiveData " + Convert.ToBase64String(live, audio, live.Length - audio));
		TestScene.Until(() => StateController.Instance.hasBoats());
		EngineHost.Frames(10);
		Diag("audio");
		Console.WriteLine("media " + StateController.Instance.getActiveYachtRace().mediaItems.Count + " viewer " + UI_MainMenuHandler.Instance.ViewerUI_Base.activeInHierarchy);
		foreach (Transform b in GameObject.Find("AudioButtons").transform)
			Console.WriteLine(b.name + " " + b.GetComponent<UI_audioControlButton>().labelText.text + " " + b.GetComponent<UI_audioControlButton>().colorTab.color + " ch " + b.GetComponent<UI_audioControlButton>().channel);
	}

	[Theory]
	[InlineData("Demo Venue")]
	[InlineData("PROCESSORU5 Venue")]
	[InlineData("MIROVIA Venue")]
	public void Job6Formats(string venue)
	{
		TestScene.Start();
		YachtRace race = TestScene.Load(venue);
		EngineHost.Command("click Stop");
		StateController.Instance.toTime(60f);
		EngineHost.Frames(3);
		Diag(venue);
		Console.WriteLine("BASE " + UI_BaselineKey.Instance.show + " " + UI_BaselineKey.Instance.header.text + "/" + UI_BaselineKey.Instance.message.text + "/" + StateController.Instance.splashScreenMessage);
	}

	static byte[] Frame(params byte[] body)
	{
		var f = new System.Collections.Generic.List<byte> { 16 };
		foreach (byte b in body) { f.Add(b); if (b == 16) f.Add(16); }
		f.Add(16); f.Add(3);
		return f.ToArray();
	}

	static byte[] Splash(string text)
	{
		return Frame(new byte[] { 3, 0, 0, 0, 0, (byte)text.Length }.Concat(System.Text.Encoding.ASCII.GetBytes(text)).ToArray());
	}

	[Fact]
	public void Framing()
	{
		TestScene.Start(Config("start_spectator\nspectator_port;8102\n"));
		EngineHost.Command("click Live");
		TestScene.Until(() => StateController.Instance.isLive());
		using (var udp = new UdpClient())
		{
			Action<byte[]> send = b => { udp.Send(b, b.Length, new IPEndPoint(IPAddress.Loopback, 8102)); EngineHost.Frames(20); };
			send(Splash("Sixteen chars!!!"));
			Console.WriteLine("1 " + StateController.Instance.splashScreenMessage);
			byte[] split = Splash("Split over reads");
			send(split.Take(10).ToArray());
			Console.WriteLine("2 " + StateController.Instance.splashScreenMessage);
			send(split.Skip(10).ToArray());
			Console.WriteLine("3 " + StateController.Instance.splashScreenMessage);
			send(Frame(207, 1, 2, 3, 4, 5, 6).Concat(Frame(224, 1, 2, 3)).Concat(Splash("After short ones")).ToArray());
			Console.WriteLine("4 " + StateController.Instance.splashScreenMessage);
		}
	}
}
