/*
 * Serializable record pairing a label prefab with its arrow controller and, optionally, a target
 * object; the MonoBehaviour beside it has empty methods.
 */
using UnityEngine;

[System.Serializable]
public class FreeLabelWrapper {
	
	public GameObject target;
	public Transform trans;
	public GameObject labelPrefab;
	public UI_freeLabelBase arrowController;
	
	public FreeLabelWrapper(GameObject newTarget, GameObject newPrefab, UI_freeLabelBase newController) {
		target = newTarget;
		labelPrefab = newPrefab;
		arrowController = newController;
	}

	/// <summary>
	/// target stays null with this constructor.
	/// </summary>
	public FreeLabelWrapper(GameObject newPrefab, UI_freeLabelBase newController) {
		labelPrefab = newPrefab;
		arrowController = newController;
	}
}

public class SpeedUILabelWrapper : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		
	}
}
