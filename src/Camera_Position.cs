using UnityEngine;

/// <summary>
/// Camera_Follow held on a set view: the focus, angle and distance given to setCameraView, in place
/// of the group of boats.
/// </summary>
public class Camera_Position : Camera_Follow
{
	public Camera_Position(Camera cam, CTerrainObject terrain, Vector3 startPosition, Vector3 startFocus) : base(cam, terrain, startPosition, startFocus)
	{
	}

	/// <summary>
	/// The retarget blend ends at groupRadius * 3, so the radius is a third of the distance; the
	/// zoom limit widens to let the view stand.
	/// </summary>
	public void setCameraView(Vector3 position, Quaternion angle, float distance)
	{
		cameraCenter = position;
		groupRadius = distance / 3;
		maxZoom = Mathf.Max(maxZoom, distance);
		setTargetAngle(angle);
	}

	protected override void getCameraInterfaceValues()
	{
	}
}
