/*
 * Start and Update are empty, so this component adds no behaviour of its own.
 */
using UnityEngine;

public class UI_freeLabelParent : MonoBehaviour 
{
	void Start () 
	{}
	
	void Update () 
	{}
}
