using UnityEngine;

/// <summary>
/// Camera_Follow on one chosen boat: the focus follows the target, and the retarget frames its
/// collider.
/// </summary>
public class Camera_Target : Camera_Follow
{
	public Transform target;
	Collider targetCollider;

	public Camera_Target(Camera cam, CTerrainObject terrain, Vector3 startPosition, Vector3 startFocus) : base(cam, terrain, startPosition, startFocus)
	{
	}

	public void setRetarget(Transform newTarget, Collider newCollider)
	{
		target = newTarget;
		targetCollider = newCollider;
		setRetarget();
	}

	/// <summary>
	/// The radius is half the diagonal of the collider's bounds.
	/// </summary>
	protected override void getCameraInterfaceValues()
	{
		cameraCenter = target.position;
		groupRadius = targetCollider.bounds.size.magnitude / 2;
	}
}
