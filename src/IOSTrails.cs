/*
 * Empty component: Start, Update and CreateVerts do no work.
 */
using UnityEngine;

public class IOSTrails : MonoBehaviour {
	
	void Start () {
	
	}
	
	void CreateVerts(Vector3[] thesePoints) {
		
	}
	
	void Update () {
	
	}
}
