using UnityEngine;
using System.Collections;

/**
	* @brief	This script provides the logic to frame the active yacht in the center 
	* of the screen when in a race
*/

public class CameraFramer : MonoBehaviour {

	private static CameraFramer instance = null;
	
	public static CameraFramer Instance
	{
		get
		{
			return instance;
		}
	}
	
	public float m_frameOffset = 0.18f;
	
	private float f_frameOffset = 0.18f;
	public float frameOffset{
		get{
			return f_frameOffset;
		}
	}
	
	void Update(){
		// Eases toward m_frameOffset while the leaderboard shows, and toward 0 otherwise, closing
		// about 2·dt of the gap each frame.
		f_frameOffset = Mathf.Lerp(f_frameOffset,StateController.Instance.bShowLeaderboard?m_frameOffset:0,Time.deltaTime*2);
	}
	
	IEnumerator  Start () {
		//scale the frame offset to compensate for aspect ratio distortion (project compiled for 16:9 but letter-boxes adjust aspect ratio)
		f_frameOffset = 3f / (4f * f_frameOffset) * Screen.width / Screen.height;
		if (instance)
		{
			// Only the first instance is kept.
			Destroy(this);
			yield break;
		}
		instance = this;
		
		yield return null;
	}
	
	public Vector4 GetMEC(){
		return Vector4.zero;
	}
	
	/// <summary>
	/// Centre and radius of the first count boats (the whole fleet when count is 0 or covers it);
	/// limits are the square around them: min x, max x, min z, max z.
	/// </summary>
	public void getListBounds(out Vector3 center, out float radius, out Vector4 limits, int count){
		center = StateController.Instance.getAverageFirst(count);
		radius = StateController.Instance.getTargetedDistance(count) / 2;
		limits = new Vector4(center.x - radius, center.x + radius, center.z - radius, center.z + radius);
	}
}
