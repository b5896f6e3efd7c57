/*
 * Applies the heel angle as a local Z rotation and ignores pitch; yachtFoil does nothing here.
 */
using UnityEngine;



public class YachtAttitude : MonoBehaviour
{
	public bool show;
	public virtual void yachtRotations(float heelAngle, float pitchAngle){
		if(show)Debug.Log (heelAngle);
		transform.localEulerAngles=new Vector3(0,0,heelAngle);		
	}
	public virtual void yachtFoil(float offset){}
}
