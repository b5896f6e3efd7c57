// Stand-in for the NGUI library: NGUIMath, the widget geometry helpers.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// World corners of a widget, a unit square about its pivot scaled by its transform: bottom-left,
	/// top-left, top-right, bottom-right.
	/// </summary>
	public static Vector3[] CalculateWidgetCorners(UIWidget w)
	{
		Transform t = w.transform;
		return new Vector3[]
		{
			t.TransformPoint(new Vector3(-0.5f, -0.5f, 0f)),
			t.TransformPoint(new Vector3(-0.5f, 0.5f, 0f)),
			t.TransformPoint(new Vector3(0.5f, 0.5f, 0f)),
			t.TransformPoint(new Vector3(0.5f, -0.5f, 0f))
		};
	}
}
