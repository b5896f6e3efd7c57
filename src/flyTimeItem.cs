/*
 * Shows one side of the fly-time panel. While bound to a yacht, each frame it updates the up and
 * down arrows, the flying percentage and the speed in MPH, and shifts text colour between white
 * and orange by flying state. SetEnable resets the fadeable elements to clear and, if the object
 * is active, fades them in after a short delay. fade also scales the arrow and colour changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;

public class flyTimeItem : MonoBehaviour
{
	public flyTimeControl ourControl;
	public FlyTimeAnimator mainAnimator;
	
	public YachtController yacht;

	public bool bFlying;
	public Text[] fadeableText;
	public Image[] fadeableImages;
	public Text[] colorChanges;
	
	private float fade = 0f;

	public Text	flyPercentage;
	public Text boatNumber;

	public Image teamFlag;
	public Image arrowUp;
	public Image arrowDown;
	public float upArrowFade;
	public float downArrowFade;

	private Color clearCol = new Color(1,1,1,0);
	/// <summary>
	/// Orange marks flying; clearCol is transparent white, the faded-out end of every blend.
	/// </summary>
	private Color flyCol = new Color(1f,0.5f,0f,1f);

	public YachtController ourYacht
	{
		get
		{return yacht;}
		set
		{yacht = value;}
	}

	public void setFlag(Sprite thisFlag)
	{
		teamFlag.sprite = thisFlag;
	}

	// Update is called once per frame
	void Update ()
	{
		if(ourYacht != null)
		{
			followStats();
		}
	}

	void followStats()
	{
		mainAnimator.bIsFlying = ourYacht.getFlying();
		
		// Reports to the panel every frame a yacht is bound, not only while flying.
		ourControl.systemGotFlyData();

		// The two arrow fades move at 3 per second toward opposite targets, so the arrows
		// cross-fade over about a third of a second.
		upArrowFade = Mathf.MoveTowards(upArrowFade, ourYacht.getFlying() ? 1 : 0,Time.deltaTime*3f);
		downArrowFade = Mathf.MoveTowards(downArrowFade, ourYacht.getFlying() ? 0 : 1,Time.deltaTime*3f);

		// upArrowFade is multiplied by fade, so the arrows stay transparent until the fade-in
		// completes; e.g. fade 0.5 with upArrowFade 1 feeds 0.5 into evaluateLerp.
		arrowUp.color = Color.Lerp(clearCol,flyCol,UI_Math.evaluateLerp(upArrowFade*fade));
		arrowDown.color = Color.Lerp(clearCol,Color.white,UI_Math.evaluateLerp(downArrowFade*fade));

		flyPercentage.text = ourYacht.getFlyPercentage().ToString("F1");
		boatNumber.text = ourYacht.GetBoatSpeed(SpeedUnit.MPH).ToString("F1");

		for(int i=0;i<colorChanges.Length;i++)
		{
			colorChanges[i].color = Color.Lerp(clearCol,Color.Lerp(Color.white,flyCol,UI_Math.evaluateLerp(upArrowFade)),fade);
		}
	}

	public void SetEnable()
	{
		mainAnimator.SetEnable();

		if(gameObject.activeSelf)
		{
			// Coroutines cannot start on an inactive object, so an inactive item stays at
			// clearCol.
			StartCoroutine(completeFadeIn());
		}

		setFaders(clearCol);
	}
	
	IEnumerator completeFadeIn()
	{
		yield return null;
		
		yield return new WaitForSeconds(0.33f);
		
		fade = 0f;
		
		// The loop ends because MoveTowards lands exactly on 1 rather than overshooting; at 2 per
		// second it takes about half a second after the 0.33 s wait.
		while(fade != 1f)
		{
			fade = Mathf.MoveTowards(fade,1f,Time.deltaTime*2f);
			
			setFaders(Color.Lerp(clearCol,Color.white,UI_Math.evaluateLerp(fade)));
			yield return null;
		}
	}
	
	void setFaders(Color toThis)
	{
		for(int i=0;i<fadeableText.Length;i++)
		{
			fadeableText[i].color = toThis;
		}
		for(int i=0;i<fadeableImages.Length;i++)
		{
			fadeableImages[i].color = toThis;
		}
	}
}
