/*
 * These tests check a coordinate conversion and then load the Demo event after rewriting its bank
 * and patch files on disk. The edits go under TestScene.Folder between TestScene.Start and the
 * load, so the load reads the changed files. One test watches patch textures frame by frame, and
 * one pushes a race through the native-host command and reads the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataLoadingTests
{
	[Fact]
	public void UtmConversionOfAKnownPointIsWithinAMetre()
	{
		// Passed in as zero, the zone is filled in by the converter, here with 30; letter is
		// passed by reference as well but is not checked.
		int zone = 0, letter = 0;
		double east, north;
		UTMConverter.latlon2utm(51.5074, -0.1278, 361, ref zone, ref letter, out east, out north);
		Assert.Equal(30, zone);
		Assert.InRange(east, 699315.0, 699317.5);
		Assert.InRange(north, 5710163.0, 5710165.5);

		// A nonzero zone passed in is kept rather than recomputed, and the easting is then
		// measured in that zone, so the same point gets a very different easting.
		int kept = 31;
		UTMConverter.latlon2utm(51.5074, -0.1278, 361, ref kept, ref letter, out east, out north);
		Assert.Equal(31, kept);
		Assert.InRange(east, 282000.0, 284000.0);
	}

	// Bank images in subfolders of the bank are downloaded and cached in the same subfolders; a bank with no legend header yet gets the event's.
	[Fact]
	public void BankImagesInSubfoldersAndAHeaderWhereNoneIsAssigned()
	{
		TestScene.Start();
		string bank = Path.Combine(TestScene.Folder, "events", "Demo", "DemoBank");
		Directory.CreateDirectory(Path.Combine(bank, "img"));
		Directory.CreateDirectory(Path.Combine(bank, "sea"));
		// The copies go into subfolders under new names. ocean.png is really the bow sticker
		// image, so the water texture's name, not its pixels, shows where it was loaded from.
		File.Copy(Path.Combine(bank, "demo_colours.png"), Path.Combine(bank, "img", "demo_colours.png"));
		File.Copy(Path.Combine(bank, "demo_bowsticker.png"), Path.Combine(bank, "sea", "ocean.png"));
		// The base path is relative to the bank folder and points into the new sea subfolder.
		File.WriteAllText(Path.Combine(bank, "ocean.xml"), "<oceanbank><values base=\"sea/ocean.png\"/></oceanbank>");
		Edit(Path.Combine(bank, "DemoBank.xml"), "colboard=\"", "colboard=\"img/");
		// Puts an ocean element ahead of the coords element, referring to the ocean.xml written
		// above.
		Edit(Path.Combine(bank, "DemoBank.xml"), "<coords ", "<ocean details=\"ocean.xml\"/><coords ");
		// Clears the header on the bank prefab, so the header asserted below can only come from
		// the event.
		StartupConfig.Instance.TextureBankPrefab.GetComponent<TextureController>().legendHeader = null;
		TestScene.Load("Demo Venue");
		TextureController tc = StateController.Instance.textureBank;
		Assert.Equal("demo_colours", tc.colorBoard.name);
		Assert.Equal("demo_header", tc.legendHeader.name);
		Assert.Equal("ocean", GameObject.Find("Water").GetComponent<cubeWaterDriver>().waterMaterial.mainTexture.name);
	}

	// A patch XML boat without a label still lets every boat get its patch texture; the textures made for PNG patches go with the patches.
	[Fact]
	public void PatchXmlBoatWithoutALabelAndAPngPatch()
	{
		TestScene.Start();
		string demo = Path.Combine(TestScene.Folder, "events", "Demo");
		Directory.CreateDirectory(Path.Combine(demo, "PatchTextures"));
		File.Copy(Path.Combine(demo, "DemoBank", "demo_colours.png"), Path.Combine(demo, "PatchTextures", "logo.png"));
		Edit(Path.Combine(demo, "DemoPatch.xml"), " label=\"Team PUM\"", "");
		Edit(Path.Combine(demo, "DemoPatch.xml"), "<patch name=\"sailtext\" tex=\"\" text=\"CPR\"", "<patch name=\"logo\" tex=\"logo.png\" text=\"\" x=\"0.5\" y=\"0.5\" width=\"1\" height=\"1\"/><patch name=\"sailtext\" tex=\"\" text=\"CPR\"");
		// Collects each Texture2D seen on a patch that TextureManager does not hold, meaning the
		// textures made for the patches.
		List<Texture> made = new List<Texture>();
		Transform patches = GameObject.Find("PatchImport").transform;
		EngineHost.Command("click Demo Venue");
		// Until runs frames until the lambda returns true, so the patches are sampled on every
		// frame until each hull shows a RenderTexture.
		TestScene.Until(() =>
		{
			foreach (Transform p in patches)
			{
				Texture t = p.GetComponent<Renderer>().sharedMaterial.mainTexture;
				if (t is Texture2D && !TextureManager.Instance.textures.Contains(t) && !made.Contains(t))
					made.Add(t);
			}
			return StateController.Instance.hasBoats() && StateController.Instance.getActiveYachtRace().Yachts.All(y => y.contr.transform.Find("Hull").GetComponent<Renderer>().sharedMaterial.mainTexture is RenderTexture);
		});
		EngineHost.Frames(5);
		// Exactly one texture was made, the one for the PNG patch. Under Unity's overloaded
		// equality it compares equal to null once it has been destroyed.
		Assert.Single(made);
		Assert.True(made[0] == null);
	}

	// A pushed race whose bank has no setup XML ends in Load Cancelled, with nothing thrown.
	[Fact]
	public void APushedRaceWithoutItsBankIsCancelled()
	{
		TestScene.Start(null, "set Engine StateController bRunningSlave true");
		string race = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(TestScene.Folder, "events/Demo/Demo_R1.bin")));
		string log = TestScene.Log(() =>
		{
			// The argument is the event folder, the bank name and the base64 race, separated by
			// semicolons.
			EngineHost.Command("send Engine ReceiveNativeData events/Demo;NoBank;" + race);
			TestScene.Until(() => StateController.Instance.postRaceState == "BREAK");
			// The extra frames let any error raised after the break state reach the captured log.
			EngineHost.Frames(30);
		});
		Assert.DoesNotContain("Exception", log);
		Assert.Equal("Load Cancelled", TestScene.Text("LoadingText"));
	}

	/// <summary>
	/// Replaces every occurrence. If there is no match, the file is written back unchanged and
	/// nothing fails.
	/// </summary>
	static void Edit(string file, string from, string to)
	{
		File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
	}
}
