/*
 * Keeps this object at StateController's center of mass and fills the area around it with wind
 * arrow prefabs parented to it. Update polls bWindOn: switching it on fires a burst of SpawnArrow
 * calls and then one SpawnArrow2 about every 500 ms; switching it off stops spawning and
 * broadcasts KillArrow to the children.
 */
using System;
using UnityEngine;

public class Wind : MonoBehaviour 
{
	public float radius = 200.0f;
	private StateController stateLink;
	public GameObject windArrow;
	public Vector3 lastPos = Vector3.zero;
	private int spawnIdx;
	private Transform transformLink;
	private Transform camTrans;
	
	private bool spawn;
	private DateTime lastSpawnTime;
	
	private int mode =0;

	void Awake () 
	{
		this.stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
		this.transformLink = transform;
		this.camTrans = Camera.main.transform;
	}
	void Start()
	{
	}
	public void changeMode(int mode)
	{ }
	
	public void arrowsEnabled(bool on)
	{
		if(on)
		{
			for (int p =0; p<20; p++)
				SpawnArrow();
			lastSpawnTime = DateTime.Now;
			spawn = true;
		}
		else
			spawn = false;
	}
	
	/// <description> ** Old useless simplistic wind spawn function. Determines spawn position by finding random x,z coordinates in circle around the center of mass.  </description>
	void SpawnArrow()
	{
		Vector2 v = UnityEngine.Random.insideUnitCircle * this.radius;
		Vector3 p = this.stateLink.GetCenterOfMass() + new Vector3(v.x, 0.1f, v.y);
		
		// Spawns within 100 of the previous one are skipped, so the 20-call burst can yield fewer
		// arrows.
		if(Vector3.Distance(p,lastPos)<100f) return;
		lastPos = p;
		GameObject w = UnityEngine.Object.Instantiate(windArrow, p, Quaternion.AngleAxis(stateLink.getWindRot()+180f, Vector3.up)) as GameObject;
		w.transform.parent = this.transform;
		w.layer =11; 
	}
	/// <description> Uses old system of spawning arrows in regular 10 degree sectors and scaling them depending on the zoom of the camera.  </description>
	void SpawnArrow2(float scl)
	{
		float theta;
		float dist = Mathf.Min(stateLink.GetMaxDistance(), camTrans.position[1]);
		// Camera height over the sine of its pitch, clamped to [200, max distance]; height 300 at
		// 30 degrees gives 600.
		dist = Mathf.Clamp(dist/Mathf.Sin(camTrans.eulerAngles[0]*Mathf.Deg2Rad), 200f, stateLink.GetMaxDistance());
		// spawnIdx steps 0, 2, and so on up to 10, then wraps, giving six 10-degree sectors
		// between -60 and 50 degrees around the wind.
		theta = UnityEngine.Random.Range(-60f + spawnIdx*10f, -60f + spawnIdx*10f+10f);
		spawnIdx+=2;
		if(spawnIdx>10) spawnIdx=0;
		
		float drad= UnityEngine.Random.Range(dist/2f,dist);
		float angleRad = (stateLink.getWindRot()+theta)*Mathf.PI/180f;
		Vector3 pos = this.stateLink.GetCenterOfMass() + new Vector3(drad*Mathf.Sin(angleRad), 0.1f, drad*Mathf.Cos(angleRad));
		
		Vector3 delta = pos - transformLink.position;
		lastPos = pos;
		GameObject w = UnityEngine.Object.Instantiate(windArrow, this.transformLink.position + delta, Quaternion.AngleAxis(stateLink.getWindRot()+180f, Vector3.up)) as GameObject;
		WindArrow arrow = w.GetComponent<WindArrow>();
		// Squared because WindArrow compares it with its local position's sqrMagnitude.
		arrow.maxDistance = dist * dist;
		// An arrow 300 from the camera gets scale 5.
		scl = Mathf.Clamp((w.transform.position - camTrans.position).magnitude/60f, 3f, 10f);
		w.transform.localScale = new Vector3(scl,1,scl);
		w.transform.parent = this.transform;
		w.layer =11;
	}
	void Update() 
	{
	   if(spawn)
		{
			// Wall-clock time, so Time.timeScale does not change the interval.
			if(DateTime.Now.Subtract(lastSpawnTime).TotalMilliseconds>500)
			{
				lastSpawnTime = DateTime.Now;
				float scl = Mathf.Max(camTrans.position.y/2000f,1f);
				SpawnArrow2(scl);
			}
			if(!StateController.Instance.bWindOn)
			{
				arrowsEnabled(false);
				BroadcastMessage("KillArrow",null,SendMessageOptions.DontRequireReceiver);
			}
		}
		else if(StateController.Instance!=null)
		{
			if(StateController.Instance.bWindOn)
				arrowsEnabled(true);
		}
		else
		{
			arrowsEnabled(false);
		}
		switch(mode)
		{
		case 0:
			transformLink.position = this.stateLink.GetCenterOfMass();
			break;
		case 1:
			transformLink.position = this.stateLink.GetCenterOfMass();
			break;
		default:
			transformLink.position = this.stateLink.GetCenterOfMass();
			break;
		}
	}
}
