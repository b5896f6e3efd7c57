// Stand-in for the NGUI library: UITooltip, the one tooltip on screen; it keeps the text shown (null when hidden).
using UnityEngine;

public class UITooltip : MonoBehaviour
{
	public static string shownText { get; private set; }

	public static void ShowText(string tooltipText)
	{
		shownText = tooltipText;
	}
}
