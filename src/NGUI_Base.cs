using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUI_Base : MonoBehaviour {

	/// <summary>
	/// Links to the 'general' state controller and camera movement
	/// </summary>
	
	protected StateController stateLink = null;
	protected MouseOrbitZoom cameraControl = null;
	
	/// <summary>
	/// Called to wait for the state controller and get the inital reference, this component does nothing without this happening
	/// </summary>

	IEnumerator Start () {

		// Polls once per frame until an object tagged Engine exists; the links stay null until
		// then, so subclasses must check them before use.
		while (true)
		{
			if(GameObject.FindWithTag("Engine"))
				break;

			yield return null;
		}
		
		stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
		// Assumes a MainCamera-tagged object exists once the engine is found.
		cameraControl = GameObject.FindWithTag("MainCamera").GetComponent<MouseOrbitZoom>();

		yield break;
	}

	/// <summary>
	/// Intended for setting up linkages and functionality that requires the StateController to be instantiated
	/// </summary>

	void DelayedAwake () {

		return;
	}
	
}
