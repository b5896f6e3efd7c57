using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainTests
{
	// The folder holding events/: the test output once it is copied there, else the repo's stubs.
	static string DataRoot()
	{
		if (Directory.Exists(Path.Combine(AppContext.BaseDirectory, "events", "Demo")))
			return AppContext.BaseDirectory;
		DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(d.FullName, "RaceViewer.slnx")))
			d = d.Parent;
		return Path.Combine(d.FullName, "stubs");
	}

	[Fact]
	public void ATerrainIndexAndTwoLevelsOfQuadsLoadAndGiveTheHeightOfAPointWithinAQuad()
	{
		EngineHost.Reset();
		GameObject world = new GameObject("World");
		FileLoadManager files = world.AddComponent<FileLoadManager>();
		files.folder = DataRoot().TrimEnd('/', '\\');
		files.initialized = true;
		world.AddComponent<GlobalSettings>().quadMaterial = new Material(Shader.Find("Unlit/Texture"));
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<RenderGL>();
		cam.transform.position = new Vector3(100, 60, 100);
		cam.transform.rotation = Quaternion.Euler(90, 0, 0);
		CTerrainObject terrain = new GameObject("Terrain").AddComponent<CTerrainObject>();
		terrain.terrainIndex = "events/Demo/DemoBank/quads/index.txt";

		EngineHost.Frames(10);

		Vector3 pt = new Vector3(130, 0, 70);
		int level = -1;
		terrain.PointSampleHeight(ref pt, ref level);
		Assert.Equal(1, level);
		Assert.Equal(2 + 0.1f * 130 + 0.05f * 70 + 0.001f * 130 * 70, pt.y, 2);
	}

	[Fact]
	public void AUtrArchiveLoadsItsObjectsWithTheirTextures()
	{
		EngineHost.Reset();
		GameObject prefab = new GameObject("TerrainPiece");
		prefab.AddComponent<fileWriter>();
		prefab.SetActive(false);
		UTRterrainLoader loader = new GameObject("UTR").AddComponent<UTRterrainLoader>();
		loader.terrainObjectPrefab = prefab;
		byte[] bytes = File.ReadAllBytes(Path.Combine(DataRoot(), "events", "Demo", "DemoBank", "demo.utr"));

		loader.StartCoroutine(loader.loadTerrain(bytes, "demo.utr"));
		EngineHost.Frames(30);

		Transform[] pieces = loader.loadedTerrain.transform.Cast<Transform>().ToArray();
		Assert.Equal(new[] { "land", "tower" }, pieces.Select(t => t.name));
		Assert.Equal(new[] { 4, 5 }, pieces.Select(t => t.GetComponent<MeshFilter>().mesh.vertexCount));
		Texture tex = pieces[0].GetComponent<Renderer>().material.mainTexture;
		Assert.Equal(4, tex.width);
		Assert.Equal(2, tex.height);
		Assert.True(pieces.All(t => t.gameObject.activeSelf));
	}
}
