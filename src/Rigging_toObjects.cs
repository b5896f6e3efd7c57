/*
 * Every frame, even in the editor, moves each line point i onto targetPoints[i], converted into
 * this object's local space.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Rigging_toObjects : MonoBehaviour {
	public LineRenderer thisLineRenderer;
	public GameObject[] targetPoints;
	
	void Start () {
	}

	void Update () {
		if(thisLineRenderer)
		{UpdateLineRenderer();}
	}

	void UpdateLineRenderer()
	{
		for(int i=0;i<targetPoints.Length;i++)
		{
			thisLineRenderer.SetPosition(i, transform.InverseTransformPoint(targetPoints[i].transform.position));
		}
	}
}
