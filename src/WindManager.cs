using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A timed wind sample: theta in degrees, chron the sample time, and lay-line angles that are set
/// only by the five-argument constructor.
/// </summary>
[Serializable]
public class WindData
{
	public float speed;
	public float theta;
	public float chron;
	public float uwLLAngle;
	public float dwLLAngle;
	protected bool hasLaylineAngles = false;
	
	public WindData(float spd, float rot, float t, float uwLLAngle, float dwLLAngle) : this(spd, rot, t)
	{
		this.uwLLAngle = uwLLAngle;
        this.dwLLAngle = dwLLAngle;
        hasLaylineAngles = true;
	}
	
    public WindData(float spd, float rot, float t)
    {
		speed = spd;
		theta = rot;
		chron = t;
	}
	
	public bool HasLayLineAngles
	{
		 get{ return hasLaylineAngles; }
	}
}

/// <summary>
/// This class is a manager for wind instances.  It manages wind by lerping between successive wind values to create a seamless wind model.
/// </summary>
public class WindManager : MonoBehaviour {
	public int windI = 0;
    private List<WindData> winds = new List<WindData>();
	
	private bool windAngleInitted = false;
	public float wind;
	
	public float windAngle = 180.0f; // Absolute Direction
	public float windSpeed = 10.0f;  // Absolute magnitude [knots]
	public Vector3 windDir = Vector3.zero; // local vector
	public Vector3 windPerp = Vector3.zero; //local
	
	public float llAngleUW = 40.0f; // These are absolute
    public float llAngleDW = 30.0f; 
	public bool calculateLLAngles = true; // These are calculatedEquations.
    
	
	public List<WindData> Winds
	{
		get{ return this.winds; }
	}
	
	/// <summary>
	/// The setter takes effect only once; later writes are ignored, and PromptedUpdate updates the
	/// backing field directly.
	/// </summary>
	public float WindAngle
	{
		get{ return windAngle;}
		set
		{
			if(!this.windAngleInitted)
			{
				this.windAngle = value;
				this.windAngleInitted=true;
			}
		}
	}
	public float WindSpeed
	{
		get { return windSpeed;}
	}
	public Vector3 WindDir
	{
		get { return windDir;}
	}
	public Vector3 WindPerp
	{
		get { return windPerp;}
	}
	public float LLAngleUW
	{
		// Converts degrees to radians: pi/(2*45) is pi/90, twice Deg2Rad, so 40 gives about 1.396.
		get{return llAngleUW * Mathf.PI/(2.0f*45.0f);}
	}
	public float LLAngleDW
	{	
		get{return llAngleDW * Mathf.PI/(2.0f*45.0f); }
	}
	
	public float CalcLayLinesAngle(float speedKnots) //WindSpeed needs to be in knots
	{
		// Below 9 knots the angle rises by 2 per knot, e.g. 6 knots gives 46.
		if (speedKnots < 9.0f)
			return 40.0f + (9.0f-speedKnots)*2.0f;
		// This test uses the WindSpeed field times 1.94386 instead of the argument; PromptedUpdate
		// passes that same product, so the two agree there.
		if(WindSpeed * 1.94386f < 13f) //m/s to knots conversion
			return 36.0f + (13.0f-speedKnots);
		// From 13 knots up the angle falls by a third per knot, e.g. 19 knots gives 34.
		return 36.0f + (13.0f-speedKnots)/3.0f;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// Adds a new wind state to the list of winds.
	/// </summary>
	/// <param name="wd">
	/// A <see cref="WindData"/>
	/// </param>
    public void Add(WindData wd)
    {
   		if(winds.Count ==0)
   			this.WindAngle = wd.theta;
   			
       	// Samples are kept sorted by chron: a later time is appended, an equal last time replaces
       	// it, and an earlier time replaces only an existing sample with about the same time, so an
       	// earlier new time is dropped.
       	if(winds.Count == 0 || wd.chron > winds[winds.Count-1].chron)
       	{
       	    winds.Add(wd);
       	}
       	else if(wd.chron == winds[winds.Count - 1].chron)
       	{
       	    winds[winds.Count - 1] = wd;
       	}
       	else
       	{
       		for(int i=0; i<this.winds.Count; i++)
       			if(Mathf.Approximately(wd.chron, winds[i].chron))
       			{
       				winds[i] = wd; 
       				break;
       			}
      	}
    }
    public void Add(float speed, float heading, float time, float uwLLangle, float dwLLangle)
    {
       this.Add( new WindData(speed, heading, time, uwLLangle, dwLLangle) );
    }
	
	/// <summary>
	/// Interpolates between successive wind sample points within the Wind manager to create a continuous set of wind state values.
	/// </summary>
	/// <param name="t">
	/// A <see cref="System.Single"/>
	/// The passage of time assumed to flow in a continuous manner consistent with realtime.
	/// </param>
    public void PromptedUpdate(float t)
    {
        wind = 0.0f;
        float spd = 0.0f;
		float laylineUW=45f;
		float laylineDW=35f;
		float t2 = 0f;
        if(this.winds.Count == 1)
        {
            wind = this.winds[0].theta;
            spd = this.winds[0].speed;
			if(!this.calculateLLAngles)
			{
			laylineUW = this.winds[0].uwLLAngle;
			laylineDW = this.winds[0].dwLLAngle;
			}
        }
        else if(this.winds.Count > 1)
        {
        	// windI is a cursor kept between calls, so for steadily moving t each step costs
        	// little; it stays at or below Count-2 so windI+1 is always valid.
        	while(windI<winds.Count-2 && t > winds[windI+1].chron)
            {
				windI++;
            }
			while(windI>0 && t < winds[windI].chron)
            {
				windI--;
            }
			
			// Two samples with equal chron would divide by zero here; Add replaces equal times,
			// which prevents that.
			t2 = Mathf.Clamp((t - winds[windI].chron) / (winds[windI+1].chron - winds[windI].chron), 0f,1f);
            wind = Mathf.LerpAngle(winds[windI].theta, winds[windI+1].theta, t2);
            spd = Mathf.Lerp(winds[windI].speed, winds[windI +1].speed, t2);
			if(!this.calculateLLAngles)
			{
			laylineUW = Mathf.Lerp(winds[windI].uwLLAngle, winds[windI +1].uwLLAngle,t2);
			laylineDW = Mathf.Lerp(winds[windI].dwLLAngle, winds[windI +1].dwLLAngle,t2);
			}
        }
		// Approaching the target at a rate of Time.deltaTime smooths jumps in the wind; at 60 fps
		// each frame covers about 1/60 of the remaining gap.
		windAngle = Mathf.LerpAngle(windAngle, wind, Time.deltaTime);
		if(!this.calculateLLAngles)
		{
		llAngleUW = Mathf.LerpAngle(llAngleUW, laylineUW, Time.deltaTime);
		llAngleDW = Mathf.LerpAngle(llAngleDW, laylineDW, Time.deltaTime);
		}
		windSpeed = Mathf.Lerp(windSpeed, spd, Time.deltaTime); // knots
		//lay lines rely on windSpeed in mps
		if(this.calculateLLAngles)
		{
			llAngleUW = CalcLayLinesAngle( this.windSpeed * 1.94386f) ;
			// The downwind lay-line angle is fixed at 65% of the upwind one, e.g. 40 gives 26.
			llAngleDW = 0.65f * llAngleUW ;
		}
		float thet = this.windAngle * Mathf.Deg2Rad;
		// windPerp is windDir turned 90 degrees clockwise seen from above, using the Unity
		// convention that x=sin and z=cos of the heading.
		float thetN = this.windAngle * Mathf.Deg2Rad + 0.5f * Mathf.PI;
		windDir = new Vector3( Mathf.Sin(thet),0.0f, Mathf.Cos(thet));
		windPerp= new Vector3( Mathf.Sin(thetN),0.0f, Mathf.Cos(thetN));
    }
	
	/// <summary>
	/// Mimics functionality of PromptedUpdate but does not perform state changes - used for Graphing wind data.
	/// </summary>
	/// <param name="t"></param>
	/// <returns></returns>
	public float GetWindAtTime(float t)
	{
        float newWind = 0.0f;
        float spd = 0.0f;
		float laylineUW=45f;
		float laylineDW=35f;
		float t2 = 0f;
        if(this.winds.Count == 1)
        {
            newWind = this.winds[0].theta;
            spd = this.winds[0].speed;
			if(!this.calculateLLAngles)
			{
			laylineUW = this.winds[0].uwLLAngle;
			laylineDW = this.winds[0].dwLLAngle;
			}
        }
        else if(this.winds.Count > 1)
        {
        	// This also moves the shared windI cursor, so graphing at scattered times can force
        	// the next PromptedUpdate to walk back further.
        	while(windI<winds.Count-2 && t > winds[windI+1].chron)
            {
				windI++;
            }
			while(windI>0 && t < winds[windI].chron)
            {
				windI--;
            }
			
			t2 = Mathf.Clamp((t - winds[windI].chron) / (winds[windI+1].chron - winds[windI].chron), 0f,1f);
            newWind = Mathf.LerpAngle(winds[windI].theta, winds[windI+1].theta, t2);
		}
		
		// The result wraps to [0,360) because LerpAngle can return values outside that range.
		return Mathf.Repeat(newWind,360f);
	}
	
	
}
