/*
 * Slides the object's world position between offTarget and onTarget at a constant rate, heading
 * for onTarget while bIsOffset is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TargetToggleMove : UI_ToggleMove 
{
	public GameObject onTarget, offTarget;

	void Update () 
	{
		factor = Mathf.MoveTowards(factor,bIsOffset?1.0f:0.0f,Time.deltaTime * speed);
		gameObject.transform.position = Vector3.Lerp(offTarget.transform.position,onTarget.transform.position,factor);
	}
}
