using UnityEngine;

/// <summary>
/// Jib sail morph: a hoist path (morphPathUp) blends into a left/right swing path
/// (morphPathLeftRight) once the sail is fully up.
/// </summary>
public class JibSailMorph : SailMorphBase {
	private bool Left = true;					//	true for port (should this be port/starboard?)
	
	public float angle;
	private float sailHeight;
	
	public float MaxSailAngle;
	private float sailAngle;				//	current angle of sail
	private float sailSwing = 0.5f;			//	current swing meter of sail
	
	public bool swingSail = true;
	
	public int[] morphPathUp;				//	morph path for sail going up/down
	public int[] morphPathLeftRight;		//	morph path for sail going left/right
	
	private Transform baseJibTrans;			//	the object that rotates the sail horizontally
	protected float m_Weight2 = -1;			//	morph the top of the sail (TRINARY SAIL SPECIFIC)
	
	protected override void PromptedAwake() {
		sailID = 2;
		rend.enabled = true;
		// Starts fully hoisted; sailHeight runs 0..morphPathUp.Length, one unit per mesh step on
		// the hoist path.
		sailHeight = (float) morphPathUp.Length;
		baseJibTrans = transform.parent;
	}
	
	private void setSailLeft() {			//	boom on port, sail to starboard
		Left = true;
	}
	
	private void setSailRight() {
		Left = false;
	}
	
	private void SetTriComplexMorph(int srcIndex, int dstIndex, float fracLR, float fracUp) 	//	triple a @ compromise sail morph
	{
		// Skips rebuilding the mesh when nothing changed since the last call.
		if(m_SrcMesh == srcIndex && m_DstMesh == dstIndex && Mathf.Approximately(m_Weight, fracLR) && Mathf.Approximately(m_Weight2, fracUp)) return;
		for(int i = 0; i < vdst.Length; ++i)
		{
			vdst[i] = Vector3.Lerp(meshesData[srcIndex].vertices[i], meshesData[dstIndex].vertices[i], fracLR);
			// fracUp 0 gives the last hoist mesh, 1 gives the swing blend, so the swing only shows
			// in full once the hoist is past its last step.
			vdst[i] = Vector3.Lerp(meshesData[morphPathUp[morphPathUp.Length-1]].vertices[i], vdst[i], fracUp);
			ndst[i] = Vector3.Lerp(meshesData[srcIndex].normals[i], meshesData[dstIndex].normals[i], fracLR);
			ndst[i] = Vector3.Lerp(meshesData[morphPathUp[morphPathUp.Length-1]].normals[i], ndst[i], fracUp);
		}
		
		m_Mesh.vertices = vdst;
		m_Mesh.normals = ndst;
		m_Mesh.RecalculateBounds();
		m_SrcMesh = srcIndex;
		m_DstMesh = dstIndex;
		m_Weight = fracLR;
		m_Weight2 = fracUp;
		
	}
	
	/// <summary>
	/// Below morphPathUp.Length-1 only the hoist path is used; above it the extra fraction (at most
	/// 1) fades in the swing pose.
	/// </summary>
	private void SetMorph() {				//	this is a trinary sail transition, must be arranged so upVal hits 0 before leftRightVal hits shit
		if(sailHeight < morphPathUp.Length - 1) {
			int i = Mathf.FloorToInt( Mathf.Clamp(sailHeight, 0, morphPathUp.Length - 2) );
			float t = Mathf.Clamp(sailHeight - i, 0.0f, 1.0f);
			SetComplexMorph(morphPathUp[i], morphPathUp[i+1], t);
		}
		else {
			int i = Mathf.FloorToInt( Mathf.Clamp(sailSwing, 0, morphPathLeftRight.Length - 2) );
			float t = Mathf.Clamp(sailSwing - i, 0.0f, 1.0f);
			// With 4 hoist meshes and sailHeight 3.5, v is 0.5, a half blend between hoisted and
			// swung.
			float v = Mathf.Clamp(sailHeight - (morphPathUp.Length-1), 0,1);
			SetTriComplexMorph(morphPathLeftRight[i], morphPathLeftRight[i+1], t, v);
		}
	}
	
	private void SetRotate() {
		// localEulerAngles gives 0..360; mapping to -180..180 lets it be compared with the signed
		// sailAngle.
		float shortAngle = baseJibTrans.localEulerAngles.y;
		if(shortAngle > 180) 
			shortAngle -= 360;
		// Turns at 20 degrees per second toward sailAngle, clamped so it never passes the target.
		if(shortAngle < sailAngle)
			baseJibTrans.Rotate(Vector3.up, Mathf.Clamp(20f*Time.deltaTime, 0, sailAngle - shortAngle) );
		else
			baseJibTrans.Rotate(Vector3.up, Mathf.Clamp(-20f*Time.deltaTime, sailAngle - shortAngle, 0) );
	}
	
	public void DirectMorph() 	//	jump to sail morph state without transition.
	{
		if(Up)
			sailHeight = morphPathUp.Length;
		else
			sailHeight = 0;
		if(Left)
			sailSwing = 0;
		else
			sailSwing = morphPathLeftRight.Length-1;
	}
	
	private void Update() {
		if(yachtRaceLink) angle = yachtRaceLink.getAngleToWind(baseTransformLink.eulerAngles.y);
		
		if(manualOveride && Input.GetKeyDown("j")) Up = !Up;
		float hMS = Time.deltaTime * HoistMorphSpeed;	//	Hoist morph speed
		float rMS = Time.deltaTime * MorphSpeed;
		
		// Exactly 180 leaves the side unchanged.
		if(angle > 180) 	setSailLeft();		//	these should be reversed on the main sail. this is a simple fix
		else if (angle < 180) setSailRight();
		
		// Angle 180 gives 0; 90 gives MaxSailAngle/2; 0 and 360 reach the limits.
		sailAngle = Mathf.Clamp( -MaxSailAngle * (angle - 180) / 180, -MaxSailAngle, MaxSailAngle);
		
		if(Up) {
			// The lower bound of 1 jumps a lowered sail straight to the first hoist step.
			sailHeight = Mathf.Clamp( sailHeight + hMS, 1.0f, morphPathUp.Length);
			GetComponent<Renderer>().enabled = true;
		}
		else {
			sailHeight = Mathf.Clamp( sailHeight - hMS, 0.0f, morphPathUp.Length);
		}
		// The renderer is hidden only once the sail is fully lowered.
		if(Mathf.Approximately(sailHeight, 0)) {
			GetComponent<Renderer>().enabled = false;
		}
		
		if(swingSail) {		//	swing sail out
			if(Left)
				sailSwing = Mathf.Clamp(sailSwing - rMS, 0, morphPathLeftRight.Length-1);
			else
				sailSwing = Mathf.Clamp(sailSwing + rMS, 0, morphPathLeftRight.Length-1);
			SetRotate();
		}
		SetMorph();
	}

}
