/*
 * Caches its own transform and game object, and applies activeCurrently to the whole hierarchy
 * through updateActive while keeping the root object itself active.
 */
using UnityEngine;

public class Active : MonoBehaviour
{
    public Transform transformLink;
    private GameObject gameObjectLink;
    public bool activeCurrently = true;
    // Use this for initialization
    void Awake()
    {
        transformLink = transform;
        gameObjectLink = gameObject;
    }

    /// <summary>
    /// Does not change activeCurrently.
    /// </summary>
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
    }

    public void setActiveCurrently(bool active)
    {
        activeCurrently = active;
        updateActive();
    }

    public bool getActive()
    {
        return activeCurrently;
    }

    public void updateActive()
    {
        gameObjectLink.SetActiveRecursively(activeCurrently);
        // Re-enables the root after the recursive call, so the object holding this component stays
        // active.
        gameObjectLink.active = true;
    }
}
