/*
 * Blends a sail between two paths: a left/right path used while hoisted and a forward path used
 * while lowered. forwardAmount crossfades between the two. While hoisted, the wind angle is held
 * and only updated once it moves more than memoryAngle, so small heading changes do not move the
 * sail. Both paths reuse tempMorph, each set just before it is weighted.
 */
using UnityEngine;

public class SailBlend_StarClass:SailBlend_Base {
    public float forwardFactor = 0.5f;
    public float memoryAngle = 10f;
    float priorMemoryAngle;

    public int[] morphPathLR;
    public float forwardPositionRatio;
    public int[] morphPathForwardLR;
    public AnimationCurve morphForwardBlend;
    public float forwardAmount;

	void Update () {
        if (!manualOveride && yachtRaceLink!=null ) {
            locAngle = yachtRaceLink.getAngleToWind(transform.eulerAngles.y);
            if(!bSailUp) {
                priorMemoryAngle = locAngle;
            } else {
                // This gives hysteresis on the wind angle. With memoryAngle 10 and a held value of
                // 200, a reading of 205 keeps 200, while a reading of 212 replaces it.
                if (Mathf.Abs(locAngle - priorMemoryAngle) > memoryAngle) {
                    priorMemoryAngle = locAngle;
                }
                locAngle = priorMemoryAngle;
            }
        }
        if (!manualOveride) {
            // The target is inverted with 1 minus, so higher wind angles push the ratio toward 0.
            positionRatio = Mathf.Lerp(positionRatio, 1f - Mathf.Clamp01((locAngle - 180f) / posScale + 0.5f), Time.deltaTime * morphSpeed);
            // Eases to 0 when hoisted and to 1 when lowered, shifting weight from one path to the
            // other.
            forwardAmount = Mathf.Lerp(forwardAmount, bSailUp?0:1, Time.deltaTime * morphSpeed);
            // The curve reads positionRatio before the factorLimit clamp below, so the forward
            // path sees the unclamped ratio.
            forwardPositionRatio = Mathf.Clamp(morphForwardBlend.Evaluate(positionRatio), 0.5f - forwardFactor, 0.5f + forwardFactor);
            positionRatio = Mathf.Clamp(positionRatio, 0.5f - factorLimit, 0.5f + factorLimit);
        }
        setMorph(positionRatio, morphPathLR, tempMorph);
        // The two paths are weighted by 1 - forwardAmount and forwardAmount, so their weights
        // always add to one.
        setBlendWeight(tempMorph, morphPathLR,1f-forwardAmount);
        setMorph(forwardPositionRatio, morphPathForwardLR, tempMorph);
        setBlendWeight(tempMorph, morphPathForwardLR,forwardAmount);
    }
    public override float GetSailPos() {
        // While hoisted, the reported position is fixed at centre; when lowered, it reports the
        // forward ratio.
        if (bSailUp) {
            return 0.5f;
        } else {
            return forwardPositionRatio;
        }
    }
    /// <summary>
    /// On a path of more than two shapes, those outside the active pair are zeroed. from and to
    /// then split 100 * weightFactor by factor.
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
