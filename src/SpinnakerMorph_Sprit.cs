/*
 * Drives a spinnaker that needs a bowsprit. On hoist the sprit slides out first, and only then
 * does the sail morph forward through its mesh frames. On lowering the sail plays on to its end
 * frame and hides, and only then does the sprit slide back in. Both kinds of progress advance by
 * MorphSpeed each frame: bowSpritPosition for the sprit and sailState, a fractional mesh index,
 * for the sail. The S key toggles Up.
 */
using UnityEngine;



public class SpinnakerMorph_Sprit : SailMorphBase   {
	private float sailState;
	public GameObject bowSprit;

	public GameObject spritPos_In;
	public GameObject spritPos_Out;

	/// <summary>
	/// Runs from 0 at spritPos_In to 1 at spritPos_Out.
	/// </summary>
	private float bowSpritPosition;

	public int SailUpState =5;
	public int SailEndState =8;

	protected override void PromptedAwake ()
	{
		sailID = 4;
	}
	
	private void SetMorph (float t)
	{
		// The integer part of t picks a mesh pair and the fraction blends them, so t = 5.3 blends
		// meshes 5 and 6 at 0.3. Clamping the index to Length - 2 keeps index + 1 in range, so t =
		// 8 with nine meshes blends 7 and 8 at weight 1.
		int index = Mathf.FloorToInt (t);
		index = Mathf.Clamp (index, 0, m_Meshes.Length - 2);
		float interp = t - index;
		interp = Mathf.Clamp (t - index, 0f, 1f);
		SetComplexMorph (index, index + 1, interp);
		
		
	}
	private void Update(){
		if (Input.GetKeyDown("s")){
			Up = !Up;
		}
		float stateadd = Time.deltaTime * MorphSpeed;

		if (bowSprit && spritPos_In && spritPos_Out) {
			// The sprit is placed from last frame's bowSpritPosition, before that value is
			// advanced below.
			bowSprit.transform.position = Vector3.Lerp(spritPos_In.transform.position, spritPos_Out.transform.position, bowSpritPosition);
		}
    
		if (Up) {

			if (!Mathf.Approximately (bowSpritPosition, 1f)) {
				bowSpritPosition = Mathf.Clamp01 (bowSpritPosition + stateadd);
			}
			else{
				
				if (sailState < SailUpState){
					sailState = Mathf.Clamp (sailState + stateadd, 0f, SailUpState);
				}
				// Hoisting again part-way through the lowering frames winds the state back down to
				// SailUpState.
				if (sailState > SailUpState){
					sailState =  Mathf.Clamp (sailState - stateadd, SailUpState, SailEndState);
					
				}
				rend.enabled = true;
				
				
			}
		}
		else {
			if (Mathf.Approximately(sailState,0f)){
				bowSpritPosition = Mathf.Clamp01 (bowSpritPosition - stateadd);
			}
			
			if (sailState < SailUpState){
				sailState = Mathf.Clamp (sailState - stateadd, 0f, SailUpState);
			}
			// Lowering from SailUpState or above plays forward toward SailEndState rather than
			// reversing. At SailEndState or 0 the sail is hidden and reset to 0, which lets the
			// sprit retract from the next frame.
			if (sailState >= SailUpState && sailState < SailEndState){
				sailState = Mathf.Clamp (sailState + stateadd, SailUpState, SailEndState);
				
			}
			if (Mathf.Approximately(sailState,SailEndState)|| Mathf.Approximately(sailState,0f)){
				rend.enabled = false;
				sailState = 0f;
				
			}
					
		}
		if (rend.enabled){
			SetMorph(sailState);
		
	}
	}
}
