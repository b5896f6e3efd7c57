/*
 * Draws a race clock HUD near the bottom-right corner with Unity's immediate-mode GUI: a mark
 * panel with its label, and a clock whose top cover slides and whose time text fades. The
 * inherited fade value drives all three animations, each over its own part of the 0–1 range.
 * Nothing is drawn when the HUD is hidden, when there is no state link, or when no race is active.
 */
using UnityEngine;

public class SolvetroClock : FleetClock 
{
    public Texture2D markGraphic;
    /// <summary>
    /// In each Vect4, x and y are offsets from the right and bottom edges of the screen, and z and
    /// w are width and height.
    /// </summary>
    public Vector4 markVect4;
    float markScroll;

    public Texture2D clockTop;
    public Texture2D clockBacking;
    public Vector4 clockVect4;
    float clockScroll;

    public GUIStyle clockFont;
    public GUIStyle textFont;
    public GUIStyle textFontBG;
    public Vector4 fontVect4;

    string markLabel;
    
    public float topFadeBalance = 0.3f;
    public float markFadeBalance = 0.7f;
    public float textFadeBalance = 0.7f;

   

    public float markScrollDist = -77;
    public float clockScrollDist = 30;
    
	void OnGUI ()
    {
        if (hidden)
        { return; }

        if (!stateLink)
        { return; }

        if (!stateLink.HasActiveYachtRace())
        { return; }

        // The mark slides during the last markFadeBalance of fade: with 0.7, fade 0.3 gives no
        // shift and fade 1 gives the full -77.
        markScroll = Mathf.Lerp(0, markScrollDist, Mathf.Clamp01((fade - (1 - markFadeBalance)) / markFadeBalance));
        GUI.DrawTexture(new Rect(Screen.width - (markVect4.x) + markScroll, Screen.height - (markVect4.y) , markVect4.z, markVect4.w), markGraphic);
        
        markLabel = stateLink.getMarkLabel();
        // Drawn twice in the same rect, first with the background style and then with the
        // foreground style on top.
        GUI.Label(new Rect(Screen.width - (markVect4.x) + markScroll, Screen.height - (markVect4.y), markVect4.z, markVect4.w), markLabel, textFontBG);
        GUI.Label(new Rect(Screen.width - (markVect4.x) + markScroll, Screen.height - (markVect4.y), markVect4.z, markVect4.w), markLabel, textFont);
        

        GUI.DrawTexture(new Rect(Screen.width - (clockVect4.x), Screen.height - (clockVect4.y), clockVect4.z, clockVect4.w), clockBacking);

        // The cover rises during the first topFadeBalance of fade: with 0.3, fade 0.15 lifts it 15
        // of 30.
        clockScroll = Mathf.Lerp(0, clockScrollDist, Mathf.Clamp01(fade / topFadeBalance));
        GUI.DrawTexture(new Rect(Screen.width - (clockVect4.x), Screen.height - (clockVect4.y) - clockScroll, clockVect4.z, clockVect4.w), clockTop);
        if(fade > 0)
        {
            Color c = Color.white;
            // With textFadeBalance 0.7, fade 0.65 gives alpha 0.5.
            c.a = Mathf.Clamp01((fade - (1 - textFadeBalance)) / textFadeBalance);
            GUI.color = c;
            GUI.Label(new Rect(Screen.width - (fontVect4.x), Screen.height - (fontVect4.y), fontVect4.z, fontVect4.w), clockText, clockFont);
            // Restored so that later GUI drawing is not left transparent.
            GUI.color = Color.white;
        }
    }
}
