/*
 * Gives the label its own material copy on wake, then lets the text mesh contents be set and the
 * attached fader inhibited.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoatLabelText : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
    {
        GetComponent<Renderer>().sharedMaterial = GetComponent<Renderer>().material;
	}
	
    private void SetLabelText(string name)
    {
        GetComponent<TextMesh>().text = name;
    }

    private void InhibitLabelText()
    {
        GetComponent<Fader>().inhibit = true;
    }

}
