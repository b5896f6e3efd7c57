/*
 * Places a one-side wake whose origin follows whether the yacht is flying and whether this side's
 * foil is down. StartWake allocates per-row heel, altitude and visibility buffers,
 * populateCentralVerts fills heel and altitude with each path point, and CalculateVerts reads them
 * to pick the origin target and to hide rows whose heel passes visibleHeel.
 */
using UnityEngine;

public class wakeCurvedAC50 : wakeCurvedCat {

	public float keelOffset;
	public float hullLifted = 0;
	private float forwardTarget;

	public override void StartWake() {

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
	
	
	public override void CalculateVerts(){
		//called in LateUpdate, so we get a smooth animation of the wake
		
		bool flying = yachtLink.getFlying();
		bool downNow = yachtLink.getFoilDownNow(bIsLeft);
		// Without a flying report, row 0 decides: hullLifted 5 and altitude 1 count a heel above 8
		// as flying; hullLifted zero or less tests the opposite direction.
		if (!flying) {
			if (hullLifted > 0) {
				flying = centralHeels[0] > hullLifted + centralAltitudes[0]*3 ? true :false;
			} else {
				flying = centralHeels[0] < hullLifted - centralAltitudes[0]*3 ? true : false;
			}
		}
		
		// smooth transition from bow to keel from foiling on to off
		raceDeltaTime = StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime;
		
		// additionalHeight closes raceDeltaTime*10 of its gap to the instructedFoiling target per
		// call, and the size of timeMult sets how fast forwardPosition moves.
		additionalHeight = Mathf.Lerp (additionalHeight, targetAdditionalHeight, raceDeltaTime * 10);
		
		float timeMult = Mathf.Clamp ((additionalHeight - additionalHeightSwitch)*10,-10,5);

		// Flying with this side's foil down aims at foilOffset, flying without it at keelOffset,
		// otherwise at WakeForwardOffset.
		forwardTarget = flying ? (downNow ? foilOffset : keelOffset) : WakeForwardOffset;
		
		forwardPosition = Mathf.Lerp (forwardPosition,forwardTarget,raceDeltaTime* Mathf.Abs(timeMult));
		

		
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
				// Altitude raises the threshold here: visibleHeel 7 and altitude 1 hide the row
				// only above heel 10.
				heelAlpha = centralHeels[i] > visibleHeel + centralAltitudes[i]*3 ? 0 :1;
			} else {
				heelAlpha = centralHeels[i] < visibleHeel - centralAltitudes[i]*3 ? 0 :1;
				
			}
			
			// Rows before blendZone stay hidden while forwardPosition is more than 1 above its
			// target, as when moving from 1 toward -6.84.
			if (forwardPosition - forwardTarget > 1 && i < blendZone ) {
				heelAlpha = 0;

			}
			
			// Same packing as the catamaran wake: row fade, speed alpha, heel visibility and
			// texture blend.
			Color col = new Color(wakeAlpha.Evaluate(i/(float)(wakeLength-1)),wakeSpeedAlpha,heelAlpha,wakeTextureBlend.Evaluate((1-Mathf.Clamp01(wakeSpeedAlpha))*i/(wakeLength-1)));
			
			for (int j = 0; j < pointKeys; j++) {
				
				float tempT = wakeShape[j].time;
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
					if (i > blendZone) {
						centralVerts[i] = yachtLink.getCurveStepModal(-i*wakeFrequency,wakeFrequency);
						// Heel and altitude use the same exact and modal split as positions, and
						// must be filled before CalculateVerts reads them.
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
