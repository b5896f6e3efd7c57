/*
 * Fades a renderer's material alpha in and out. Display and DisplayQuick set the wanted
 * visibility, inhibit forces it toward hidden, and Update moves alpha toward that target by
 * fadeScale per second, capped at fadeMax. Start zeroes alpha on the shared material, so every
 * renderer sharing that material starts transparent.
 */
using UnityEngine;

public class Fader : MonoBehaviour {
	
	public bool display = false;
	public bool inhibit = false;

	private float fadeMax = 1.0f;

	private Material mat;
    private Renderer rend;

	private float fade;
	private float fadeScale = 1.0f;
	
	private Color colour;
	private float fadeAmt;

	public void setColor (Color toThis) {
		colour.r = toThis.r;
		colour.g = toThis.g;
		colour.b = toThis.b;
	}

    void Awake () {
		rend = GetComponent<Renderer>();
    }

	public bool isRendering () {
		return rend.enabled;
	}

	public void setFadeScale (float s) {
		fadeScale = s;
	}

	/// <summary>
	/// Showing enables the renderer at once, but hiding leaves it on so Update can fade alpha to 0
	/// before disabling it.
	/// </summary>
	public void Display (bool b) {
		if (b) rend.enabled = true;
		display = b;
	}

	public void DisplayQuick (bool b) {
		rend.enabled = b;
		display = b;
	}

	public void inhibitOn (bool b) {
		inhibit = b;
	}

	public void setMaxFade (float maxf) {
		fadeMax = maxf;
	}

    void Start () {
		mat = rend.sharedMaterial;
		colour = mat.color;
		colour.a = 0;
		mat.color = colour;
	}

    void Update () {
		// With fadeScale 1, a fade from 0 to 1 takes about one second at any frame rate.
		fadeAmt = fadeScale * Time.deltaTime;
		
		if (!mat) return;
		if (mat.HasProperty("_Color")) {
			if (display && !inhibit) {
				if (colour.a < 1.0f) {
					fade = Mathf.Clamp(fade+fadeAmt, 0.0f, fadeMax);
					colour.a = fade;
					mat.color = colour;
				}
			} else {
				if (colour.a > 0) {
					fade = Mathf.Clamp(fade-fadeAmt, 0.0f, fadeMax);
					colour.a = fade;
					mat.color = colour;
				} else if (!display && rend.enabled) {
					rend.enabled = false;
				}
			}
		}
    }
}
