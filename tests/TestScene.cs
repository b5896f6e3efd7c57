using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The start's own scene, built in a fresh copy of the start's data folder, driven frame by frame.
static class TestScene
{
	public static string Folder;

	// Builds the scene, takes the first commands (as the start's first input lines, before the first frame) and waits until the menu lists the configured events.
	public static void Start(string startupConfig = null, params string[] first)
	{
		Folder = Path.Combine(Path.GetTempPath(), "rv-" + Guid.NewGuid().ToString("N"));
		Copy(Path.Combine(AppContext.BaseDirectory, "events"), Path.Combine(Folder, "events"));
		File.Copy(Path.Combine(AppContext.BaseDirectory, "settings.xml"), Path.Combine(Folder, "settings.xml"));
		string config = Path.Combine(Folder, "StartupConfig.dat");
		if (startupConfig == null)
			File.Copy(Path.Combine(AppContext.BaseDirectory, "StartupConfig.dat"), config);
		else
			File.WriteAllText(config, startupConfig);
		Restart(first);
	}

	// The start again in the same data folder (after a test has changed the files it reads before the first frame).
	public static void Restart(params string[] first)
	{
		Scene.Build(Folder);
		foreach (string command in first) EngineHost.Command(command);
		Until(() => StartupConfig.Instance != null && StartupConfig.Instance.Loaded && UI_MainMenuHandler.Instance != null);
		EngineHost.Frames(5);
	}

	// Chooses an event from the menu and waits until its race has boats and the menu has closed.
	public static YachtRace Load(string venue)
	{
		EngineHost.Command("click " + venue);
		Until(() => StateController.Instance.HasActiveYachtRace() && StateController.Instance.hasBoats() && !UI_MainMenuHandler.Instance.mainMenuState);
		EngineHost.Frames(30);
		return StateController.Instance.getActiveYachtRace();
	}

	public static void Until(Func<bool> done, int frames = 3000)
	{
		for (int i = 0; i < frames; i++)
		{
			if (done())
				return;
			EngineHost.Frame();
		}
		throw new TimeoutException("not reached in " + frames + " frames");
	}

	// The team names on the NGUI boat labels, in label order.
	public static string[] BoatLabels()
	{
		return GameObject.Find("NGUIBoatLabels").transform.Cast<Transform>().Select(t => t.Find("Name").GetComponent<UILabel>().text).ToArray();
	}

	// What the engine logs while the action runs.
	public static string Log(Action action)
	{
		StringWriter log = new StringWriter();
		TextWriter was = EngineHost.Log;
		EngineHost.Log = log;
		try { action(); }
		finally { EngineHost.Log = was; }
		return log.ToString();
	}

	public static string Text(string objectName)
	{
		return GameObject.Find(objectName).GetComponent<UnityEngine.UI.Text>().text;
	}

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from))
			Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}
}
