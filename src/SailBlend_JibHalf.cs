/*
 * Drives a jib built from two skinned renderers, one per side, each with a single blend shape. The
 * weight of that shape is upFactor itself, so it runs 0..fullUp rather than 0..1. While the sail
 * is being hoisted or lowered, only the current side's renderer carries the weight. Once upFactor
 * settles near 0 or near fullUp, the wind side is read again and positionRatio drifts across. This
 * hands the sail from one renderer to the other through a weight of 100 at the midpoint.
 */
using UnityEngine;

public class SailBlend_JibHalf : SailBlend_Base {
	protected Transform baseTransformLink;
    public float maxSailAngle = 45f;
    protected float sailAngle;
    public float fullUp = 95f;
    public SkinnedMeshRenderer morphRenderer_Right;
	public bool bIsLeft=true;
	public float upFactor;
	private Transform baseJibTrans;
	// Use this for initialization
	void Start () { 
		yachtRaceLink=transform.root.GetComponent<YachtRace>();
		baseJibTrans=transform.parent;
		try{baseTransformLink=transform.parent.parent;}
		catch (System.Exception){Debug.Log("No parent.parent");}
	}
	public virtual void setYachtTexture(Texture2D tex){
		// Renderer.material gives each renderer its own material instance, so the texture is set
		// on each side separately.
		morphRenderer.gameObject.GetComponent<Renderer>().material.mainTexture=tex;
		morphRenderer_Right.gameObject.GetComponent<Renderer>().material.mainTexture=tex;
	}

	public override void setSailUp(){
		bSailUp=true;
		// Both side renderers are enabled on hoist; Update narrows this to one side whenever it
		// takes its automatic branch.
		morphRenderer.enabled=true;
		morphRenderer_Right.enabled=true;
	}
	public override void setSailDown(){
		bSailUp=false;
	}
	private void setRotate () {
        float yachtAngle = baseJibTrans.localEulerAngles.y;
        float morphFactor = Time.deltaTime;
        if (yachtRaceLink) {
            morphFactor = Mathf.Max(Time.deltaTime, yachtRaceLink.RaceTimeLink.raceDeltaTime);
        }
        if (yachtAngle > 180f) {yachtAngle -= 360f;}
		if(yachtAngle<sailAngle){
			baseJibTrans.Rotate(Vector3.up,Mathf.Clamp(20f*morphFactor,0f,sailAngle-yachtAngle));
		} else {
			baseJibTrans.Rotate(Vector3.up,Mathf.Clamp(-20f*morphFactor,sailAngle-yachtAngle,0f));
		}
	}
	// Update is called once per frame
	void Update () {
        float morphFactor = Time.deltaTime;
        if (yachtRaceLink) {
            morphFactor = Mathf.Max(Time.deltaTime, yachtRaceLink.RaceTimeLink.raceDeltaTime);
        }
        // This value is overwritten just below whenever the automatic branch runs, so it only
        // holds under manual control or when there is no race.
        morphRenderer.enabled = !Mathf.Approximately (upFactor, 0);
		if (!manualOveride && yachtRaceLink!=null) {
			morphRenderer.enabled=bIsLeft;
			morphRenderer_Right.enabled = !bIsLeft;
            if (bSailUp) {
                // Clamped to fullUp rather than 1, because the value is written straight in as a
                // blend shape weight in percent.
                upFactor = Mathf.Clamp(upFactor + morphSpeed * morphFactor, 0, fullUp);
            } else {
                upFactor = Mathf.Clamp(upFactor - morphSpeed * morphFactor, 0, fullUp);
            }
			if(upFactor<fullUp){
				if(bIsLeft){
					morphRenderer.SetBlendShapeWeight(0,upFactor);
					morphRenderer_Right.SetBlendShapeWeight(0,0f);
				} else {
					morphRenderer.SetBlendShapeWeight(0,0f);
					morphRenderer_Right.SetBlendShapeWeight(0,upFactor);

				}
			}
			// The side is only re-read with the sail fully down or fully up, so a half-hoisted jib
			// does not switch renderers mid-hoist.
			if(upFactor<0.01f || upFactor>fullUp-0.01f){
                locAngle = yachtRaceLink.getAngleToWind(baseTransformLink.eulerAngles.y);
				bIsLeft=locAngle>180f;
				if(!bIsLeft){
					// positionRatio moves at a fixed 0.5 per second of frame time, toward 0 on the
					// right and toward 1 on the left, so a full crossing takes two seconds.
					positionRatio = Mathf.Clamp01(positionRatio-Time.deltaTime*0.5f);
				} else {
					positionRatio = Mathf.Clamp01(positionRatio+Time.deltaTime*0.5f);
				}
				if(positionRatio<=0.5f){
					// Right side, below the midpoint: ratio 0 gives fullUp (95 by default) and
					// ratio 0.5 gives 100, so the weight climbs to 100 as the changeover nears.
					morphRenderer_Right.SetBlendShapeWeight(0,Mathf.Lerp(fullUp,100,positionRatio/0.5f));
					morphRenderer.enabled = false;
					morphRenderer_Right.enabled = true;
				} else {
					morphRenderer.enabled = true;
					morphRenderer_Right.enabled = false;
					// The left side mirrors this: ratio 0.5 gives 100 and ratio 1 gives fullUp, so
					// both sides meet at weight 100 at the handover.
					morphRenderer.SetBlendShapeWeight(0,Mathf.Lerp(100f,fullUp,((positionRatio-0.5f)/0.5f)));
				}
                sailAngle = Mathf.Clamp(-maxSailAngle * (locAngle - 180f) / 180f, -maxSailAngle, maxSailAngle);
			}
		}
	}
    public override float GetSailPos() {
        return upFactor;
    }
}
