/*
 * Drives a gennaker whose mesh has five blend shapes, exactly one of which is non-zero after each
 * Update. While upFactor is moving, that shape is the hoist or lower shape for the current side;
 * once upFactor reaches 1, it is the left/right path. The wind angle is held until it moves more
 * than memoryAngle, and bFlipSides swaps which side counts as left.
 */
using UnityEngine;
public class SailBlend_U5Gennaker:SailBlend_Base {
    public float memoryAngle = 15f;
    float priorMemoryAngle;
	public bool bIsLeft=true;
	public bool bFlipSides;
	public int morphPathLR;
	public int morphUpLeft;
	public int morphUpRight;
	public int morphDownLeft;
	public int morphDownRight;
    public float upFactor;
    public Vector2 LRPathRange=Vector2.up;
    float finalPosition;

	void Update () {
        if (!manualOveride && yachtRaceLink!=null ) {
            locAngle = yachtRaceLink.getAngleToWind(transform.eulerAngles.y);
            // Hysteresis applies whether the sail is up or down. priorMemoryAngle starts at 0, so
            // the first reading more than memoryAngle away replaces it.
            if (Mathf.Abs(locAngle - priorMemoryAngle) > memoryAngle) {
                priorMemoryAngle = locAngle;
            }
            locAngle = priorMemoryAngle;
			bIsLeft=locAngle>180f;
			if(bFlipSides){bIsLeft=!bIsLeft;}
		}
        if (!manualOveride) {
            float morphFactor = Time.deltaTime;
            if (yachtRaceLink) {
                morphFactor = Mathf.Max(Time.deltaTime, yachtRaceLink.RaceTimeLink.raceDeltaTime);
            }
            if (bSailUp) {
                upFactor = Mathf.Clamp01(upFactor + morphSpeed * morphFactor);
            } else {
                upFactor = Mathf.Clamp01(upFactor - morphSpeed * morphFactor);
            }
			if(bIsLeft){
                positionRatio = Mathf.Clamp01(positionRatio - morphSpeed * morphFactor);
            } else {
                positionRatio = Mathf.Clamp01(positionRatio + morphSpeed * morphFactor);
            }
        }
		// Approximately is enough here, because Clamp01 pins upFactor to exactly 1 at the top.
		if (!Mathf.Approximately (upFactor, 1f)) {
			if(bIsLeft){
				// Hoisting writes upFactor * 100. The lowering weight runs from 20 to 100 as
				// upFactor falls: upFactor 1 gives (0.2 + 0) * 100 = 20, and upFactor 0 gives 100.
				setBlends(bSailUp?morphUpLeft:morphDownLeft,bSailUp?upFactor*100f:(0.2f+((1f-upFactor)*0.8f))*100f);
			} else {
				setBlends(bSailUp?morphUpRight:morphDownRight,bSailUp?upFactor*100f:(0.2f+((1f-upFactor)*0.8f))*100f);
			}
		}   else  {
			// Once fully up, the side path weight spans 15 to 100: positionRatio 0 gives 15, and 1
			// gives 100.
			setBlends(morphPathLR, (0.15f+(positionRatio*0.85f))*100f);
        }
    }
    private void setBlends(int blendTarget, float value) {
		// Walks shape indices 0 to 4 and zeroes every one except the target.
		for(int i=0;i<5;i++){
			if(i==blendTarget){
				morphRenderer.SetBlendShapeWeight(i,value);
			} else {
				morphRenderer.SetBlendShapeWeight(i,0f);
			}
		}
    }
    public override float GetSailPos() {
        return upFactor;
    }
}
