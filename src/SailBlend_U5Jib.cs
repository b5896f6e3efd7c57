/*
 * Drives a jib with one blend shape. While hoisting or lowering, the weight follows upFactor. Once
 * fully up, it follows positionRatio within morphRange, which is 47 to 67 percent by default, with
 * the wind side read from the parent's heading.
 */
using UnityEngine;

public class SailBlend_U5Jib : SailBlend_Base {
    public float upFactor;
    protected float sailAngle;
	public float blendPosition;
	public Vector2 morphRange=new Vector2(0.47f,0.67f);
    public bool bIsLeft = true;
    public float maxSailAngle = 45f;

	void Update () {
		morphRenderer.enabled = !Mathf.Approximately (upFactor, 0);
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
			locAngle = yachtRaceLink.getAngleToWind(transform.parent.transform.eulerAngles.y);
			// Repeat folds the angle into 0..360 before the test; here, angles below 180 count as
			// left, the reverse of SailBlend_Jib.
			bIsLeft = Mathf.Repeat(locAngle,360f) < 180f;
			if(bIsLeft){
                positionRatio = Mathf.Clamp01(positionRatio - morphSpeed * morphFactor);
            } else {
                positionRatio = Mathf.Clamp01(positionRatio + morphSpeed * morphFactor);
            }
        }
		if(Mathf.Approximately(upFactor,1f)){
			// With the default range, positionRatio 0 gives 0.47 * 100 = 47 and 1 gives 67.
			morphRenderer.SetBlendShapeWeight(0, Mathf.Lerp(morphRange[0],morphRange[1],positionRatio)*100f);
		}else{
		if(bIsLeft){
			// While moving on the left, upFactor 0.5 gives 0.5 * 0.47 * 100 = 23.5, reaching the
			// low end of morphRange at full hoist.
			morphRenderer.SetBlendShapeWeight(0,upFactor*morphRange[0]*100f);
		} else {
			morphRenderer.SetBlendShapeWeight(0,morphRange[1]+(1f-upFactor*(1f-morphRange[1]))*100f);
		}
		}
	}
}
