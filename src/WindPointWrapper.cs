using UnityEngine;
using UnityEngine.UI;

public class WindPointWrapper
{
	// Компонент с параметрами
	public WindPointController contr;
	public Transform trans;

	public WindPointWrapper (GameObject buoy)
	{
		// Stays null if the buoy lacks a WindPointController; nothing checks it.
		contr = buoy.GetComponent<WindPointController>();
		trans = buoy.transform;
	}
}
