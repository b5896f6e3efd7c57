/*
 * Base for sail blend-shape drivers. Sail takes a bitmask and raises or lowers this sail by its
 * own bit, and Update eases a side ratio from the boat's angle to the wind into blend shape 0.
 * setMorph turns a 0–1 value into a pair of adjacent blend-shape indices from a path plus a
 * fraction, and setBlendWeight then writes that pair as weights.
 */
using UnityEngine;

public class SailBlend_Base : reciever_Sail 
{
	public GameObject optionalRotationObject;
	public float locAngle;
	public float posScale = 90;
	public float factorLimit = 0.5f;
	
	public float morphSpeed = 2;
	
	public SkinnedMeshRenderer morphRenderer;
	protected float fsailPos;
	
	//recieving sail signals - 1 reciever per sail
	protected byte sailID = 2;
	public bool bSailUp = true;
	public bool manualOveride = false;
	
	public float positionRatio;
	public float priorPositionRatio;
	
	public int alternateSailID = 0;
	
	protected YachtRace yachtRaceLink;
	
	public virtual float GetSailPos(){return fsailPos;}
	
	public virtual void setYachtTexture(Texture2D tex)
	{
		GetComponent<Renderer>().material.mainTexture = tex;
	}
	public virtual void setSailUp(){bSailUp = true; GetComponent<Renderer>().enabled = true;	}
	public virtual void setSailDown(){bSailUp = false;	}
	public override void Sail( byte sails)
	{
		if(manualOveride) return;
		
		// Default bit is 2, so sails 3 raises this sail and sails 1 lowers it.
		if((sails & sailID) > 0)
		{setSailUp();}
		else
		{setSailDown();}
	}
	
	void Awake()
	{
		PromptedAwake();
		// Set after PromptedAwake; a positive alternateSailID replaces the default bit.
		sailID = 2;
		if(alternateSailID > 0)
		{sailID = (byte)alternateSailID;}
	}
	
	void Start()
	{
		yachtRaceLink =  transform.root.GetComponent<YachtRace>();
	}
	
	protected virtual void PromptedAwake()
	{
	}
	
	void Update ()
	{
		if(!manualOveride && yachtRaceLink != null)
		{
			if(optionalRotationObject != null)
			{locAngle = yachtRaceLink.getAngleToWind(optionalRotationObject.transform.eulerAngles.y);}
			else
			{locAngle = yachtRaceLink.getAngleToWind(transform.eulerAngles.y);}
		}
		
		// Target ratio: 180 degrees gives 0.5, and with posScale 90, 135 gives 1 and 225 gives 0.
		// The clamp keeps the ratio within 0.5 ± factorLimit, which is 0–1 by default.
		if(!manualOveride)
		{
			//33% blend zone
			positionRatio = Mathf.Lerp(positionRatio, 1 - Mathf.Clamp01( ((locAngle-180) / (posScale)) + 0.5f), Time.deltaTime * morphSpeed);
			positionRatio = Mathf.Clamp(positionRatio, 0.5f - factorLimit, 0.5f + factorLimit);
		}
		morphRenderer.SetBlendShapeWeight(0,positionRatio*100);
	}
	
	/// <summary>
	/// One instance shared by every sail; setMorph overwrites it before each setBlendWeight call
	/// reads it.
	/// </summary>
	protected static morphTarget tempMorph = new morphTarget();

    /// <summary>
    /// Writes the pair as complementary weights that add up to 100. For paths longer than two,
    /// every other shape on the path is zeroed first, so that shapes from an earlier segment do not
    /// stay set.
    /// </summary>
    public virtual void setBlendWeight(morphTarget thisMorph, int[] path)
    {
        if (path.Length > 2)
        {
            foreach (int i in path)
            {
                if ( i != thisMorph.from && i != thisMorph.to)
                {
                    morphRenderer.SetBlendShapeWeight(i, 0);
                }
            }
        }

        morphRenderer.SetBlendShapeWeight(thisMorph.from, (1 - thisMorph.factor) * 100);
        morphRenderer.SetBlendShapeWeight(thisMorph.to, (thisMorph.factor) * 100);
    }

    /// <summary>
    /// Both weights are scaled by weightFactor; factor 0.25 with weightFactor 0.5 gives 37.5 and
    /// 12.5.
    /// </summary>
    public virtual void setBlendWeight(morphTarget thisMorph, int[] path, float weightFactor)
    {
        if (path.Length > 2)
        {
            foreach (int i in path)
            {
                if (i != thisMorph.from && i != thisMorph.to)
                {
                    morphRenderer.SetBlendShapeWeight(i, 0);
                }
            }
        }

        morphRenderer.SetBlendShapeWeight(thisMorph.from, (1 - thisMorph.factor) * 100* weightFactor);
        morphRenderer.SetBlendShapeWeight(thisMorph.to, (thisMorph.factor) * 100* weightFactor);
    }

    /// <summary>
    /// With 4 path entries, t 0.5 becomes 1.5, which gives path[1] to path[2] at 0.5. t 1 becomes
    /// 3, which is clamped to segment 2 with factor 1. The path needs at least two entries.
    /// </summary>
    public void setMorph(float t, int[] path, morphTarget morphVariable)
	{
		t *= (path.Length-1);
		int workingFactor = Mathf.FloorToInt(t);
		workingFactor = Mathf.Clamp(workingFactor, 0, path.Length-2);
		float factorT = t - workingFactor;
		factorT = Mathf.Clamp(t-workingFactor, 0, 1);
		
		morphVariable.from = path[workingFactor];
		morphVariable.to = path[workingFactor+1];
		morphVariable.factor = factorT;
	}
	
}

/// <summary>
/// Result holder: the two blend-shape indices and the fraction between them.
/// </summary>
public class morphTarget
{
	public int from,to;
	public float factor;
}
