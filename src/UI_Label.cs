/*
 * Screen-space label that follows a world transform and eases its canvas group toward shown or
 * hidden. Start must cache the CanvasGroup before the first LateUpdate, because the fade writes to
 * it every frame. Subclasses override tracking, setup and fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Label : MonoBehaviour {
	
	public Transform target;
	public Text name;
	protected float alpha;
	protected CanvasGroup ourGroup;
	
	protected float depth;
	protected bool bIsVisible = true;
	
	protected bool bLabelOn = true;

	public bool labelOn
	{
		get
		{
			return bLabelOn;
		}

		set
		{
			bLabelOn = value;
		}
	}

	// Use this for initialization
	void Start () {
		ourGroup = gameObject.GetComponent<CanvasGroup>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (target){
			trackTarget(target);
		}

		setBoatLabelFade();
	}
	
	protected virtual void trackTarget (Transform thisTarget)
	{	
		// WorldToGUI also fills bIsVisible and depth, and the subclasses read bIsVisible when
		// fading.
		gameObject.transform.position = UI_Math.WorldToGUI(thisTarget.position, out bIsVisible, out depth);
	}

	protected virtual void trackPosition (Vector3 thisPosition)
	{
		gameObject.transform.position = UI_Math.WorldToGUI(thisPosition, out bIsVisible, out depth);
	}
	
	protected virtual void trackStats() {
		
	}

	public virtual void setTarget(Transform t)
	{
		target = t;
	}

	public virtual void setupLabel(string labelName, string labelDetail, Color labelColor, string labelFlag)
	{
		name.text = labelName;
	}

	public virtual void setBoatLabelFade()
	{
		// Exponential easing: each frame closes 2·deltaTime of the remaining gap. For example,
		// alpha 0.5 heading toward 1 with a deltaTime of 0.05 becomes 0.55.
		alpha = Mathf.Lerp(alpha, ((bLabelOn)? 1:0), Time.deltaTime*2);
		ourGroup.alpha = alpha;
	}
}
