/*
 * Each frame forces this object's world rotation to lockedRotation, overriding any inherited
 * rotation.
 */
using UnityEngine;

public class BoatBlobShadow : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
		transform.eulerAngles=lockedRotation;
	}

	public Vector3 lockedRotation;
	
}
