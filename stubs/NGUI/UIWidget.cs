// Stand-in for the NGUI library: UIWidget, the base of labels, sprites and textures (tint colour; its transform's scale is its size).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}
