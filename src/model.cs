/*
 * Holds four strings and two floats as plain serializable data, with no behavior.
 */
using UnityEngine;

[System.Serializable]
public class model {
	public string mdl;
	public string img;
	public float iX;
	public float iY;
	public string col;
	public string shader;
}
