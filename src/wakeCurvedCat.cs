/*
 * Extends the curved wake for a hull set off the yacht's path, adding per-row heel and altitude
 * samples and a forward origin that slides between WakeForwardOffset and foilOffset.
 * instructedFoiling sets a target height that CalculateVerts eases toward each call; once the
 * eased height passes additionalHeightSwitch the origin heads to foilOffset. StartWake must run
 * first, since it allocates the arrays both overrides index by row.
 */
using UnityEngine;


public class wakeCurvedCat : wakeCurved {
	public float foilOffset = -6.84f;
	protected float forwardPosition;
	public bool bIsLeft = true;
	
	public float additionalHeightSwitch = 0.6f;
	protected float additionalHeight;
	protected float targetAdditionalHeight;
	
	public float catOffset = 7;
	protected float[] centralHeels;
	protected float[] centralAltitudes;
	public float visibleHeel = 7;
	public bool[] centralVisible;
	public float twitchGap = 0.01f;
	protected float unitOffset;
	
	protected float heelAlpha;
	protected float wakeSpeedAlpha;
	protected float unitTime;
	protected float unitModal;
	protected float raceDeltaTime;
	
	

	
	// Use this for initialization
	public override void StartWake(){

		if (StateController.Instance.wakeState == 0) {
			wakeLength = Mathf.CeilToInt(wakeDuration / wakeFrequency);
		} else {
			wakeLength = Mathf.CeilToInt(0.5f * wakeDuration / wakeFrequency);
		}

		unitOffset = Random.value / textureTiling;
		wakeStartTime = yachtLink.getRaceTime() + wakeFrequency - yachtLink.getRaceTime() % wakeFrequency ;

		centralVerts = new Vector3[wakeLength];
		centralHeels = new float[wakeLength];
		centralAltitudes = new float[wakeLength];
		centralVisible = new bool[wakeLength];
		pointKeys = wakeShape.keys.Length;
		verts = new Vector3[wakeLength*pointKeys];

		uv = new Vector2[wakeLength*pointKeys];
		colors = new Color[wakeLength*pointKeys];
		ourMat = GetComponent<Renderer>().sharedMaterial;
		matFade = new Color(matCol[0],matCol[1],matCol[2],0);
		CreateMesh();
	}

	public void instructedFoiling (float height) {
		targetAdditionalHeight = height;
	}
	
	public override void CalculateVerts(){
		//called in LateUpdate, so we get a smooth animation of the wake
		
		// smooth transition from bow to keel from foiling on to off
		raceDeltaTime = StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime;
		
		// Reads the race's own delta time, so easing follows race time: at 0.02 the height closes
		// 20% of its gap per call.
		additionalHeight = Mathf.Lerp (additionalHeight, targetAdditionalHeight, raceDeltaTime * 10);
		
		// Height 0.9 with switch 0.6 gives 3 and height 0 gives -6, clamped to -10..5; near the
		// switch the origin therefore moves slowly.
		float timeMult = Mathf.Clamp ((additionalHeight - additionalHeightSwitch)*10,-10,5);

		// The target flips to foilOffset only while the eased height is above the switch.
		forwardPosition = Mathf.Lerp (forwardPosition,additionalHeight > additionalHeightSwitch ? foilOffset : WakeForwardOffset,raceDeltaTime* Mathf.Abs(timeMult));
		

		
		float uvY = 0;
		
		WakeForward = (centralVerts[0] - centralVerts[1]).normalized * forwardPosition;
		
		float speedAlphaLocal = speedAlpha.Evaluate(yachtLink.getBoatSpd()/speedScale);
		wakeSpeedAlpha = speedAlphaLocal;
		float raceTimeModal = yachtLink.getRaceTime() - wakeStartTime;
		raceTimeModal = Mathf.Repeat(raceTimeModal, textureTiling);
		
		

		
		for (int i = 0; i < wakeLength; i++) {
			
			// find 'tangent' of central line using quaternions 
			if (i == 0) {
				lineDirection = (centralVerts[i+1] - centralVerts[i]).normalized;
				tDir = quat * lineDirection;
			} else {
				lineDirection = (centralVerts[i] - centralVerts[i-1]).normalized;
				tDir = quat * lineDirection;
			}
			
			t = (float)i/wakeLength;
			float blendRaceTimeModal = raceTimeModal;
			if (i > blendZone ) {
				t += (raceTimeModal % wakeFrequency)/(wakeLength * wakeFrequency);
				blendRaceTimeModal = (raceTimeModal - (raceTimeModal % wakeFrequency));
				
			}
			

			uvY =  (-i*wakeFrequency + blendRaceTimeModal) / textureTiling;
			
			if (visibleHeel > 0) {
				// Altitude lowers the threshold here: visibleHeel 7, heel 5 and altitude 1 sum to
				// 8, so alpha is 0; a negative visibleHeel tests the other direction.
				heelAlpha = centralHeels[i] + centralAltitudes[i]*3 > visibleHeel ? 0 :1;
			} else {
				heelAlpha = centralHeels[i] - centralAltitudes[i]*3 < visibleHeel ? 0 :1;
				
			}
			
			// Red is wakeAlpha from 0 at the first row to 1 at the last, green speed alpha, blue
			// heel visibility, alpha the texture blend: speed alpha 0.25 at row 5 of 11 evaluates
			// wakeTextureBlend at 0.75*5/10 = 0.375.
			Color col = new Color(wakeAlpha.Evaluate(i/(float)(wakeLength-1)),wakeSpeedAlpha,heelAlpha,wakeTextureBlend.Evaluate((1-Mathf.Clamp01(wakeSpeedAlpha))*i/(wakeLength-1)));
			

			for (int j = 0; j < pointKeys; j++) {
				
				float tempT = wakeShape[j].time;
				// tDir*catOffset shifts the whole row sideways off the path before the width
				// spread.
				verts[i*pointKeys + j] = ( WakeForward + centralVerts[i] + tDir * catOffset + (-tDir + (tDir*2*tempT))*widthCurve.Evaluate(t)*baseWidth + Vector3.up*baseHeight*wakeShape.Evaluate(tempT)*wakeHeight.Evaluate(t) );
				uv[i*pointKeys + j] = new Vector2(tempT,uvY);//UV mapping
				
				
				
				colors[i*pointKeys + j] = col;
				
				
			}
			
		}
		mesh.vertices = verts;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.RecalculateBounds();
	}
	
	public override void populateCentralVerts () {
		if (bMakeWake && rend.isVisible) {
			if (centralVerts != null) {
				for (int i = 0; i < centralVerts.Length; i++) {
					// Heel and altitude follow the same split as positions and must be filled
					// before CalculateVerts reads them.
					if (i > blendZone) {
						centralVerts[i] = yachtLink.getCurveStepModal(-i*wakeFrequency,wakeFrequency);
						centralHeels[i] = yachtLink.getCurveHeelModal(-i*wakeFrequency,wakeFrequency);
						centralAltitudes[i] = yachtLink.getAltitudeModal(-i*wakeFrequency,wakeFrequency);
					} else {
						centralVerts[i] = yachtLink.getCurveStep(-i*wakeFrequency);
						centralHeels[i] = yachtLink.getCurveHeel(-i*wakeFrequency);
						centralAltitudes[i] = yachtLink.getAltitude(-i*wakeFrequency);
					}
					
				}
				CalculateVerts();
			}
		}
	}
	
}
