using UnityEngine;

/// <summary>
/// Helpers for uGUI elements that follow the 3D view.
/// </summary>
public static class UI_Math
{
	/// <summary>
	/// The screen position of a world point seen by the main camera; depth is its distance in
	/// front of the camera, and a point behind it is not visible.
	/// </summary>
	public static Vector3 WorldToGUI(Vector3 worldPosition, out bool bIsVisible, out float depth)
	{
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		depth = screenPosition.z;
		bIsVisible = depth > 0;
		return new Vector3(screenPosition.x, screenPosition.y, 0);
	}

	/// <summary>
	/// Eases a 0 to 1 value in and out (smoothstep).
	/// </summary>
	public static float evaluateLerp(float t)
	{
		return t * t * (3.0f - 2.0f * t);
	}
}
