/*
 * Extends FleetClock with public clock and text offsets, a background texture, GUI skin and text
 * colour.
 */
using UnityEngine;

public class iPhone_TempClock : FleetClock
{
	public Vector2 clockOffset = new Vector2(400,400);
	//For the Clock Background image
	public GUISkin gSkin;
	public Texture2D clockBg;
	public int yBottom;
	
	public Vector2 textOffset = new Vector2(10,10);
	public Color textColour;
	
}
