/*
 * Shows the inherited clock fade and clockText with NGUI widgets on each LateUpdate. In Fade mode
 * fade drives the panel alpha. In Collapse mode the backing shrinks sideways and the label fades
 * in stages. Start must record the backing's full scale before collapsing begins.
 */
using UnityEngine;

public class NGUI_FleetClock : FleetClock
{
		public UILabel	clockLabel;
		public UIWidget	clockLogo;
		public UIWidget	clockBacking;
	
	public enClockOut	clockOutMethod = enClockOut.Fade;
	public enum			enClockOut {Fade, Collapse};

	public UIPanel	panelController;
	private	float	priorFade = -1;
	
	private Vector3	backingBaseScale = Vector3.one;
	private Vector3 backingCollapsedScale = Vector3.one;
	
	void Start()
	{
	    backingBaseScale = clockBacking.transform.localScale;
        backingCollapsedScale = new Vector3(0.001f, backingBaseScale.y, backingBaseScale.z);
    }
    	
	void LateUpdate()
	{
		
		if(clockOutMethod == enClockOut.Fade)
		{
			if(panelController)
				panelController.alpha = fade;
		}
		else if (clockOutMethod == enClockOut.Collapse)
		{
		    Vector3[] corners = NGUIMath.CalculateWidgetCorners(clockBacking);
		    
			// With r = fade/fadeMax, the backing reaches full width at r = 2/3 (topValue = r·1.5),
			// while the label only starts to appear above r = 0.66. At r = 0.83, subvalue ≈ 0.51,
			// so the backing opens first and the text follows.
			float	subvalue = Mathf.Clamp01(((fade / fadeMax) - 0.66f) * 3f);
			float	topValue = Mathf.Clamp01((fade / fadeMax) * (3f / 2f));
			
			clockLabel.color = Color.Lerp(Color.clear, Color.white, subvalue);
			clockBacking.transform.localScale = Vector3.Lerp(backingCollapsedScale, backingBaseScale, topValue);
			clockBacking.enabled = (Mathf.Approximately(topValue, 0f) == true) ? false : true;
			// The corners are read before this frame's rescale, so the logo follows the backing's
			// previous corner position.
			clockLogo.transform.position = corners[0];
		}
	    
	    if(clockLabel)
		    clockLabel.text = clockText;
	}
	
}
