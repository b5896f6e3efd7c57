using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A main menu button whose image turns green while its list is open and white when it closes.
/// </summary>
public class UI_MainMenuButton : MonoBehaviour 
{
	public Image buttonImage;

	public void set_Green()
	{
		buttonImage.color = Color.green;
	}

	public void set_White()
	{
		buttonImage.color = Color.white;
	}
}
