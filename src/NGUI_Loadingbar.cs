/*
 * Eases a progress bar toward a target. Callers set fill, and Update lerps actualFill toward it
 * and rescales the fill sprite. The panel fades out once the value has settled for holdTime
 * seconds. hardSet jumps straight to a value and can start the bar hidden. setFillBar forces the
 * panel visible, so each redraw cancels a pending fade.
 */
using UnityEngine;

public class NGUI_Loadingbar : MonoBehaviour {
	
	public UISprite background;
	public UISprite fillbar;
	public UILabel loadingText;

	private float mFill;
	
	public float fill { get { return mFill; } set { mFill = value; } }

	public float    lerpSpeed   = 2f;
    
 	private float   actualFill;
    private float   lastSetTime;
    public float     holdTime    = 0.5f;
    public bool    bHideWhenFull = true;
    
    private bool    bFadeOut = false;
    
    UIPanel         ourPanel;
    	
	void Start ()
	{
	    setFillBar(actualFill);
	}
	
	void Awake ()
	{
	    ourPanel = gameObject.GetComponent<UIPanel>();
	}
	
	void Update ()
	{
	    // The fade starts only once the bar is within 0.001 of its target and no eased step has
	    // happened for holdTime seconds.
	    if(Time.time - lastSetTime > holdTime && Mathf.Abs(mFill - actualFill) < 0.001f)
	        bFadeOut = true;

	    if(lerpSpeed == 0)
	    {
	        if(Mathf.Abs(mFill - actualFill) > 0.001f)
	        {
	            actualFill = mFill;
			    setFillBar(actualFill);
			}
	    }
	    else if(Mathf.Abs(mFill - actualFill) > 0.001f)
	    {
	        // Lerp only approaches the target, so the 0.001 threshold is what stops the per-frame
	        // redraws.
	        actualFill = Mathf.Lerp(actualFill, mFill, Time.deltaTime * lerpSpeed);
		    setFillBar(actualFill);
		    lastSetTime = Time.time;
		    bFadeOut = false;
		}
		
		ourPanel.alpha = Mathf.Lerp(ourPanel.alpha, (bFadeOut ? 0 : 1), Time.deltaTime*4f);
	}
	
	public void hardSet(float value, bool bFadeState)
	{
		mFill = value;
	    actualFill = value;
	    setFillBar(value);
	    
		if(bFadeState == true)
			lastSetTime = Time.time - holdTime;
		
	    // This must come after setFillBar, which clears bFadeOut.
	    bFadeOut = bFadeState;
	}

	void setFillBar(float value)
	{
		Vector3	newScale = background.transform.localScale;
		
		// The fill is a fraction of the background's x scale. For example, a background scale of
		// 200 with a value of 0.5 gives 100.
		newScale.x *= value;
		
		fillbar.transform.localScale = newScale;
		
		ourPanel.alpha = 1;
		bFadeOut = false;
	}
}
