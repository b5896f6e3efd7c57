/*
 * Morphs a gennaker sail mesh between lowered, hoisting and hoisted shapes on a left or right side
 * chosen from the wind angle. Update reads the G and H keys and the wind angle, then moves
 * sailHeight and sailSwing toward their targets. SetMorph turns those values into a blend between
 * two morph targets.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class GennakerMorph : SailMorphBase {	
	protected override void PromptedAwake () {
		sailID = 8;
	}

	//BOOLS
	//----------
	private bool Left = true;
	private bool hoisted = false;
	private bool upTransitionLeft = true;
	
	//MORPH PATHS
	//----------
	public int[] morphPathUpLeft;
	public int[] morphPathUpRight;
	
	public int[] morphPathDownLeft;
	public int[] morphPathDownRight;
	
	public int[] morphPathLeftRight;
	
	//FLOATS
	//----------
	private float sailHeight = 0;
	private float sailSwing = 0;

	public float angle = 0f;
	
	//FUNCTIONS
	//----------
	private void setSailLeft() {
		Left = true;
	}
	
	private void setSailRight() {
		Left = false;
	}
	
	private void SetMorph() {
		int[] thisPath;
		float pathPosition;
		
		// When fully hoisted, the side-to-side path is driven by sailSwing. Otherwise the hoist
		// position picks a Down path if the sail has been fully hoisted and an Up path if not, on
		// the side latched in upTransitionLeft.
		if (Mathf.Approximately(sailHeight, 1.0f)) {//if hoisted
			thisPath = morphPathLeftRight;
			pathPosition = sailSwing;
		} else if (hoisted) {//if transitioning between hoisted and lowered
			if (upTransitionLeft) {
				thisPath = morphPathDownLeft;
			} else {
				thisPath = morphPathDownRight;		
			}
			pathPosition = sailHeight;
		} else {//if transitioning between lowered and hoisted
			if (upTransitionLeft) {
				thisPath = morphPathUpLeft;
			} else {
				thisPath = morphPathUpRight;
			}
			pathPosition = sailHeight;
		}
		
		// Maps the position onto adjacent path entries: a 5-entry path at 0.6 gives 2.4, so i = 2
		// and t = 0.4; at 1.0, i is capped at 3 with t = 1. Paths need at least two entries.
		int i = (int)Mathf.Clamp(pathPosition * (thisPath.Length-1), 0, thisPath.Length-2);
		float t = Mathf.Clamp((pathPosition * (thisPath.Length-1)) - i, 0, 1);
		
		SetComplexMorph(thisPath[i], thisPath[i + 1], t);
	}

	void Update() {
		if (Input.GetKeyDown ("g")) {
			if (Up) {
				Up = false;
			} else {
				setSailUp ();
			}
            Debug.Log("Gennaker Up: " + Up);
		}
		
        if (Input.GetKeyDown ("h")) {
			Left = !Left;
            Debug.Log("Gennaker Left: " + Left);
		}

		float plusMinus = Time.deltaTime * HoistMorphSpeed;
		float tempSpeed = Time.deltaTime * MorphSpeed;

		if (yachtRaceLink) {
			angle = yachtRaceLink.getAngleToWind (baseTransformLink.eulerAngles.y);
		}

		// An angle of exactly 180 keeps the previous side.
		if (angle < 180)
			setSailLeft ();
		else if (angle > 180)
			setSailRight ();

		if (Up) {
			// The side is latched when a hoist starts from zero and is updated while fully
			// hoisted, so lowering runs on the side the sail was on.
			if (Mathf.Approximately(sailHeight, 0)) {
				upTransitionLeft = Left;
			}
			sailHeight = Mathf.Clamp(sailHeight += plusMinus, 0, 1);
		} else {
			sailHeight = Mathf.Clamp(sailHeight -= plusMinus, 0, 1);
		}

		if (sailHeight > 0 && sailHeight < 1) {//morphing for initial hoisting/ending lowering
			if (upTransitionLeft) {
				sailSwing = 0; 
			} else {
				sailSwing = 1;
			}
		} else if (Mathf.Approximately(sailHeight, 1)) {//finished hoisting
			hoisted = true;
			upTransitionLeft = Left;
			
			if (Left) {
				sailSwing = Mathf.Clamp(sailSwing -= tempSpeed, 0, 1);
			} else {
				sailSwing = Mathf.Clamp(sailSwing += tempSpeed, 0, 1);
			}
		} else if (Mathf.Approximately(sailHeight, 0) && rend.enabled) {//finished lowering
			hoisted = false;
			rend.enabled = false;

			if (Left) {
				sailSwing = 0;
			} else {
				sailSwing = 1;
			}
		}

		if (rend.enabled) {//checking to make sure we need to change the sail verts
			SetMorph();
		}
	}
}
