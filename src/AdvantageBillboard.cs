/*
 * Each late update shows the stats' knots value to one decimal, follows the target on screen, and
 * fades in while displayed and not inhibited, otherwise out; it destroys itself once its stats
 * object is gone.
 */
using UnityEngine;

public class AdvantageBillboard : SpeedBillboard
{
	private AdvantageLine ourAdvantageLine;
	
	public void setAlpha(float newAlpha)
	{
		ourGroup.alpha = newAlpha;
	}
	
	override protected void trackTarget(Transform thisTarget)
	{
		gameObject.transform.position = UI_Math.WorldToGUI(thisTarget.position , out bIsVisible, out depth);
	}
	
	override protected void trackStats()
	{
		if(name != null)
		{
			if(sta.getLabel(SpeedUnit.KNOTS).ToString("f1") != name.text)
			{
				name.text = sta.getLabel(SpeedUnit.KNOTS).ToString("f1");
			}
		}
	}	
	
	void LateUpdate()
	{
		if (sta)
		{
			trackStats();
			if (target != null)
			{
				trackTarget(target);
			}
		}
		else
		{
			Destroy(gameObject);
			return;
		}
		
		
		if (sta.display && !sta.inhibit)
		{
			// Alpha moves one unit per second, so a full fade takes one second.
			alpha = Mathf.Clamp01(alpha + Time.deltaTime);
		}
		else
		{
			alpha = Mathf.Clamp01(alpha - Time.deltaTime);
		}
		setAlpha(alpha);
	}
}
