/*
 * Opens the box over a third of a second. The first half of factor grows the backing image to
 * openWidth, and the second half activates the content and fades it in.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BoxReveal : MonoBehaviour {

	public bool bOpen;
	
	public Vector2 closedWidth = new Vector2(32, 32);
	public Vector2 openWidth = new Vector2(32, 32);

	public Image backingImage;
	public CanvasGroup fadeGroup;

	float factor;
	float mFactor = 1f;
	void Update () {
		factor = Mathf.MoveTowards(factor, bOpen? 1 : 0, Time.deltaTime * 3f);

		// mFactor starts at 1, so the closed layout is applied on the first frame.
		if (factor != mFactor)
		{
			backingImage.rectTransform.sizeDelta = Vector2.Lerp(closedWidth, openWidth, Mathf.Clamp01(factor * 2f));
			fadeGroup.gameObject.SetActive(Mathf.Clamp01(factor * 2f - 1) > 0f);
			fadeGroup.alpha = Mathf.Clamp01(factor * 2f - 1);
			mFactor = factor;
		}

	}
	
	public void setState (bool bState) {
		bOpen = bState;
	}
}
