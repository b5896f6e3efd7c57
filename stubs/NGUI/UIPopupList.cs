// Stand-in for the NGUI library: UIPopupList, a drop-down list of strings (the host sends the chosen item by message).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
}
