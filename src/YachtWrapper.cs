/*
 * Holds a yacht's YachtController component and transform, looked up once when constructed.
 */
using UnityEngine;
using UnityEngine.UI;

public class YachtWrapper
{
	public YachtController contr;
	public Transform trans;

	public YachtWrapper(GameObject yacht)
	{
		contr = yacht.GetComponent<YachtController>();
		trans = yacht.transform;
	}
}
