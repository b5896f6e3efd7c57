/*
 * Draws the ring around a mark as a line of segmentCount+1 points at height 1, sized in multiples
 * of boatLength, and rescales its line width with camera distance each frame. A fader added in
 * Start is exposed as FadeHalo, so callers must wait until Start has run. The circle form is
 * cached by boat-length count, while the rounded-rectangle form is rebuilt on each call.
 */
using UnityEngine;

public class BuoyHalo : MonoBehaviour {
	
	public Color color;
	
	private Transform transformLink;
	private Transform camTrans;
	private Fader fader;
	private int numBoatLengths;
	
	public LineRenderer lineLink;
	public Material mat;
	public int segmentCount = 8;
	public float boatLength = 22.5f;
	
	public Fader FadeHalo { 
	    get {
		    return fader;
	    }
	}
	
	
		// Use this for initialization
	void Awake () {
		GetComponent<Renderer>().material = new Material(mat);
		GetComponent<Renderer>().sharedMaterial.color = color;
		transformLink = transform;
		camTrans = Camera.main.transform;
    }
	// Use this for initialization
	void Start () {
		lineLink = GetComponent<LineRenderer>();
		lineLink.gameObject.layer = 11;
		setTwoBoatCircle();
		fader = gameObject.AddComponent<Fader>();
		fader.setMaxFade(0.8f);
	}
	
	
	/// <summary>
	/// Each circle point is pushed out by the corner for its quarter: with 8 segments, points 0, 1
	/// and 8 take (+w, +l) and points 2 and 3 take (+w, -l), giving a rounded rectangle.
	/// </summary>
	public void setSquareCircle(float cRad, float bWidth, float bLength, Vector3 centerOffset)
	{
		lineLink.SetVertexCount(segmentCount+1);
		cRad *= boatLength;
		Vector3 cornerOffset = Vector3.zero;
		for (int i=0; i < segmentCount+1; i++) {
		    if (i < (segmentCount * 0.25f) || i >= segmentCount) {
		        cornerOffset = new Vector3(bWidth, 0, bLength);
		    } else if (i < (segmentCount * 0.5f)) {
		        cornerOffset = new Vector3(bWidth, 0, -bLength);
		    } else if (i < (segmentCount * 0.75f)) {
		        cornerOffset = new Vector3(-bWidth, 0, -bLength);
		    } else {
		        cornerOffset = new Vector3(-bWidth, 0, bLength);
		    }
            float theta = (Mathf.Deg2Rad * Mathf.Repeat(360f * i / segmentCount, 360f));
			lineLink.SetPosition(i , new Vector3(cRad * Mathf.Sin(theta), 1f, cRad * Mathf.Cos(theta)) + cornerOffset + centerOffset);
		}
	}
	
	public void SetNBoatCircle(int n)
	{
		// Redraws only when the count changes.
		if (n != numBoatLengths)
		{
			setCircle(n * boatLength);
			numBoatLengths = n;
		}
	}
	
	public void setTwoBoatCircle()
	{
		SetNBoatCircle(2);
	}
	public void setThreeBoatCircle()
	{
		SetNBoatCircle(3);
	}
	
	private void setCircle(float rad)
	{
		lineLink.SetVertexCount(segmentCount+1);
		int i;
		float deltaTheta = (360f / segmentCount) * Mathf.PI / 180f; //conv to rads
		for ( i=0;i < segmentCount+1; i++)
		{
			lineLink.SetPosition(i , new Vector3(rad * Mathf.Sin(i * deltaTheta), 1f, rad * Mathf.Cos(i * deltaTheta)));
		}
	}
	
 	void Update () {
		float width = Mathf.Max(0.5f, Vector3.Distance(transformLink.position, camTrans.position) * 0.003f);
		lineLink.SetWidth(width, width);
	}
}
