/*
 * Moves a spinnaker's single blend shape with its hoist state, and hides the renderer once
 * upFactor reaches zero.
 */
using UnityEngine;

public class SailBlend_U5Spinaker : SailBlend_Base {
    public float upFactor;
	private Transform baseJibTrans;

	void Start () {
        yachtRaceLink = transform.root.GetComponent<YachtRace>();
	}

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
        }
		// At zero the weight is left unchanged, since the renderer is hidden then.
		if(upFactor>0f){
			if(bSailUp){
				// Hoisting runs the weight from 100 down to 50: upFactor 0.2 gives 90 and 1 gives
				// 50. Lowering writes upFactor * 50, so 0.5 gives 25.
				morphRenderer.SetBlendShapeWeight(0,(1f-upFactor*0.5f)*100f);
			} else {
				morphRenderer.SetBlendShapeWeight(0,upFactor*50f);
			}
		}
	}
    public override float GetSailPos() {
        return upFactor;
    }
}
