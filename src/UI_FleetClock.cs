/*
 * Drives a race clock display from the inherited fade value and clock text each frame, in one of
 * three styles chosen by clockOutMethod. Start caches the backing colour, the logo position and
 * the label colour, along with transparent copies, so later frames can interpolate toward them.
 * LateUpdate then does one of three things: it sets a canvas group's alpha, or it collapses the
 * backing and slides the logo, or it cross-fades the label between the clock text and the race's
 * elapsed time.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_FleetClock : FleetClock {

	public enClockOut clockOutMethod = enClockOut.Fade;

	public bool bTimeDisplay;

	public Text clockLabel;
	public Image clockLogo;
	public Image clockBacking;

	public CanvasGroup panelController;

	Color backingBaseColor, backingClearColor;
	Vector3 logoBasePosition;

	float priorFade = -1;

	Color clockLabelColor = Color.white, clockLabelClear = Color.clear;

	public float logoClosedOffset = -10;

	// Use this for initialization
	void Start () {
		if (clockBacking)
		{
			backingBaseColor = clockBacking.color;
			backingClearColor = new Color(backingBaseColor[0], backingBaseColor[1], backingBaseColor[2], 0);
		}
		if (clockLogo)
		{
			logoBasePosition = clockLogo.transform.localPosition;
		}
		if (clockLabel)
		{
			clockLabelColor = clockLabel.color;
			clockLabelClear = new Color(clockLabelColor[0], clockLabelColor[1], clockLabelColor[2], 0);
		}
	}
	
	void LateUpdate () {

		if (clockOutMethod == enClockOut.Fade)
		{
			if (panelController)
			{
				panelController.alpha = fade;
			}
		}
		else if (clockOutMethod == enClockOut.Collapse)
		{
			// With fade/fadeMax at 0.9, the label amount is (0.9-0.66)*3 = 0.72 and the collapse
			// amount is 1.35, clamped to 1. So the label fades while the ratio falls through its
			// top third, and the backing collapses only below about 0.667.
			float fadeLabelAmt = Mathf.Clamp01((fade/fadeMax - 0.66f)*3);	
			float collapseAmt = Mathf.Clamp01((fade/fadeMax)*3/2);

			clockLabel.color = Color.Lerp(clockLabelClear, clockLabelColor, fadeLabelAmt);

			if (clockBacking)
			{
				// The scale lerps from (0,1,0) up to one, so a collapsed backing keeps its height
				// and loses its width.
				clockBacking.transform.localScale = Vector3.Lerp(Vector3.up, Vector3.one, collapseAmt);
			}
			if (clockLogo)
			{
				clockLogo.transform.localPosition =  logoBasePosition + Vector3.right * logoClosedOffset * (1-collapseAmt);
			}
		}
		else if (clockOutMethod == enClockOut.MainTime)
		{
			if (clockLabel)
			{
				// The value |1-2·fade| is 1 at fade 0 and at fade 1, and 0 at fade 0.5, so the
				// label is fully transparent at the point where the text below switches source.
				clockLabel.color = Color.Lerp(clockLabelClear, clockLabelColor, Mathf.Abs((1-fade*2)));
				if (fade>0.5f)
				{
					clockLabel.text = clockText;
				}
				else
				{
					clockLabel.text = StateController.Instance.getActiveYachtRace().ElapsedTimeStr;
				}
			}
		}

		if ((clockOutMethod == enClockOut.Collapse || clockOutMethod == enClockOut.Fade) && clockLabel)
		{
			clockLabel.text = clockText;
		}
	}

	public enum enClockOut
	{
		Fade,
		Collapse,
		MainTime
	}
}
