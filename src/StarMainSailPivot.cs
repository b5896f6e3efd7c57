/*
 * Rotates a mainsail pivot. Yaw follows cloneParent's sail position, and pitch eases between the
 * start angle and an offset according to whether the mask passed to Sail includes this sail's bit.
 */
using UnityEngine;


public class StarMainSailPivot : reciever_Sail   {
	public bool bForwardPosition;
	protected byte sailID = 1;
	
	public bool manualOveride=false;

	public int alternateSailID;
	private Vector3 startEuler;

	public float forwardOffset;
	public float forwardMorphSpeed=1;
	
	
	public SailBlend_Base cloneParent;
	
	private float sailOffset;
	public float sailMaxRotation = 170f;
	
	public float forward;
	
	void Awake(){
	
		startEuler = gameObject.transform.localEulerAngles;

		sailID = 2;
		if (alternateSailID > 0){
			sailID = (byte)alternateSailID;
		}
		
	}
	
	
	void Update(){
		

		if (cloneParent){
			
			// With the default sailMaxRotation, GetSailPos values 0, 0.5 and 1 map to -170, 0 and
			// 170 degrees.
			sailOffset = Mathf.Lerp(-sailMaxRotation, sailMaxRotation, cloneParent.GetSailPos());
			
		}
		
		if (bForwardPosition) {
			forward = Mathf.Clamp01 (forward - Time.deltaTime * forwardMorphSpeed);
		} else {
			forward = Mathf.Clamp01 (forward + Time.deltaTime * forwardMorphSpeed);
		}
				
		
		// Forward 0 gives the start pitch plus forwardOffset and forward 1 gives the start pitch.
		// Yaw is relative to the angles captured in Awake.
		gameObject.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(startEuler[0]+forwardOffset,startEuler[0],forward),startEuler[1] + sailOffset,startEuler[2]);
	
	}

	public override void Sail(byte sails){
		// With manualOveride set, the mask is ignored and bForwardPosition keeps its current
		// value.
		if (manualOveride){
			
		}
		else{
			
			if ((sails & sailID)>0){
				bForwardPosition = false;
			}
			else{
				bForwardPosition = true;
			}
		}
	}
}
