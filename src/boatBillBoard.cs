/*
 * Keeps a screen-space label over a yacht. Each LateUpdate projects the target's position plus
 * offset through the main camera to the screen, maps that back into the world through the camera
 * tagged GUICAM, and turns the label to face the way that camera faces. Visibility fades toward 1
 * or 0 from the global label switch and the yacht's own LabelOn. The faded alpha is pushed to
 * every label and sprite only when it changes. setController must be called before anything shows;
 * without a yacht the label is hidden every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class boatBillBoard : MonoBehaviour 
{
	public LayerMask raycastCheck;
	protected Camera cam;
	protected Vector3 currentPos;
	protected Camera orthoCam;
	public Transform targetT;
	protected Transform transformLink;
	protected Transform orthoCamTrans;
	public Vector3 offset = new Vector3(0,35f,0);
	public float alpha = 1f;
	public float fadeSpeed = 0.1f;
	/// <summary>
	/// Starts at -1 so the first faded value, which is never negative, always differs and triggers
	/// setLabelAlpha.
	/// </summary>
	protected float oldAlpha = -1f;
	public SpeedUnit units;

	//Controller Bits
	public GameObject systemStem;
	public UILabel boatName;
	public UILabel boatSpeed;
	public UISprite boatTab;
	public GameObject penaltyTab;

	public UILabel[] additionalLabels;
	public UISprite[] additionalSprites;

	protected float presentAlpha;
	protected YachtController ourYacht;

	void Start()
	{
		transformLink = transform;
		cam = Camera.main;
		// Start needs a scene object tagged GUICAM that carries a Camera; PosOrthoLabels relies on
		// both cameras found here.
		orthoCam = GameObject.FindWithTag("GUICAM").GetComponent<Camera>();
		orthoCamTrans = orthoCam.transform;
	}
		
	public void setTarget(Transform t)
	{
		targetT = t;
	}

	public void setController(YachtController thisYacht)
	{
		ourYacht = thisYacht;
	}

	void LateUpdate()
	{	
		// With no controller, alpha is forced to 0 and applied at once, skipping the fade.
		if(!ourYacht)
		{
			alpha = 0f;
			presentAlpha = 0f;
			setLabelAlpha();
			return;
		}

		if(ourYacht.teamLabel != boatName.text)
		{
			boatName.text = ourYacht.teamLabel;
		}

		//WorldSpaceCallout
		if(StateController.Instance.bLabelsOn && ourYacht.LabelOn())
		{
			alpha = 1f;
		}
		else
		{
			alpha = 0f;
		}

		if(penaltyTab)
		{
			int penaltyCount = ourYacht.PenaltyCount;

			if(penaltyCount > 0)
			{
				penaltyTab.SetActive(true);
			}
			else
			{
				penaltyTab.SetActive(false);
			}
			
		}
		
		// fadeSpeed is a step per frame, not per second: with 0.1 a full fade takes 10 frames at
		// any frame rate.
		presentAlpha = Mathf.MoveTowards(presentAlpha, alpha, fadeSpeed);

		if(presentAlpha != oldAlpha)
		{
			setLabelAlpha();
		}

		if(presentAlpha > 0f && boatSpeed)
		{
			// Format "###0.0" keeps at least one integer digit and one decimal, e.g. 12.345 shows
			// "12.3" and 0.04 shows "0.0".
			string stringToShow = string.Format("{0:###0.0}", ourYacht.GetBoatSpeed(units));
			boatSpeed.text = stringToShow;
		}

		PosOrthoLabels();	
	}

	void controlLabelAlpha()
	{
	}

	void setLabelAlpha()
	{
		oldAlpha = presentAlpha;

		if(boatName)
		{
			boatName.color = new Color(boatName.color[0],boatName.color[1],boatName.color[2],presentAlpha);
		}

		if(boatSpeed)
		{
			boatSpeed.color = new Color(boatSpeed.color[0],boatSpeed.color[1],boatSpeed.color[2],presentAlpha);
		}

		if(boatTab)
		{
			boatTab.color = new Color(boatTab.color[0],boatTab.color[1],boatTab.color[2],presentAlpha);
		}

		foreach(UISprite currentSprite in additionalSprites)
		{
			currentSprite.color = new Color(currentSprite.color[0],currentSprite.color[1],currentSprite.color[2],presentAlpha);
		}

		foreach(UILabel currentLabel in additionalLabels)
		{
			currentLabel.color = new Color(currentLabel.color[0],currentLabel.color[1],currentLabel.color[2],presentAlpha);
		}

		// At zero alpha the stem object and this object's Collider are switched off, so the hidden
		// label stops taking part in physics queries; GetComponent needs a Collider on this
		// object.
		if(Mathf.Approximately(presentAlpha,0f))
		{
			systemStem.SetActive(false);
			GetComponent<Collider>().enabled = false;
		}
		else
		{
			systemStem.SetActive(true);
			GetComponent<Collider>().enabled = true;
		}
	}

	//Sets up the labels
	public void setupLabel(string newName,Color tabColor)
	{
		if(boatName)
		{
			boatName.text = newName;
		}

		if(boatTab)
		{
			boatTab.color = tabColor;
		}
	}
		
	void PosOrthoLabels()
	{
		if(targetT && orthoCam)
		{
			//Get a point right in front of it
			
			
			Vector3 newPos;
			
			Vector3 worldPoint;
			
			worldPoint = targetT.position + offset;
				
			// The screen point keeps the main camera's depth in z, which ScreenToWorldPoint on the
			// ortho camera then uses as distance.
			newPos = cam.WorldToScreenPoint(worldPoint);
			
			newPos = orthoCam.ScreenToWorldPoint(newPos);
			
			transformLink.position = newPos;
			
			transformLink.rotation = orthoCamTrans.rotation;
		}
	}
}
