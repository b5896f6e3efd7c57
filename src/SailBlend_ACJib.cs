/*
 * Drives blend shape 0 of a jib from two values that each frame step toward 0 or 1 at morphSpeed
 * per second: upFactor follows whether the sail is up, and positionRatio follows which side the
 * wind is on. The two are then combined into a single weight.
 */
using UnityEngine;

public class SailBlend_ACJib : SailBlend_Base {

	public bool bIsLeft = true;
	public float upFactor;
	public float maxSailAngle = 45; 
    public float upFraction = 0.6666667f; 
	protected float sailAngle;

	public float blendPosition;
	
	void Update ()
	{
		morphRenderer.enabled = !Mathf.Approximately(upFactor,0);

		if(!manualOveride)
		{
			float dT = Time.deltaTime;
            // The step uses whichever is larger of the frame time and the race's delta.
            if (yachtRaceLink)
            { dT = Mathf.Max(Time.deltaTime, yachtRaceLink.RaceTimeLink.raceDeltaTime); }
			
			if(yachtRaceLink != null)
			{
				if(optionalRotationObject != null)
				{locAngle = yachtRaceLink.getAngleToWind(optionalRotationObject.transform.eulerAngles.y);}
				else
				{locAngle = yachtRaceLink.getAngleToWind(transform.eulerAngles.y);}
			}
			
			if(bSailUp)
			{
                upFactor = Mathf.Clamp01(upFactor + (morphSpeed * (dT)));
			}
			else
			{
                upFactor = Mathf.Clamp01(upFactor - (morphSpeed * (dT)));
			}

			// Wind angle wrapped into 0–360; below 180 counts as left, which moves the ratio
			// toward 0.
			bIsLeft = (Mathf.Repeat(locAngle, 360) < 180);

			if(bIsLeft)
			{
                positionRatio = Mathf.Clamp01(positionRatio - (morphSpeed * (dT)));
			}
			else
			{
                positionRatio = Mathf.Clamp01(positionRatio + (morphSpeed * (dT)));
			}
		}

        // Maps the ratio into the top share of the range. With upFraction 0.667, ratio 0 gives
        // 0.667 and ratio 1 gives 1. The result is then scaled by upFactor, so a lowered sail
        // reaches 0.
        blendPosition = positionRatio * (1 - upFraction) + upFraction;
        blendPosition *= upFactor;
		morphRenderer.SetBlendShapeWeight(0,blendPosition*100);
	}
}
