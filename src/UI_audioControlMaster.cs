/*
 * Manages a list of audio channel buttons under buttonsBase: addButton creates and registers one,
 * removeButton drops and destroys it, and updateButton relabels it. The list count, whether the
 * race is live and the master toggle together decide whether the panel slides in through
 * UI_ToggleMove and fades in through the canvas group.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_audioControlMaster : MonoBehaviour 
{
	public GameObject buttonsBase;
	public GameObject audioButtonPrefab;
	public string typeString = "audio";

	List<GameObject> attachedButtons = new List<GameObject>();

	public ToggleGroup ourToggleGroup;
	public UI_ToggleMove ourToggleMove;
	public CanvasGroup audioButtonCanvas;
	public Toggle ourToggleButton;
	float alphaValue = 0.0f;

	AnimationCurve alphaCurve = new AnimationCurve(new Keyframe[]{ new Keyframe(0.0f,0.0f),new Keyframe(1.0f,1.0f) } );
	// Use this for initialization
 	void Start () 
	{
	}

	public GameObject addButton(int channel, string buttonName, Color buttonColor, bool bCommentary)
	{
		GameObject newButton = (GameObject)Instantiate(audioButtonPrefab,gameObject.transform.position,Quaternion.identity);
		newButton.transform.SetParent(buttonsBase.transform);
		// SetParent keeps the world scale, so the local scale is reset to one.
		newButton.transform.localScale = Vector3.one;
		UI_audioControlButton thisButton = newButton.GetComponent<UI_audioControlButton>();
		// Joining ourToggleGroup lets at most one channel toggle be on at a time.
		thisButton.GetComponent<Toggle>().group = ourToggleGroup;
		thisButton.createButton(channel, buttonName, buttonColor,bCommentary,typeString);
		if(!attachedButtons.Contains(newButton))
		{
			attachedButtons.Add(newButton);
		}

		ourToggleMove.setState(attachedButtons.Count>0 && StateController.Instance.isLive());

		return newButton;
	}
	
	public bool removeButton(mediaChannel thisMedia)
	{
		// remove from the list
		attachedButtons.Remove(thisMedia.attachedButton);
		// destroy the button
		Destroy(thisMedia.attachedButton);
		// Destroy is deferred to the end of the frame, so the button's component can still be
		// reached here to switch its channel off.
		thisMedia.attachedButton.GetComponent<UI_audioControlButton>().setToggleState(false);
		
		ourToggleMove.setState(attachedButtons.Count>0);

		if(attachedButtons.Count == 0)
		{
			// hide audio player; otherwise it will be empty:
			ourToggleButton.isOn = false;
		}
		return true;
	}
	
	public bool updateButton(mediaChannel thisMedia, int thisChannel, string name, Color boatCol, bool bCommentary)
	{
		thisMedia.attachedButton.GetComponent<UI_audioControlButton>().createButton(thisChannel, name, boatCol, bCommentary,typeString);
		return true;
	}
	
	void Update () 
	{
		// Moves at 2 per second toward 1 only while the master toggle is on and buttons exist; the
		// curve maps 0 to 0 and 1 to 1 in a straight line.
		alphaValue = Mathf.MoveTowards(alphaValue,(ourToggleButton.isOn && attachedButtons.Count>0)?1.0f:0.0f,Time.deltaTime*2.0f);
		audioButtonCanvas.alpha = alphaCurve.Evaluate(alphaValue);

		// if paused, close it (for one frame anyway)
		if(!StateController.Instance.isLive() && ourToggleMove.bIsOffset)
		{
			ourToggleMove.setState(false);
		}
	}
}
