/*
 * Flashes an on or off message that then fades: trigger sets the text and full alpha, and Update
 * eases alpha toward zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ToggleButtonText : MonoBehaviour 
{
	public Text fadeableText;
	public string onMessage = "ButtonOn";
	public string offMessage = "ButtonOff";
	float fadeSpeed = 2.0f;
	float alpha = 0.0f;

	Color textCol = Color.white;
	void Start () 
	{
		if(fadeableText != null)
		{
			textCol = fadeableText.color;
		}
	}

	public void trigger(bool state)
	{
		fadeableText.text = state?onMessage:offMessage;
		alpha = 1.0f;
	}

	void Update () 
	{
		if(fadeableText != null)
		{
			alpha = Mathf.Lerp(alpha,0.0f,Time.deltaTime * fadeSpeed);
			// Alpha is scaled by 5 and clamped, so the text stays fully opaque until the eased
			// value drops below 0.2.
			fadeableText.color = new Color(textCol[0],textCol[1],textCol[2],textCol[3] * Mathf.Clamp01(alpha * 5.0f));
		}
	}
}
