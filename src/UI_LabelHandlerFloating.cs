/*
 * Single-instance spawner that parents floating label prefabs under itself and points each one at
 * a requested target.
 */
using UnityEngine;

public class UI_LabelHandlerFloating : MonoBehaviour {
	public GameObject floatingLabelPrefab;

	static UI_LabelHandlerFloating instance = null;
	
	
	public static UI_LabelHandlerFloating Instance {
		get {
			return instance;
		}
	}

	void OnEnable () {
		// A second enabled copy logs an error and removes only its own component, leaving the
		// first registered instance in place.
		if (instance && instance != this)
		{
			Debug.LogError("Duplicate attempt to create UI_LabelHandlerFloating" );
			Destroy(this);
			return;
		}
		instance = this;
	}
	
	public UI_Label requestLabel (string thisName, GameObject thisTarget)
	{
		GameObject ourNewLabel = Instantiate (floatingLabelPrefab);
		ourNewLabel.name = "lablel_" + thisName;
		ourNewLabel.transform.SetParent(transform);
		ourNewLabel.transform.localScale = Vector3.one;

		UI_Label ourLabel = ourNewLabel.GetComponent<UI_Label>();
		ourLabel.setTarget(thisTarget.transform);

		return ourLabel;
	}

	void Update () {
	
	}
}
