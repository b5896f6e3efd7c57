/*
 * Makes an object bob by driving its local x and z rotation with sine waves.
 */
using UnityEngine;

public class FloatingBob : MonoBehaviour {
	public float RangeRotX = 5.0f;
	public float RangeRotZ = 5.0f;
	
	public float RotSpeedX = 1f;
	public float RotSpeedZ = 1.5f;

	public bool complex = false;
	
	
	public void setParameters(float rrotx, float rrotz, float rotspdx, float rotspdz, bool complex) {
		RangeRotX = rrotx;
		RangeRotZ = rrotz;
		RotSpeedX = rotspdx;
		RotSpeedZ = rotspdz;

		this.complex = complex;
	}
	
	/// <summary>
	/// Scales each range and speed by a random 0.9 to 1.1 so that several bobbing objects drift out
	/// of step; values set through setParameters after Start skip this.
	/// </summary>
	void Start () {
		RangeRotX *= Random.Range(0.9f, 1.1f);
		RangeRotZ *= Random.Range(0.9f, 1.1f);
		
		RotSpeedX *= Random.Range(0.9f, 1.1f);
		RotSpeedZ *= Random.Range(0.9f, 1.1f);	
	}
	
	void Update () {
		float x = RangeRotX * Mathf.Sin(Time.time * RotSpeedX);
		// Complex mode adds a second wave at 0.6 of the speed, so the swing can reach twice the
		// range; only x is then written, and z keeps its value.
		if (complex) x += RangeRotX * Mathf.Sin(0.6f * Time.time * RotSpeedX);
		
		float z = RangeRotZ * Mathf.Sin(Time.time * RotSpeedZ);
		if (complex) z += RangeRotZ * Mathf.Sin(0.6f * Time.time * RotSpeedZ);
		
		if (complex)
		    transform.localEulerAngles = new Vector3(x, transform.localEulerAngles.y, transform.localEulerAngles.z);
		else
			transform.localEulerAngles = new Vector3(x, transform.localEulerAngles.y, z);

	}
}
