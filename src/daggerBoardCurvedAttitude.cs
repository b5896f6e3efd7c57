/*
 * Rotates the board between two stored local rotations instead of moving it, with the down or up
 * choice coming from wind angle. In the editor, ticking bSetUp or bSetDown captures the current
 * rotation as the up or down pose.
 */
using UnityEngine;

[ExecuteInEditMode]
public class daggerBoardCurvedAttitude : daggerBoardAttitude
{
	public Quaternion rotationUp;
	public Quaternion rotationDown;

	public bool bSetUp;
	public bool bSetDown;

	private Vector3 localEulers;

	private float dualThreshold = 15f;

	// Use this for initialization
	void Start ()
	{
		localEulers = gameObject.transform.localEulerAngles;
	}

	/// <summary>
	/// Left empty so yacht roll no longer drives this board; only windAngleControl does.
	/// </summary>
	public override void instructedYachtRoll(float ang)
	{
	}

	public override void windAngleControl(float ang, bool bIsFlying)
	{
		// Treats the angle as degrees from 0 to 360: strictly between 0 and 180 the left board
		// goes down, otherwise the other one.
		if(ang > 0 && ang < 180)
		{
			bIsDown = bIsLeft;
		}
		else
		{
			bIsDown = !bIsLeft;
		}

		// Within 15 degrees of 0/360 or of 180, or when not flying, every board is set down; e.g.
		// 170 falls inside 165 to 195, so bIsDown is forced true.
		if(ang > (360-dualThreshold) || ang < dualThreshold || ((ang > (180-dualThreshold)) && ang < (180+dualThreshold)) || !bIsFlying)
		{
			bIsDown = true;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Application.isPlaying stops the slerp in the editor, where ExecuteInEditMode still runs
		// Update, so the pose capture below works without the board moving.
		if(Application.isPlaying && StateController.Instance != null && StateController.Instance.getActiveYachtRace() != null  && StateController.Instance.getActiveYachtRace().RaceTimeLink != null)
		{
			if(bIsDown)
			{
				gameObject.transform.localRotation = Quaternion.Slerp(gameObject.transform.localRotation,rotationDown,StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime*2f);
			}
			else
			{
				gameObject.transform.localRotation = Quaternion.Slerp(gameObject.transform.localRotation,rotationUp,StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime*2f);
			}
		}
		
		if(bSetUp)
		{
			rotationUp = gameObject.transform.localRotation;
			bSetUp = false;
		}
		
		if(bSetDown)
		{
			rotationDown = gameObject.transform.localRotation;
			bSetDown = false;
		}
	}
}
