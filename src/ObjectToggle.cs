/*
 * Sets the assigned object active or inactive to match a toggle state, ignoring an unassigned
 * target.
 */
using UnityEngine;

public class ObjectToggle : MonoBehaviour {

    public GameObject toggleObject;

	public ObjectToggle()
    {
	}
	
    public void OnToggle(bool state)
    {
        if (toggleObject)
        {
            toggleObject.SetActive(state);
        }
    }
}
