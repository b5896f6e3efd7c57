/*
 * On a key press, flips a checkbox on this object. If there is no checkbox but a button exists,
 * sends OnClick to the object without requiring a receiver.
 */
using UnityEngine;

public class NGUI_ToggleKeyShortcut : MonoBehaviour
{
    private UICheckbox thisCheckbox;
    private UIButton thisButton;

    public KeyCode thisKeyCode;

    void Start()
    {
        thisCheckbox = GetComponent<UICheckbox>();
        thisButton = GetComponent<UIButton>();
    }

    void Update()
    {
        if (Input.GetKeyDown(thisKeyCode))
        {
            if (thisCheckbox)
            {
                thisCheckbox.isChecked = !thisCheckbox.isChecked;
            }
            else if(thisButton)
            {     
                gameObject.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver); 
            }
        }
    }
}
