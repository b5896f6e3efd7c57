/*
 * Drives a gennaker through several blend-shape paths. A left–right path is weighted by the up
 * curve, and separate up and down paths for each side play while hoisting or lowering. The stored
 * wind angle only updates once the live angle moves more than memoryAngle from it, so small
 * wobbles do not change the side.
 */
using UnityEngine;

public class SailBlend_Gennaker : SailBlend_Base {
	
	public int[] morphPathLR;
	public int[] morphUpLeft;
	public int[] morphUpRight;
	public int[] morphDownLeft;
	public int[] morphDownRight;
	
	public float upFactor;
	public AnimationCurve upControlFade;
	public AnimationCurve upControlMain;
	
	public bool bIsLeft = true;
	
	public float memoryAngle = 15;
	float priorMemoryAngle;

    public override float GetSailPos()
    {
        return upFactor;
    }

    void Update ()
	{
		if(!manualOveride && yachtRaceLink != null)
		{
			locAngle = yachtRaceLink.getAngleToWind(transform.eulerAngles.y);
			
			// With memoryAngle 15, a stored 170 holds until the angle passes 185 or drops below
			// 155.
			if(Mathf.Abs(locAngle-priorMemoryAngle) > memoryAngle)
			{
				priorMemoryAngle = locAngle;
			}
			locAngle = priorMemoryAngle;
			bIsLeft = (locAngle > 180);
		}
		
		if(!manualOveride)
		{
            float dT = Time.deltaTime;
            if (yachtRaceLink)
            { dT = Mathf.Max(Time.deltaTime, yachtRaceLink.RaceTimeLink.raceDeltaTime); }

			if(bSailUp)
			{
                upFactor = Mathf.Clamp01(upFactor + (morphSpeed * (dT)));
			}
			else
			{
                upFactor = Mathf.Clamp01(upFactor - (morphSpeed * (dT)));
			}
			
			if(bIsLeft)
			{
                positionRatio = Mathf.Clamp01(positionRatio - (morphSpeed * (dT)));
			}
			else
			{
                positionRatio = Mathf.Clamp01(positionRatio + (morphSpeed * (dT)));
			}
		}
		// upMain weights the side path and upFade shares the rest among the hoist and lower paths,
		// so the two add up to 1.
		float upFade = 1 - upControlMain.Evaluate(upFactor);
		float upMain = upControlMain.Evaluate(upFactor);
		
		setMorph(positionRatio, morphPathLR, tempMorph);
		setBlendWeight(tempMorph, morphPathLR, upMain);

		setMorph(upFactor, morphUpRight, tempMorph);
		// Up paths count only while bSailUp is set, and each side gets its share of upFade; ratio
		// 1 gives the whole share to the right path.
		setBlendWeight(tempMorph, morphUpRight, (positionRatio * upFade) * (bSailUp ? 1 : 0));

		setMorph(upFactor, morphUpLeft, tempMorph);
		setBlendWeight(tempMorph, morphUpLeft, ((1-positionRatio) * upFade) * (bSailUp ? 1 : 0));

		// Down paths count only while lowering and run on 1 - upFactor, so lowering from fully up
		// starts at the first entry of the path.
		setMorph(1-upFactor, morphDownRight, tempMorph);
		setBlendWeight(tempMorph, morphDownRight, (positionRatio * upFade) * (bSailUp ? 0 : 1));

		setMorph(1-upFactor, morphDownLeft, tempMorph);
		setBlendWeight(tempMorph, morphDownLeft, ((1-positionRatio) * upFade) * (bSailUp ? 0 : 1));
    }
}
