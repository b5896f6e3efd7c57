/*
 * Tints a Text with hoverColor while the pointer is over this object, and restores the color the
 * text had at Start when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_TextState : MonoBehaviour ,IPointerEnterHandler , IPointerExitHandler 
{
	public Text theText;
	public Color hoverColor = Color.red;
	Color normalColor = Color.white;
	
	void Start()
	{
		normalColor = theText.color;
	}

	public void OnPointerEnter(PointerEventData eventData){theText.color = hoverColor;}
	public void OnPointerExit(PointerEventData eventData){theText.color = normalColor;}

}
