/*
 * Rejects every raycast location, so this object's UI graphics never catch pointer events.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
	public bool IsRaycastLocationValid (Vector2 screenPoint, Camera eventCamera)
	{
		return false;
	}
}
