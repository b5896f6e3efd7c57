/*
 * Serializable pair of a time and an array of 3D points; the points can be replaced later, while
 * the time is only read through its property.
 */
using UnityEngine;

[System.Serializable]
public class BoundaryDefinition {
	public Vector3[] points;
    
    public float time;

	public BoundaryDefinition(float time, Vector3[] points){
		this.points = points;
        this.time = time;
	}
	
    public float Time
    {
        get { return time; }
    }
	
	public Vector3[] Points
    {
        get	{ return points; }
        set	{ points = value; }
    }
	
}
