/*
 * Morphs and swings a jib. Each frame it reads the wind angle, picks a side, moves sailSwing along
 * the left-right morph path toward that side and turns the parent transform toward a wind-derived
 * angle. Meanwhile fFractionOut eases between the normal path and the out path as Up changes.
 * SetMorph turns these values into two mesh pairs, and SetStarComplexMorph blends all four into
 * the shared vertex and normal buffers.
 */
using UnityEngine;


public class StarJibSailMorph : SailMorphBase   {
	private float sailHeight;

	public float angle;
	public float MaxSailAngle;
	private float sailAngle;

	public int[] morphPathUp;
	public int[] morphPathLeftRight;
	public int[] morphPathOutLeft;
	public int[] morphPathOutRight;
	public int[] morphPathOutLeftRight;
	
	private Transform baseJibTrans;
	/// <summary>
	/// At 0 only the morphPathLeftRight meshes are used and at 1 only the morphPathOutLeftRight
	/// meshes; hoisting drives it toward 0.
	/// </summary>
	public float fFractionOut;
	private bool Left = true;
	
	/// <summary>
	/// Fractional position along morphPathLeftRight, from 0 at the left end to Length - 1 at the
	/// right end.
	/// </summary>
	public float sailSwing = 0.5f;
	
	public bool swingSail=true;
	public Vector2 sailRange = new Vector2(0.1f,0.6f);
	
	
	
	/// <summary>
	/// Weight between the two mesh pairs last applied; it starts at -1 so the first cache
	/// comparison never matches.
	/// </summary>
	protected float m_Weight2 = -1;
	protected override void PromptedAwake (){
		sailID = 2;
		rend.enabled = true;
		sailHeight = morphPathUp.Length;
		
		baseJibTrans = transform.parent;
	}
	private void setSailLeft(){
		Left = true;
	}
	private void setSailRight(){
		Left = false;
	}
	
	private void SetStarComplexMorph (int srcIndex, int dstIndex, int srcUpIndex, int dstUpIndex, float fracLR, float fracUpLR, float fracUp)
	{
		// At fracUp exactly 0 or 1 only one pair is blended. Otherwise both pairs are blended and
		// mixed by fracUp. There is no early return here, so the mesh is rewritten on every call.
		if (Mathf.Approximately(fracUp, 0)){
			for (int i=0; i<vdst.Length; i++) {
				vdst[i] = Vector3.Lerp(meshesData[srcIndex].vertices[i], meshesData[dstIndex].vertices[i], fracLR);
				
				ndst[i] = Vector3.Lerp(meshesData[srcIndex].normals[i], meshesData[dstIndex].normals[i], fracLR);
			}
		}
		else if (Mathf.Approximately(fracUp, 1)){
			for (int i=0; i<vdst.Length; i++) {
				vdst[i] = Vector3.Lerp(meshesData[srcUpIndex].vertices[i], meshesData[dstUpIndex].vertices[i], fracUpLR);
				ndst[i] = Vector3.Lerp(meshesData[srcUpIndex].normals[i], meshesData[dstUpIndex].normals[i], fracUpLR);
			}
		}
		else{
			for (int i=0; i<vdst.Length; i++) {

				vdst[i] = Vector3.Lerp(Vector3.Lerp(meshesData[srcIndex].vertices[i], meshesData[dstIndex].vertices[i],fracLR), 
							Vector3.Lerp(meshesData[srcUpIndex].vertices[i], meshesData[dstUpIndex].vertices[i],fracUpLR),
							fracUp);
				
				ndst[i] = Vector3.Lerp(	Vector3.Lerp(meshesData[srcIndex].normals[i], meshesData[dstIndex].normals[i],fracLR),
							Vector3.Lerp(meshesData[srcUpIndex].normals[i], meshesData[dstUpIndex].normals[i],fracUpLR),
							fracUp);
			}
		}
		m_Mesh.vertices = vdst;
		m_Mesh.normals = ndst;
		m_Mesh.RecalculateBounds();

		m_SrcMesh = srcIndex;
		m_DstMesh = dstIndex;
		m_Weight = fracLR;
		m_Weight2 = fracUp;
	}
	private void SetTriComplexMorph (int srcIndex, int dstIndex, float fracLR, float fracUp)
	{
		// Skips the rebuild when the same mesh pair and weights were last applied.
		if (m_SrcMesh == srcIndex && m_DstMesh == dstIndex && Mathf.Approximately (m_Weight, fracLR) && Mathf.Approximately (m_Weight2, fracUp)) {
			return;
		}
		
		
		for (int i=0; i<vdst.Length; i++) {
			vdst[i] = Vector3.Lerp(meshesData[srcIndex].vertices[i], meshesData[dstIndex].vertices[i], fracLR);
			// Here fracUp runs the other way: 0 gives the last mesh of morphPathUp and 1 gives the
			// left-right blend.
			vdst[i] = Vector3.Lerp(meshesData[morphPathUp[morphPathUp.Length -1]].vertices[i], vdst[i], fracUp);
			
			ndst[i] = Vector3.Lerp(meshesData[srcIndex].normals[i], meshesData[dstIndex].normals[i], fracLR);
			ndst[i] = Vector3.Lerp(meshesData[morphPathUp[morphPathUp.Length -1]].normals[i], ndst[i], fracUp);
		}
		m_Mesh.vertices = vdst;
		m_Mesh.normals = ndst;
		m_Mesh.RecalculateBounds();
		
		m_SrcMesh = srcIndex;
		m_DstMesh = dstIndex;
		m_Weight = fracLR;
		m_Weight2 = fracUp;
	}
	
	private void SetMorph ()
	{

		int index, index2;
		float interp,interp2, interpup;
		
		// sailRange.x pulls the swing toward the middle of the path. With five entries the middle
		// is 2, so sailSwing 0 with sailRange.x 0.1 gives t2 = 0.2, blending entries 0 and 1 at
		// 0.2.
		float t2 = Mathf.Lerp(sailSwing, (morphPathLeftRight.Length-1)/2f,sailRange[0]);
		index = Mathf.FloorToInt (Mathf.Clamp (t2, 0f, morphPathLeftRight.Length - 2));
		interp = Mathf.Clamp (t2 - index, 0f, 1f);
		
		
		// The out path is indexed by sailSwing directly, without the pull toward the middle.
		index2 = Mathf.FloorToInt (Mathf.Clamp (sailSwing, 0f, morphPathOutLeftRight.Length - 2));
		interp2 = Mathf.Clamp (sailSwing - index2, 0f, 1f);
		interpup = fFractionOut;
		
		SetStarComplexMorph(morphPathLeftRight[index],morphPathLeftRight[index+1],morphPathOutLeftRight[index2],morphPathOutLeftRight[index2+1],interp,interp2,interpup);
		
		
	}

	
	private void SetRotate(){
		float currentAngle = baseJibTrans.localEulerAngles.y;
		// Euler y comes back in 0 to 360, so it is shifted into -180 to 180 before being compared
		// with sailAngle.
		if (currentAngle >180) currentAngle-=360;
		if (currentAngle < sailAngle){
			// Turns at 20 degrees per second but never past the target. From -10 toward 5 in a
			// 0.02 s frame, it turns 0.4 degrees.
			baseJibTrans.Rotate(Vector3.up, Mathf.Clamp(20f*Time.deltaTime,0,sailAngle- currentAngle));
		}
		else{
			baseJibTrans.Rotate(Vector3.up, Mathf.Clamp(-20f*Time.deltaTime,sailAngle- currentAngle,0));
		}
	}
	
	private void Update(){

		if (yachtRaceLink){
			angle = yachtRaceLink.getAngleToWind(baseTransformLink.eulerAngles.y);
		}

		
		if (manualOveride){
			if (Input.GetKeyDown("j")) {
				Up = !Up;
			}
		}
		float hoistadd = Time.deltaTime * HoistMorphSpeed;
		float stateadd = Time.deltaTime * MorphSpeed;
		
		// At exactly 180 neither branch runs and the previous side is kept.
		if (angle > 180) {
			setSailLeft();							
		}
		else if (angle < 180){
			setSailRight();
		}
		
		// With MaxSailAngle 30, wind angle 270 gives -15 and 90 gives 15.
		sailAngle = Mathf.Clamp(-MaxSailAngle*(angle-180)/180,-MaxSailAngle,MaxSailAngle);
		
		if (Up) {
			
			fFractionOut = Mathf.Clamp01 (fFractionOut - hoistadd);
			
			
		}
		else{
			fFractionOut = Mathf.Clamp01 (fFractionOut + hoistadd);
		}
		if (swingSail){
			if (Left){
				sailSwing = Mathf.Clamp (sailSwing - stateadd, 0f, morphPathLeftRight.Length-1);
				
				
			}
			else{
				sailSwing = Mathf.Clamp (sailSwing + stateadd, 0f, morphPathLeftRight.Length-1);
				
			}
			SetRotate();
		
		}
		
		SetMorph();
		
		
		
	}
}
