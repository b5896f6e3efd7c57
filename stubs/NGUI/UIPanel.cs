// Stand-in for the NGUI library: UIPanel, which draws the widgets below it with one alpha.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}
