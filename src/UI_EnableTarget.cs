/*
 * Shows, hides or flips a target. It uses the CanvasGroup's alpha when one is set and the target's
 * active state otherwise.
 */
using UnityEngine;

public class UI_EnableTarget : MonoBehaviour {
	
	public GameObject target;

	public CanvasGroup ourCanvasGroup;
	
	public void enableTarget()
	{
		if (ourCanvasGroup) {
			ourCanvasGroup.alpha = 1f;
		} else {
			target.SetActive(true);
		}
	}
	
	public void disableTarget()
	{
		if (ourCanvasGroup) {
			ourCanvasGroup.alpha = 0f;
		} else {
			target.SetActive(false);
		}
	}
	
	public void toggleTarget()
	{
		if (ourCanvasGroup) {
			// This swaps 0 and 1; a partial alpha of 0.3 becomes 0.7.
			ourCanvasGroup.alpha = 1f - ourCanvasGroup.alpha;
		} else {
			target.SetActive(!target.activeSelf);
		}
	}
}
