/*
 * Label for one yacht, showing its team name, speed, colour tabs, flag and penalty marker.
 * LateUpdate moves the label onto its target and, while a yacht controller is assigned, refreshes
 * the stats and the fade. On any frame without a controller the label destroys its own object, so
 * setController is needed before its first LateUpdate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UI_LabelBoat : UI_Label {
	
	public Text speed;
	Image flag;
	public Renderer flagRend;
	public Image[] colorTabs;

	public GameObject penaltyDot;

	public SpeedUnit unit;
	
	public YachtController ourYacht;
	public Material flagMat;
	float labelFade;

	Color whiteFade = new Color(1,1,1,0);

	bool bViewing;

	// Use this for initialization
	void Start () {
		ourGroup = gameObject.GetComponent<CanvasGroup>();
		if (flagRend)
		{
			// Renderer.material gives this renderer its own material instance, so the random
			// offset and the later fade colour affect only this flag.
			flagMat = flagRend.material;
			flagMat.SetFloat("_offset", Random.Range(0, Mathf.PI * 2));
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (target){
			trackTarget(target);
		}

		if (ourYacht)
		{
			trackStats ();
		}
		else 
		{
			Destroy(this.gameObject);
		}
	}

	public override void setBoatLabelFade ()
	{
		Transform ourView = CameraManager.Instance.currentTarget();
		// The yacht counts as viewed only when the camera's current target has the yacht's object
		// as its parent.
		if (ourView != null && ourView.parent.gameObject == ourYacht.gameObject)
		{
			bViewing = true;
		}
		else
		{
			bViewing = false;
		}

		if (StateController.Instance.bLabelsOn)
		{
			labelFade = Mathf.Lerp(labelFade, 1, Time.deltaTime*2);
		}
		else
		{
			labelFade = Mathf.Lerp(labelFade, bViewing? 1:0, Time.deltaTime*2);
		}

		// The alpha is the larger of two values: the eased fade scaled by the yacht's label fade,
		// and the hover fade. When the camera follows this yacht, the eased fade alone is used.
		// For example, labelFade 0.8, LabelFade 0.5 and hover 0.6 give 0.6 unless the yacht is
		// being viewed.
		alpha = Mathf.Max((labelFade * ourYacht.LabelFade), ourYacht.HoverLabelFade);

		if (bViewing)
		{
			alpha = labelFade;
		}
		if (bIsVisible)
		{
			ourGroup.alpha = alpha;
			if (flagMat)
			{
				flagMat.SetColor("_fadeCol", Color.Lerp(whiteFade, Color.white, alpha));
				// The flag renderer is switched off once alpha is 0.01 or below.
				flagRend.gameObject.SetActive(alpha > 0.01f);
			}
		}
		else 
		{
			ourGroup.alpha = 0;
			if (flagMat)
			{
				flagRend.gameObject.SetActive(false);
				flagMat.SetColor("_fadeCol", whiteFade);
			}
		}
	}

	protected override void trackStats ()
	{
		if (name.text != ourYacht.teamLabel){
			setupLabel(ourYacht.teamLabel, string.Empty, ourYacht.colour, ourYacht.Flag);
		}

		setBoatLabelFade();

		if (speed != null)
		{
			// Comparing the formatted string means the Text is rewritten only when the one-decimal
			// value changes.
			if (ourYacht.GetBoatSpeed(unit).ToString("f1") != speed.text)
			{
				speed.text = ourYacht.GetBoatSpeed(unit).ToString("f1");
			}
		}

		if(penaltyDot != null)
		{
			penaltyDot.SetActive(ourYacht.PenaltyCount > 0);
		}
	}

	public override void setupLabel (string labelName, string labelDetail, Color labelColor, string labelFlag)
	{
		gameObject.name = labelName;

		name.text = labelName;
		if (labelFlag != string.Empty)
		{
			StartCoroutine(getFlagGraphic(labelFlag));
		}

		for (int i = 0; i < colorTabs.Length; i++)
		{
			colorTabs[i].color = labelColor;
		}
	}

	
	protected IEnumerator getFlagGraphic(string thisFlag)
	{
		ResourceLoader ourLoader = new ResourceLoader();

		yield return StartCoroutine(ourLoader.findTexture(thisFlag));
		
		yield return null;
		if (flagMat)
		{
			flagMat.SetTexture("_MainTex", ourLoader.thisTex);
		}

		yield return null;
	}

	public void setController (YachtController thisYacht)
	{
		ourYacht = thisYacht;
	}
}
