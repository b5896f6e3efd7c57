/*
 * Morphs the main sail through an ordered set of meshes according to the boat's angle to the wind.
 * Update maps the angle to a target index and moves sailState towards it at MorphSpeed per second.
 * SetMorph then blends the two neighbouring meshes.
 */
using UnityEngine;

public class MainSailMorph : SailMorphBase {
	
	public float posLim = 0.9f;	// 	how far the sail is allowed to be set to either extreme 
	private float sailPosMultiplier;
	
	private float sailPos = 3.0f;
	private float sailState = 3.0f;
	
	public float overrideAngle;
	
	public override float GetSailPos() {
		return sailState/(m_Meshes.Length-1);
	}
	
	protected override void PromptedAwake() {
		sailID = 1;
		// Half the index range, so setSailPos maps -1 to 1 onto 0 to Length-1. With 7 meshes the
		// middle is 3, the starting state, and posLim 0.9 limits the range to 0.3 to 5.7.
		sailPosMultiplier = (m_Meshes.Length-1) / 2f;
	}
	
	private void setSailPos(float pos) {
		fsailPos = Mathf.Clamp(pos, -1f, 1f);
		sailPos = sailPosMultiplier + (fsailPos*sailPosMultiplier);
	}
	
	private void SetMorph(float t) {
		// A state of 2.4 blends meshes 2 and 3 at 0.4. At the top index, i is clamped down so it
		// blends the last pair at weight 1.
		int i = Mathf.FloorToInt(t);
		i = Mathf.Clamp(i, 0, m_Meshes.Length-2);
		float k = t - i;
		k = Mathf.Clamp(t - i, 0f, 1f);
		SetComplexMorph(i, i+1, k);
	}
	
	public override void setSailUp() {
		Up = true;
		GetComponent<Renderer>().enabled = true;
	}
	
	public override void setSailDown() {
		Up = false;
	}
	
	private void Update() {
		float angle = overrideAngle;
		if(!manualOveride && yachtRaceLink != null) angle = yachtRaceLink.getAngleToWind(baseTransformLink.eulerAngles.y);
		
		// Below 90 degrees and above 270 the sail goes to an extreme. In between it is linear: 180
		// gives 0, the middle, and 135 gives -0.5.
		if(angle < 90.0f) 	setSailPos(-posLim);
		else if (angle > 270.0f) 	setSailPos(posLim);
		else 	setSailPos(Mathf.Clamp(1f - (2f*(270f - angle)/180f), -posLim, posLim));
		
		float rSD = Time.deltaTime * MorphSpeed;
		// Each step is clamped at the target, so sailState never overshoots it.
		if(sailState < sailPos) sailState = Mathf.Clamp(sailState + rSD, 0f, sailPos);
		if(sailState > sailPos) sailState = Mathf.Clamp(sailState - rSD, sailPos, m_Meshes.Length-1);
		// Hidden sails keep moving sailState but skip rebuilding the mesh.
		if(GetComponent<Renderer>().enabled)
			SetMorph(sailState);
	}

}
