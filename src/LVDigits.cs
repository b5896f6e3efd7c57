/*
 * Turns a time in seconds into an array of digit textures for a clock readout. GetDigit looks up
 * one texture from an eleven-entry array, and the two clock methods split the absolute time into
 * two-digit groups, placing entry 10 between groups.
 */
using UnityEngine;

public class LVDigits : MonoBehaviour {
	public Texture2D[] digits;

	public Texture2D GetDigit(int digit) 
	{
		// Any array that does not hold exactly eleven textures makes every lookup return null, so
		// each slot of the clock arrays becomes null.
		if(digits.Length != 11)
		{
			Debug.Log("missing digits");
			return null;
		}
		if(digit >= 0 && digit < 11) 
			return digits[digit];
		else
			return null;
	}
	
	public Texture2D[] ClockText(float time) 
	{
		float t = time;
		if(time < 0) t = -time;
		// Minutes are counted within the hour, so hours drop out: 3725 seconds leaves 125, giving
		// 2 minutes and 5 seconds, shown as 02 and 05.
		int m = Mathf.FloorToInt(t % 3600 / 60);
		int s = Mathf.FloorToInt(t % 3600 % 60);
    	int[] d =	new int[4] {m/10, m%10, s/10, s%10};
		return	new Texture2D[] {	GetDigit(d[0]),	GetDigit(d[1]), GetDigit(10), 
									GetDigit(d[2]),	GetDigit(d[3])};
	}
	
	public Texture2D[] ClockTextMS(float time) 
	{
		float t = time;
		if(time < 0) t = -time;
		int m = Mathf.FloorToInt(t % 3600 / 60);
		int s = Mathf.FloorToInt(t % 3600 % 60);
		// Hundredths come from the fractional part: 12.345 becomes 1234.5, and 1234.5 % 100 floors
		// to 34.
		int ms = Mathf.FloorToInt(((t*100) % 100));
    	int[] d =	new int[] {m/10, m%10, s/10, s%10, ms/10, ms%10};
		return	new Texture2D[] {	GetDigit(d[0]),	GetDigit(d[1]), GetDigit(10), 
									GetDigit(d[2]),	GetDigit(d[3]), GetDigit(10), 
									GetDigit(d[4]),	GetDigit(d[5])};
	}
}
