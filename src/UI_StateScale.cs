/*
 * Animates a RectTransform's size between falseSize and trueSize to follow the public state flag,
 * which setState or the inspector sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_StateScale : MonoBehaviour 
{
	public bool state;
	RectTransform ourRect;
	float lerp = 1.0f;

	public Vector2 trueSize = new Vector2(27.0f, 27.0f);
	public Vector2 falseSize = new Vector2(35.0f, 35.0f);

	// Use this for initialization
	void Start () 
	{
		ourRect = gameObject.GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Moves linearly at 3 per second, so a full change takes about a third of a second.
		lerp = Mathf.MoveTowards(lerp,state?1.0f:0.0f,Time.deltaTime*3.0f);
		ourRect.sizeDelta = Vector2.Lerp(falseSize,trueSize,UI_Math.evaluateLerp(lerp));
	}

	public void setState(bool bstate)
	{
		state = bstate;
	}
}
