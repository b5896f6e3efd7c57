/*
 * Draws a ring marker with a LineRenderer that shows for lifetime units of race time after
 * setCreationTime. The marker fades out as it ages and thickens as the camera rises. Race time
 * comes from the parent's TimeController.
 */
using UnityEngine;

public class TrajectoryMark : MonoBehaviour {
	public int segmentCount = 8;
	
	public float rad = .5f;
	
	private float invLifeTime;
	
	public float lifetime = 10.0f;
	
	LineRenderer lineLink;
	
	TimeController RaceTimeLink;
	
	float creationTime;

	private Renderer rend;

	private Transform camTrans;
	
	// Use this for initialization
	void Awake () {
		lineLink = GetComponent<LineRenderer>();

		setCircle(segmentCount);

		rend = GetComponent<Renderer>();

		camTrans = Camera.main.transform;
	}
	
	// Use this for initialization
	void Start () {
		RaceTimeLink = transform.parent.GetComponent<TimeController>();

		invLifeTime = 1/lifetime;
	}
	
	public void setCreationTime(float tm) {
		creationTime = tm;
	}
	
	public void setCircle(int pntCount) {
        // One extra point repeats the first at 360 degrees, which closes the ring.
        lineLink.SetVertexCount(pntCount + 1);
		int i;
		
		float div = 360f / pntCount * Mathf.PI/180f;
		for (i = 0;i < pntCount + 1;i++) {
			lineLink.SetPosition(i, new Vector3(rad * Mathf.Sin(i * div), 0.1f, rad * Mathf.Cos(i * div)));
		}

	}
	
	float decay;
	public void adjustTransp(float age){

		decay = Mathf.Clamp(1-age, 0f, 1f);
		
		if (!rend.enabled) {
			rend.enabled = true;
		}

		// The marker's own material copy is changed, so each marker fades by its own age.
		Color col = rend.material.color;
		col.a = decay;

		rend.material.color = col;
	}

	void OnDestroy() {
		Destroy(rend.material);
	}
	
	float age;
	float w;
	void Update () {
		// Age runs from 0 to 1 over the lifetime: with lifetime 10, a mark created at 100 has age
		// 0.5 at 105.
		age = (RaceTimeLink.raceTime - creationTime) * invLifeTime;
		
		if (age < 1f && age > 0.0) {
			adjustTransp(age);
			
			// A camera at height 500 gives a width of 0.75.
			w = 0.25f + camTrans.position.y * 0.001f;
			lineLink.SetWidth(w, w);
		} else {
			if (rend.enabled)
				rend.enabled = false;
		}
		
	}
}
