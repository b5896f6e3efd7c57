// Stand-in for the NGUI library: UIGrid, which lays out its children when asked; nothing here reads their places, so the request is only kept.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
}
