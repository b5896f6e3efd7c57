/*
 * Drives a spinnaker's morph along a 0 to SailEndState track: pressing s toggles Up, raising eases
 * the state toward SailUpState from either side, and lowering runs back to 0 or on to
 * SailEndState, after which the sail is hidden and reset.
 */
using UnityEngine;

public class SpinnakerMorph : SailMorphBase {
	
	float sailState = 0;
	public int SailUpState = 5;
	public int SailEndState = 8;

	protected override void PromptedAwake()
	{
		sailID = 4; 
	}
	
	/// <summary>
	/// The whole part picks two neighbouring shapes, clamped to the last pair, and the fraction
	/// blends them: t 5.3 blends 5 and 6 at 0.3; with 9 meshes, t 8 blends 7 and 8 at 1.
	/// </summary>
	private void SetMorph(float t)
	{
		int baseShape = Mathf.FloorToInt(t);
		baseShape = Mathf.Clamp(baseShape, 0, (m_Meshes.Length - 2));
		//newt should be 0 and 1 which is the baseShape -cBaseShape
		float newt = t - baseShape;
		newt = Mathf.Clamp((t - baseShape),0f,1f);
		
		SetComplexMorph(baseShape, baseShape+1, newt);
	}

	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown("s")) {
			Up = !Up; 
		}
		
		float adjustspeed = Time.deltaTime * MorphSpeed;
		
		if(Up == true)
		{
			
			if(sailState < SailUpState) 
			{
				sailState = Mathf.Clamp(sailState+adjustspeed, 0, SailUpState);
			}
			
			if(sailState > SailUpState)
			{
				sailState = Mathf.Clamp(sailState-adjustspeed, SailUpState, SailEndState);
			}
			rend.enabled = true;
		
		} else {
			if(sailState < SailUpState)
			{
				sailState = Mathf.Clamp(sailState-adjustspeed, 0, SailUpState);
			}
			
			if(sailState >= SailUpState && sailState < SailEndState) 
			{
				sailState = Mathf.Clamp(sailState+adjustspeed, SailUpState, SailEndState);
			}
			
			// Reaching either end hides the renderer and resets to 0, so the next raise starts
			// from the bottom.
			if(Mathf.Approximately (sailState, SailEndState) || Mathf.Approximately(sailState, 0))
			{
				rend.enabled = false;
				sailState = 0;
			}


		}
		
		if(rend.enabled)
		{
			SetMorph(sailState);
		}
	}
}
