/*
 * Eases the object's local position toward the origin while bIsOffset is true and toward offset
 * while it is false; setState sets the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ToggleMove : MonoBehaviour 
{
	public enum enDisableState { ACTIVE, INACTIVE, NONE }
	public enDisableState disableState = enDisableState.NONE;
	public Vector3 offset;
	public float factor;
	public bool bIsOffset;
	public CanvasGroup ourCanvasGroup;
	public float speed = 5.0f;

	public void setState(bool state)
	{
		bIsOffset  = state;
	}

	void Update () 
	{
		// A Lerp by deltaTime*speed closes part of the gap each frame and approaches the target
		// without reaching it exactly.
		factor = Mathf.Lerp(factor,bIsOffset?0.0f:1.0f,Time.deltaTime * speed);
		gameObject.transform.localPosition = offset * factor;
	}
}
