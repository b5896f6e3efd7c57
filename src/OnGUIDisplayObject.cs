/*
 * Serves as a base for GUI drawers: OnGUI forwards to the overridable DrawGUIElements, and the
 * component persists across scene loads.
 */
using UnityEngine;

public class OnGUIDisplayObject : MonoBehaviour
{

    public virtual void DrawGUIElements()
    { }

    void OnGUI()
    {
        DrawGUIElements();
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public OnGUIDisplayObject()
    {
    }
}
