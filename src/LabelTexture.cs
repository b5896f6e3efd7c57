/*
 * Applies a texture to a label's renderer and picks the label's width from a size code.
 */
using UnityEngine;

public class LabelTexture : MonoBehaviour {
	Transform transformLink;
	Renderer rend;
	
	/// <summary>
	/// Caches the renderer and transform in Awake, so the setters work even when other scripts call
	/// them from Start.
	/// </summary>
	void Awake() {
		rend = GetComponent<Renderer>();
		transformLink = transform;
	}
	
	public void setLabelTexture(Texture2D tex) {
		rend.material.mainTexture = tex;
	}
	
	/// <summary>
	/// Code 1 gives width 37.5, code 2 gives 45, and any other value gives 30. The y and z scale
	/// are kept.
	/// </summary>
	public void setLabelScale(int data) {
		switch(data) {
		case 1:
			transformLink.localScale = new Vector3(37.5f, transformLink.localScale.y, transformLink.localScale.z);
			break;
		case 2:
			transformLink.localScale = new Vector3(45f, transformLink.localScale.y, transformLink.localScale.z);
			break;
		default:
			transformLink.localScale = new Vector3(30f, transformLink.localScale.y, transformLink.localScale.z);
			break;
		}
	}
}
