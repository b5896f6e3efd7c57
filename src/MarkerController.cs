/*
 * Moves a marker through a timed list of horizontal positions, driven by race time from the
 * parent's TimeController. AddPos stores x and z with a time. Each frame the sample index moves
 * past times already reached, and the marker eases towards that sample.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarkerController : MonoBehaviour {

	List<PosRotTime> PRTArr = new List<PosRotTime>();
	
	Vector3 targPos;
	
	int i = 0;
	
	public float moveSpeed = 5f;
	
	TimeController RaceTimeLink;
	
	void Awake() {
		
	}
	
	void Start() {
		RaceTimeLink = transform.parent.GetComponent<TimeController>();
	}
	
	public void AddPos(float posX, float posY, float t ){
		PosRotTime timeData = new PosRotTime(posX, posY, 0, 0, 0, t, true);
		PRTArr.Add(timeData);
	}
	
	public void AddPos(Vector3 vec, float t ){
		PosRotTime timeData = new PosRotTime(vec.x, vec.z, 0, 0, 0, t, true);
		PRTArr.Add(timeData);
	}
	
	bool firstPosDone = false;
	bool inPos = false;
	
	void interpolate() {
		float raceTime = RaceTimeLink.raceTime;
		// The index only moves forward and stops at Count-2, so earlier race times do not move it
		// back. With a single sample it stays at 0.
		while (raceTime > PRTArr[i].chron && (i < PRTArr.Count - 2)){
			i++;
			inPos = false;
		}
		// On the first call the marker snaps to the first sample instead of easing.
		if(!firstPosDone) {
			targPos = PRTArr[0].pos3();					//	returns posdata in chron[0] as vec3
			transform.position = targPos;
			firstPosDone = true;
		}
		if(!inPos) {
			targPos = PRTArr[i].pos3();					//	returns posdata in chron[i] as vec3
			// Each frame covers deltaTime × moveSpeed of the remaining distance, so roughly 8% per
			// frame at 60 frames per second with speed 5.
			transform.position = Vector3.Lerp(transform.position, targPos, Time.deltaTime * moveSpeed);
			
			// Once x and z roughly match, easing stops until the index advances.
			if(Mathf.Approximately(transform.position.x, targPos.x)) 
				if(Mathf.Approximately(transform.position.z, targPos.z)) 
					inPos = true;
		}
	}
	
	void Update() {
		if(PRTArr.Count > 0) 
		interpolate();
	}
}
