using UnityEngine;

public class UI_EditorActive : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Hidden when play starts, so it stays visible while editing.
		gameObject.SetActive(false);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
