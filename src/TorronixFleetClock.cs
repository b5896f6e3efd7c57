using UnityEngine;  
using UnityEngine.UI; 

public class TorronixFleetClock : FleetClock {
	
	public GUISkin gSkin;
	public AnimatedTexture2D background;
	public Texture2D clockBg;
	public Vector2 clockOffset = new Vector2(400, 400); //offset clock to match location element in design
	public Vector2 textOffset = new Vector2(10, 10);
	
	public int yBottom; //change to match text element in design.
	public Color textColour; // change to match text element in design.
	
	public override void Fade()
	{
		if (vis)
		{
			background.playDirection = -1;
			// When visible, the clock only starts fading in after the reversed background
			// animation reaches zero; either way fade stays within 0 to 0.8.
			if(Mathf.Approximately(background.Value, 0))
			{
				fade = Mathf.Clamp(fade+Time.deltaTime, 0.0f, 0.8f);
			}	
		}
		else
		{
			fade = Mathf.Clamp(fade-Time.deltaTime, 0.0f, 0.8f);
		}
	}
}
