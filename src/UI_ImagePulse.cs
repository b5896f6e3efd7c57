using UnityEngine;
using UnityEngine.UI;

public class UI_ImagePulse : MonoBehaviour {

	public Image ourImage;
	public Color imageColor, imageClear;
	public float pulseRate = 3f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The sine is mapped into 0..1, so the colour swings between imageClear and imageColor.
		// One cycle takes 2π/pulseRate seconds, about 2.1 s at the default 3.
		ourImage.color = Color.Lerp(imageClear, imageColor, Mathf.Sin(Time.time * pulseRate) * 0.5f + 0.5f);
	}
}
