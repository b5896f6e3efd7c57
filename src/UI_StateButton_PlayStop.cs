/*
 * Shows one of two images from UI_TimeControl's playback mode each frame, stop only in PLAY and
 * play otherwise, and tints each white or grey.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_StateButton_PlayStop : MonoBehaviour 
{
	public UI_TimeControl ourTimeControl;
	Color onColor = Color.white, offColor = new Color(0.5625f,0.5625f,0.5625f,1.0f);

	public Image playButton, stopButton;

	void LateUpdate () 
	{
		playButton.gameObject.SetActive(!(ourTimeControl.currentPlayBackMode == UI_TimeControl.ePlayBackMode.PLAY));
		stopButton.gameObject.SetActive(ourTimeControl.currentPlayBackMode == UI_TimeControl.ePlayBackMode.PLAY);

		// Play is white only in STOP, so in FFWD or FBWD it stays visible but grey.
		playButton.color = (ourTimeControl.currentPlayBackMode == UI_TimeControl.ePlayBackMode.STOP)? onColor : offColor;
		stopButton.color = (ourTimeControl.currentPlayBackMode == UI_TimeControl.ePlayBackMode.PLAY)? onColor : offColor;
	}
}
