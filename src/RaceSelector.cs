/*
 * Abstract base for race-selection menus: subclasses supply the selection data and the drawing,
 * and every instance shares one static workingRect set through SetWorkingRect.
 */
using UnityEngine;

public abstract class RaceSelector : MonoBehaviour 
{
	public string currentTextureBank = string.Empty;
	
	public static Rect workingRect;
	
	public bool raceMenuActive;
	public float 	loadProgress;
	public abstract void SetupSelectionData(string[] labels, string[] popUps, string TextureBankTag);

	public abstract int DrawPostRaceSelection(Texture2D backingTexture, int selectedRace);

	public static void SetWorkingRect(float x, float y, float width, float height)
	{
		workingRect.x = x;
		workingRect.y = y;
		workingRect.height = height;
		workingRect.width = width;
	}
}
