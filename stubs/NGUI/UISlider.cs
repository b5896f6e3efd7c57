// Stand-in for the NGUI library: UISlider, a bar holding a value from 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}
