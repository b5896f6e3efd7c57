/*
 * Moves a LineRenderer's points between vertFrom and vertTo according to whether this line's bit
 * is set in the mask passed to Sail. It eases at forwardMorphSpeed per second and also runs in the
 * editor.
 */
using UnityEngine;



[ExecuteInEditMode]
public class StarLineMorph : reciever_Sail   {
	public Vector3[] vertTo;
	public Vector3[] vertFrom;
	public LineRenderer lineTarget;
	
	protected byte sailID = 1;
	public int alternateSailID;
	
	public float forwardMorphSpeed=1;

	protected float forward;

	private bool bForwardPosition;
	protected float m_forward = -1;

	void Start ()
	{
		sailID = 2;
		if (alternateSailID > 0){
			sailID = (byte)alternateSailID;
		}
	
	}
	
	public override void Sail(byte sails){
		// Any shared bit counts, so with sailID 2 a mask of 6 moves the line toward vertTo.
		if ((sails & sailID)>0){
			bForwardPosition = false;
		}
		else{
			bForwardPosition = true;
		}
	}

	
	void Update(){
	
		if (bForwardPosition) {
			forward = Mathf.Clamp01 (forward - Time.deltaTime * forwardMorphSpeed);
		} else {
			forward = Mathf.Clamp01 (forward + Time.deltaTime * forwardMorphSpeed);
		}		
		
		// m_forward starts at -1, so the points are written on the first frame. The loop follows
		// vertFrom, so vertTo and the line's position count must be at least as long.
		if(!Mathf.Approximately(forward,m_forward)){
			for(int i =0; i < vertFrom.Length;i++){
				lineTarget.SetPosition(i,Vector3.Lerp(vertFrom[i],vertTo[i],forward));
			}
			m_forward = forward;
		}
		
	}
}
