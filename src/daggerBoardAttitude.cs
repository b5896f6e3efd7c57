/*
 * Slides a daggerboard between two heights relative to its starting local position.
 * instructedYachtRoll picks down or up from the roll sign and the board's side. Update eases
 * toward that height using race time, but only while an active race with a race clock exists.
 */
using UnityEngine;

public class daggerBoardAttitude : MonoBehaviour
{
	public float upOffset;
	public float downOffset;

	public bool bIsLeft = true;
	public bool bIsDown = true;

	private float targetAdditionalHeight;

	private Vector3 initialPosition;

	// Use this for initialization
	void Start ()
	{
		initialPosition = gameObject.transform.localPosition;
	}

	void instructedFoiling(float height)
	{
		targetAdditionalHeight = height;
	}

	/// <summary>
	/// Positive roll lowers the board whose bIsLeft is false and raises the one whose bIsLeft is
	/// true; zero or negative roll does the reverse.
	/// </summary>
	public virtual void instructedYachtRoll(float ang)
	{
		if(ang > 0)
		{
			bIsDown = !bIsLeft;
		}
		else
		{
			bIsDown = bIsLeft;
		}
	}

	public virtual void windAngleControl(float ang, bool bIsFlying)
	{
		return;
	}

	// Update is called once per frame
	void Update ()
	{
		if(StateController.Instance != null && StateController.Instance.getActiveYachtRace() != null && StateController.Instance.getActiveYachtRace().RaceTimeLink != null)
		{
			if(bIsDown)
			{
				// The Lerp factor is raceDeltaTime*2, so each frame closes that fraction of the
				// remaining gap; e.g. 0.016 s closes about 3%, and a factor of 1 or more snaps to
				// the target.
				gameObject.transform.localPosition = Vector3.Lerp(gameObject.transform.localPosition,initialPosition + (Vector3.up*downOffset),StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime*2f);
			}
			else
			{
				//Get this higher
				gameObject.transform.localPosition = Vector3.Lerp(gameObject.transform.localPosition,initialPosition + (Vector3.up*upOffset),StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime*2f);
			}
		}

	}
}
