/*
 * Holds one event entry's venue, comment, server root, folder, cartridge, GPS origin and zone as
 * serializable fields, so Unity can show and save them in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class PostRacesMenuItem
{
	public string eventVenue;
	public string eventComment;
	public string serverRoot;
	public string eventFolder;
	public string eventCartridge;
	public Vector2 gpsDataOrigin;
	public int gpsXZone;

	public PostRacesMenuItem()
	{

	}

	public PostRacesMenuItem(string eventVenue, string eventComment, string serverRoot, string eventFolder, string eventCartridge, Vector2 gpsOrigin, int gpsZone)
	{
		this.eventVenue = eventVenue;
		this.eventComment = eventComment;
		this.serverRoot = serverRoot;
		this.eventFolder = eventFolder;
		this.eventCartridge = eventCartridge;
		this.gpsDataOrigin = gpsOrigin;
		this.gpsXZone = gpsZone;

	}



}
