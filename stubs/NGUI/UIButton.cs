// Stand-in for the NGUI library: UIButton, a clickable widget that can be switched off.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}
