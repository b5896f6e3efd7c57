/*
 * Shows or hides every descendant of this object, but not the object itself, and flips between the
 * two each time the hotKey is pressed; currentState records the last state applied.
 */
using UnityEngine;

public class ActivateDeactivate : MonoBehaviour
{
    private Transform transformLink;
    public bool currentState = true;
    public string hotKey = "\\";

    public bool getActive()
    {
        return currentState;
    }

    void Awake()
    {
        transformLink = transform;
    }

    public void setOff()
    {
        setActive(transformLink , false);
    }

    public void setActive(Transform trans , bool act)
    {
        foreach(Transform child in trans)
        {
            // Check for children and recurse
            if(child.childCount > 0)
            {
                setActive(child , act);
            }

            child.gameObject.active = act;

        }
        // Set even when trans is not this object's own transform.
        currentState = act;
    }

    public void ToggleActive()
    {
        setActive(transformLink , !currentState);
    }

    void Update()
    {
        if(Input.GetKeyDown(hotKey))
        {
            ToggleActive();
        }
    }
}
