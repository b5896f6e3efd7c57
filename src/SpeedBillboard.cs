/*
 * Label showing its SpeedStretchArrow's boat speed to one decimal, placed near the arrow's tail
 * and faded in or out with the arrow's display and inhibit flags; it destroys itself once the
 * arrow is gone.
 */
using UnityEngine;

public class SpeedBillboard : UI_Label {

	public SpeedUnit unit;
	public UI_freeLabelBase sta;

	public void setAlpha(float newAlpha) {
		ourGroup.alpha = newAlpha;
	}

	override protected void trackTarget(Transform thisTarget) {
		// The offset is arrowLength minus 5 back along forward, times 0.85 of scale: length 30 and
		// scale 2 put the label 42.5 units behind.
		gameObject.transform.position = UI_Math.WorldToGUI(thisTarget.position + thisTarget.forward * (-((SpeedStretchArrow)sta).arrowLength + 5) * (((SpeedStretchArrow)sta).scale * 0.85f), out bIsVisible, out depth);
	}
	
	override protected void trackStats() {
		if(name != null)
		{
			if(((SpeedStretchArrow)sta).GetBoatSpeed(unit).ToString("f1") != name.text) {
				name.text = ((SpeedStretchArrow)sta).GetBoatSpeed(unit).ToString("f1");
			}
		}
	}

	void LateUpdate() {
		if(sta) {
			if(alpha > 0) {
				trackStats();
				if(target) trackTarget (target);
			}
		} else {
			Destroy(gameObject);
			return;
		}

		if(sta.display && !sta.inhibit) {
			// alpha moves by deltaTime, so a full fade takes one second.
			alpha = Mathf.Clamp01(alpha + Time.deltaTime);	
		} else {
			alpha = Mathf.Clamp01(alpha - Time.deltaTime);	
		}
		setAlpha(alpha);

	}

}
