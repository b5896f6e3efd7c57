using UnityEngine;


public class CatamaranAttitude : YachtAttitude 
{
    private Transform transformLink;

    /// <summary>set by yachts</summary>
    public float hullSeparationDist;

    public float currentRotation;
    public bool manual = false;
    public float angle;

	/// <summary>foiling on by kicking up one of our hulls</summary>
	public float targetAdditionalHeight;
	public float additionalHeight;

    /// <summary>Send roll and pitch control to this object running on the Gamebridge App</summary>
    public bool heelAngleModeAuto = true;

    /// <summary>Reverse the heel angle direction</summary>
    public bool reverseHeel = true;

    /// <summary>Reverse the pitch angle direction</summary>
    public bool reversePitch = true;

    void Awake()
    {
        transformLink = transform;
    }

    public override void yachtRotations(float heelAngle, float pitchAngle)
    {
        if(show)
		{
			Debug.Log(heelAngle);
		}
        // Auto mode and manual mode both leave the transform alone here; manual roll is driven
        // from Update instead.
        if (!heelAngleModeAuto && !manual)
        {
			// Foil lift eases toward its target at rate 10 per second, ten times faster than in
			// setRoll.
			additionalHeight = Mathf.Lerp(additionalHeight, targetAdditionalHeight, Time.deltaTime * 10);
            float angRad = heelAngle * Mathf.PI / 180;
            // Heeling lifts the hull by separation times sin(heel): 10 separation at 30 degrees
            // gives 5, plus the foil lift.
            float heightoffset = Mathf.Abs(hullSeparationDist * Mathf.Sin(angRad)) + additionalHeight;
            
            float angRadPitch = pitchAngle * Mathf.PI / 180;
            // Heel maps to local Z and pitch to local X; both signs flip by default because
            // reverseHeel and reversePitch start true.
            transformLink.localRotation = Quaternion.Euler(reversePitch? - pitchAngle : pitchAngle, 0, reverseHeel ? -heelAngle : heelAngle);
            // Height is set in world space and replaces any Y the yacht had.
            transformLink.position = new Vector3(transformLink.position.x, heightoffset, transformLink.position.z);
        }

    }


	/// <summary>
	/// Instructed by the trimming rules to foil
	/// </summary>
	/// <param name="height"></param>
	public void instructedFoiling(float height)
	{
		targetAdditionalHeight = height;
	}

    void setRoll(float ang)
    {
		additionalHeight = Mathf.Lerp(additionalHeight, targetAdditionalHeight, Time.deltaTime);
        float angRad = ang * Mathf.PI / 180;
        float heightoffset = Mathf.Abs(hullSeparationDist * Mathf.Sin(angRad)) + additionalHeight;
        
        transformLink.localRotation = Quaternion.Euler(0, 0, reverseHeel ? -ang : ang);
        transformLink.position = new Vector3(transformLink.position.x, heightoffset, transformLink.position.z);
    }
    
    void Update()
    {
        if (manual)
        {
            setRoll(angle);
        }
    }

    public override void yachtFoil(float offset)
    {
        
    }
}
