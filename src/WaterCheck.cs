/*
 * Each frame, fills thisMat's _MainTex with basicWater whenever that slot is empty.
 */
using UnityEngine;

public class WaterCheck : MonoBehaviour {

	void Start () {}

	public Texture2D basicWater;
	public Material thisMat;

	void Update () {
		if(thisMat.GetTexture("_MainTex")==null) {
			thisMat.SetTexture("_MainTex", basicWater);
		}
	}
}
