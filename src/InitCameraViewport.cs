/*
 * Empty component: its Start and Update methods do no work.
 */
using UnityEngine;

public class InitCameraViewport : MonoBehaviour {
    
	void Start () {
	
	}
	
	void Update () {
	
	}
}
