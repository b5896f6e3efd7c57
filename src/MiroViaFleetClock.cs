/*
 * Extends FleetClock with inspector settings for a clock's skin, background, size, offsets, text
 * colour and resolution scaling, adding no behaviour.
 */
using UnityEngine;

public class MiroViaFleetClock : FleetClock {
	
	public GUISkin gSkin;
	
	public Texture2D clockBg;
	
	public Vector2 clockSize=new Vector2(256, 100);
	public Vector2 clockOffset=new Vector2(400, 400);
	public Vector2 textOffset=new Vector2(10,10);
	
	public int yBottom;
	
	public Color textColour;
	
	public bool forcedResolution=false;
	public Vector2 rawScreenSize=new Vector2(960, 640);
	public float Scalar=0.77f;
} 
