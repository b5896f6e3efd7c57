using UnityEngine;
using UnityEngine.UI;

public class WindPointWrapper
{
	// Компонент с параметрами
	public WindPointController contr;
	public Transform trans;

	public WindPointWrapper (GameObject windPoint)
	{
		// Stays null if the wind point lacks a WindPointController; nothing checks it.
		contr = windPoint.GetComponent<WindPointController>();
		trans = windPoint.transform;
	}
}
