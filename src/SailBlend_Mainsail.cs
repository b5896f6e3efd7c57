/*
 * Sets a single blend shape on the mainsail from the wind angle. positionRatio is eased toward a
 * side-dependent target and kept within factorLimit of centre. It is then mapped through
 * morphRange to a weight in percent, optionally mirrored by bReverse.
 */
using UnityEngine;

public class SailBlend_Mainsail:SailBlend_Base {
	public bool bReverse;
    public Vector2 morphRange = Vector2.up;
    public float memoryAngle=15f;
    float priorMemoryAngle;

	void Update () {
        if (!manualOveride && yachtRaceLink!=null ) {
			// The wind angle comes from optionalRotationObject's heading when one is set,
			// otherwise from this object's own heading.
			if(optionalRotationObject!=null){
                locAngle = yachtRaceLink.getAngleToWind(optionalRotationObject.transform.eulerAngles.y);
			} else {
                locAngle = yachtRaceLink.getAngleToWind(transform.eulerAngles.y);
			}
        }
        if (!manualOveride) {
            // Eases toward the target rather than jumping. For example, with posScale 90, a wind
            // angle of 225 gives a target of 45 / 90 + 0.5 = 1.
            positionRatio = Mathf.Lerp(positionRatio, Mathf.Clamp01((locAngle - 180f) / posScale + 0.5f), Time.deltaTime * morphSpeed);
            positionRatio = Mathf.Clamp(positionRatio, 0.5f - factorLimit, 0.5f + factorLimit);
        }
		if(bReverse){
			// bReverse mirrors the weight: with the default range (0, 1) and a ratio of 0.3, it
			// writes 70 instead of 30.
			morphRenderer.SetBlendShapeWeight (0, 100f - (Mathf.Lerp(morphRange[0],morphRange[1],positionRatio)*100f));
		} else {
        morphRenderer.SetBlendShapeWeight(0,Mathf.Lerp(morphRange[0],morphRange[1],positionRatio)*100f);
		}
	}
    public override float GetSailPos() {
        return 1f;
    }
    /// <summary>
    /// On a path of more than two shapes, every shape outside the active pair is zeroed first. The
    /// pair then shares 100 * weightFactor, so factor 0.25 at weight 1 gives 75 to from and 25 to
    /// to.
    /// </summary>
    public void setBlendWeight(morphTarget thisMorph, int[] path, float weightFactor) {
        if (path.Length > 2) {
            foreach (int shapeIndex in path) {
                if (shapeIndex != thisMorph.from && shapeIndex != thisMorph.to) {
                    morphRenderer.SetBlendShapeWeight(shapeIndex, 0f);
                }
            }
        }
        morphRenderer.SetBlendShapeWeight(thisMorph.from, (1f - thisMorph.factor) * 100f * weightFactor);
        morphRenderer.SetBlendShapeWeight(thisMorph.to, thisMorph.factor * 100f * weightFactor);
    }
}
