/// <summary>
/// A texture bank's terrain, coordinates and ocean files. An empty name means none.
/// </summary>
[System.Serializable]
public class terrainFile
{
	public int version;
	public bool bTerrainSubsists;
	public string coordsFilename = string.Empty;
	public string oceanDetailsFilename = string.Empty;
	public string standaloneTerrain = string.Empty;
	public string universalTerrain = string.Empty;
	public string webTerrain = string.Empty;
	public string wglTerrain = string.Empty;
	public string androidTerrain = string.Empty;
	public string iPadTerrain = string.Empty;
	public string iPhoneTerrain = string.Empty;
}
