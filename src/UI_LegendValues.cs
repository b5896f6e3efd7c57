using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row, pushed by UI_LeaderBoard: place, name, gap and team colour, dimmed by alpha.
/// </summary>
public class UI_LegendValues : MonoBehaviour
{
	public int placing = 0;
	public Text place;
	public Text name;
	public Text time;
	public Image banner;

	/// <summary>
	/// Rows sit this far apart, the first at the board's origin.
	/// </summary>
	public float rowHeight = 30f;

	public YachtWrapper ourYacht;

	public void setvalues(int newPlace, string newName, string hintName, string newTime, Color newColor, float setAlpha, YachtWrapper newYacht)
	{
		ourYacht = newYacht;
		placing = newPlace;

		place.text = newPlace.ToString();
		name.text = newName;
		time.text = newTime;

		place.color = new Color(place.color[0], place.color[1], place.color[2], setAlpha);
		name.color = new Color(name.color[0], name.color[1], name.color[2], setAlpha);
		time.color = new Color(time.color[0], time.color[1], time.color[2], setAlpha);
		banner.color = new Color(newColor[0], newColor[1], newColor[2], setAlpha);
	}

	public bool placingIs(int thisPlace)
	{
		return placing == thisPlace;
	}

	/// <summary>
	/// Takes the zero-based row index.
	/// </summary>
	public void setPlacing(int index)
	{
		transform.localPosition = new Vector3(0, -index * rowHeight, 0);
	}
}
