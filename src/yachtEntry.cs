using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One boat of a texture bank: its team, looks and custom data.
/// </summary>
[System.Serializable]
public class yachtEntry
{
	public string teamName;
	public string teamLabel;
	public string legendHover;
	public string flag;
	public string overrideModel;
	public int bowNumber;
	public Color colour;
	public Texture2D boatTexture;
	public List<customBoatData> customData = new List<customBoatData>();
}
