/*
 * Drives a jib's blend shapes and swings its parent transform to follow the wind. Start caches the
 * race component on the root, the parent that gets rotated, and the grandparent whose heading is
 * read. Each Update, unless manualOveride is set, turns the wind angle into a side flag and a
 * target sail angle, and eases the parent toward that angle through setRotate. It also steps
 * upFactor and positionRatio at morphSpeed, and the three morph paths are then weighted from
 * upFactor.
 */
using UnityEngine;

public class SailBlend_Jib : SailBlend_Base {
    protected Transform baseTransformLink;
    public float maxSailAngle = 45f;
    protected float sailAngle;
	public int[] morphPathLR;
	public int[] morphUp;
	public int[] morphDown;
	public float upFactor;
    public bool bIsLeft = true;
	private Transform baseJibTrans;
	// Use this for initialization
	void Start () {
        yachtRaceLink = transform.root.GetComponent<YachtRace>();
		baseJibTrans = transform.parent;
        try {baseTransformLink = transform.parent.parent;}
        catch (System.Exception) {Debug.Log("No parent.parent");}
	}
	
	// Update is called once per frame
	void Update () {
		// The renderer is hidden while upFactor sits at zero, so a fully lowered jib is not drawn.
		morphRenderer.enabled = !Mathf.Approximately (upFactor, 0);
        if (!manualOveride && yachtRaceLink!=null) {
            locAngle = yachtRaceLink.getAngleToWind(baseTransformLink.eulerAngles.y);
            bIsLeft = locAngle > 180f;
			// Maps the wind angle linearly to a target. For example, 270 gives -45 * 90 / 180 =
			// -22.5 degrees, 90 gives +22.5 and 180 gives 0.
			sailAngle = Mathf.Clamp(-maxSailAngle * (locAngle - 180f) / 180f, -maxSailAngle, maxSailAngle);
			setRotate();
		}
        if (!manualOveride) {
            float morphFactor = Time.deltaTime;
            if (yachtRaceLink) {
                // A step is never smaller than the frame time, and it follows the race's delta
                // whenever that is larger.
                morphFactor = Mathf.Max(Time.deltaTime, yachtRaceLink.RaceTimeLink.raceDeltaTime);
            }
            if (bSailUp) {
                upFactor = Mathf.Clamp01(upFactor + morphSpeed * morphFactor);
            } else {
                upFactor = Mathf.Clamp01(upFactor - morphSpeed * morphFactor);
            }
            if (bIsLeft) {
                positionRatio = Mathf.Clamp01(positionRatio - morphSpeed * morphFactor);
            } else {
                positionRatio = Mathf.Clamp01(positionRatio + morphSpeed * morphFactor);
            }
        }
        // Only the last tenth of the hoist shows the left/right path. At upFactor 0.95 this gives
        // (0.05 * 10) = 0.5, anything at or below 0.9 gives 0, and the up or down path gets the
        // remaining 1 minus that share.
        float topSweepFactor = Mathf.Clamp01((upFactor - 0.9f) * 10f);
        float midSweepFactor = 1f - topSweepFactor;
		float blendFactor = topSweepFactor;
        // tempMorph is shared by all three paths, so each setMorph has to run right before its own
        // setBlendWeight.
        setMorph(positionRatio, morphPathLR, tempMorph);
		setBlendWeight(tempMorph, morphPathLR,blendFactor);

        setMorph(upFactor, morphUp, tempMorph);
        setBlendWeight(tempMorph, morphUp, midSweepFactor*(bSailUp?1:0));

        setMorph(1f - upFactor, morphDown, tempMorph);
        setBlendWeight(tempMorph, morphDown, midSweepFactor*(bSailUp?0:1));
    }
	private void setRotate () {
        float yachtAngle = baseJibTrans.localEulerAngles.y;
        float morphFactor = Time.deltaTime;
        if (yachtRaceLink) {
            morphFactor = Mathf.Max(Time.deltaTime, yachtRaceLink.RaceTimeLink.raceDeltaTime);
        }
        // localEulerAngles.y lies in 0..360; folding it to -180..180 lets it be compared with the
        // signed sailAngle.
        if (yachtAngle > 180f) {yachtAngle -= 360f;}
		if(yachtAngle<sailAngle){
			// Turns at 20 degrees per unit of morphFactor, capped by the remaining gap so the
			// rotation stops exactly at sailAngle.
			baseJibTrans.Rotate(Vector3.up,Mathf.Clamp(20f*morphFactor,0f,sailAngle-yachtAngle));
		} else {
			// The step is clamped so it never passes the target. For example, going from 10 toward
			// -22.5 with morphFactor 0.02 gives a step of clamp(-0.4, -32.5, 0) = -0.4.
			baseJibTrans.Rotate(Vector3.up,Mathf.Clamp(-20f*morphFactor,sailAngle-yachtAngle,0f));
		}
	}
    public override float GetSailPos() {
        return upFactor;
    }
}
