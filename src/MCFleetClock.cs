/*
 * Adds inspector fields for clock styling and layout on top of FleetClock.
 */
using UnityEngine;

public class MCFleetClock : FleetClock {
	public GUIStyle infoText;
	public GUIStyle timeText;
	public Texture2D clockBg;
	public Vector2 clockOffset = new Vector2(400, 400);
	public Vector2 textOffset = new Vector2(10, 10);
	public int yBottom;
	public Color textColour;
}
