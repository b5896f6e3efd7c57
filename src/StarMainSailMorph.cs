/*
 * Positions a mainsail by morphing along two parallel mesh paths, back and forward. Each frame it
 * derives a target sailPos from the wind angle and eases sailState toward it at MorphSpeed. It
 * then blends the back and forward meshes at that index by the forward weight, which goes toward 0
 * while Up and toward 1 otherwise. GetSailPos exposes sailState as a 0 to 1 fraction.
 */
using UnityEngine;



public class StarMainSailMorph : SailMorphBase   {
	public int[] morphPathBack;
	public int[] morphPathForward;
	
	public float forward;
	protected float m_forward;

	
	private float sailPosMultiplier;
	
	public float overrideAngle;
	
	private float sailPos=3;
	private float sailState=3;
	
	public float forwardMorphSpeed=1;
	
	
	public float posLim = 0.9f;
	public float forwardPosLim =0.9f;
	public float backPosLim=0.4f;


	public override float GetSailPos(){
		return sailState/(morphPathBack.Length -1);		
	}

	protected override void PromptedAwake ()
	{
		sailID = 2;
		if (alternateSailID > 0){
			sailID = (byte)alternateSailID;
		}
		// Half the path span: with seven path entries it is 3, so setSailPos maps -1, 0 and 1 to
		// sailPos 0, 3 and 6.
		sailPosMultiplier = (morphPathBack.Length -1)/2f;
	}
	private void setSailPos (float pos)
	{
		fsailPos = Mathf.Clamp (pos, -1f, 1f);
		sailPos = sailPosMultiplier + fsailPos * sailPosMultiplier;
	}
	private void SetMorph (float t)
	{
		int index = Mathf.FloorToInt (t);
		// Clamping to Length - 2 keeps index + 1 valid. morphPathForward is indexed the same way,
		// so it needs at least as many entries.
		index = Mathf.Clamp (index, 0,morphPathBack.Length- 2);
		float interp = t - index;
		interp = Mathf.Clamp (t - index, 0f, 1f);
		SetStarComplexMorph (index, index + 1, interp,forward);
	}
	
	
	protected void SetStarComplexMorph (int srcIndex, int dstIndex, float fraction, float forward)
	{
		// Skips the rebuild when the same index pair, fraction and forward weight were last
		// applied.
		if (m_SrcMesh == srcIndex && m_DstMesh == dstIndex && Mathf.Approximately (m_Weight, fraction) && Mathf.Approximately( m_forward,forward)) {
			return;
		}
		for (int i=0; i<vdst.Length; i++) {

			// The same index picks a mesh from each path. Each pair is blended by fraction, then
			// the back and forward results are blended by forward.
			vdst[i] = Vector3.Lerp(Vector3.Lerp(meshesData[morphPathBack[srcIndex]].vertices[i], meshesData[morphPathBack[dstIndex]].vertices[i],fraction), 
			                       Vector3.Lerp(meshesData[morphPathForward[srcIndex]].vertices[i], meshesData[morphPathForward[dstIndex]].vertices[i],fraction),
			                       forward);
			
			ndst[i] = Vector3.Lerp(	Vector3.Lerp(meshesData[morphPathBack[srcIndex]].normals[i], meshesData[morphPathBack[dstIndex]].normals[i], fraction),
			                       Vector3.Lerp(meshesData[morphPathForward[srcIndex]].normals[i], meshesData[morphPathForward[dstIndex]].normals[i],fraction),
			                       forward);
		}
		m_Mesh.vertices = vdst;
		m_Mesh.normals = ndst;
		m_Mesh.RecalculateBounds();
		
		m_SrcMesh = srcIndex;
		m_DstMesh = dstIndex;
		m_Weight = fraction;
		m_forward = forward;
		
	}
	
	public override void setSailUp ()
	{
		Up = true;
	}
	public override void setSailDown ()
	{
		Up = false;
	}
	
	
	private void Update(){

		float sailangle = overrideAngle;
		if (!manualOveride && yachtRaceLink != null){

			sailangle = yachtRaceLink.getAngleToWind(baseTransformLink.eulerAngles.y);

		}

		
		if (Up)
		{
			forward = Mathf.Clamp01 (forward - Time.deltaTime * forwardMorphSpeed);
		}
		else{
			forward = Mathf.Clamp01(forward + Time.deltaTime * forwardMorphSpeed);
		}
		
		// Overwritten every frame; with the default limits it settles at 0.4 while Up and 0.9
		// otherwise.
		posLim = Mathf.Lerp(backPosLim, forwardPosLim, forward);
		
		if (Up) {

			if (sailangle < 90){
				setSailPos(-posLim);
			}
			else if(sailangle > 270){
				setSailPos (posLim);
			}
			else{
				// Between 90 and 270 the target runs linearly from -1 to 1. So 180 gives 0, and
				// 135 gives -0.5, which a 0.4 limit clamps to -0.4.
				setSailPos(Mathf.Clamp(1f -2f*(270f-sailangle)/180f,-posLim,posLim));
			}
		}
		else {
			// With the sail down it only picks a side, at the full limit.
			if (sailangle <180){
				setSailPos(-posLim);
				
				
			}
			else{
				setSailPos(posLim);
				
			}
			
		}
			
		float stateadd = Time.deltaTime * MorphSpeed;
		
		
		// sailState moves toward sailPos by at most stateadd per frame and stops on it without
		// overshooting.
		if (sailState < sailPos) {
			sailState = Mathf.Clamp (sailState + stateadd, 0f, sailPos);
		}
		if (sailState > sailPos){
			sailState =  Mathf.Clamp (sailState - stateadd, sailPos, m_Meshes.Length -1);
			
		}		
		
		// The morph is recomputed only while the renderer is shown.
		if (GetComponent<Renderer>().enabled){
			SetMorph(sailState);
			
		}
			
	}
	

}
