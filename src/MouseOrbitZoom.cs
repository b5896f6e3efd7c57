/*
 * Drives a race camera that orbits a focus point at a yaw, pitch and distance, taking those
 * targets from a numbered view mode and easing toward them over several frames. setView,
 * SetTargetMode, randomSwitch and pingCamera change only the static mode. LateUpdate notices the
 * change, snapshots the current rotation, distance and focus, and restarts the 0-to-1 progress
 * value propn. Each frame the mode's case computes targets, and swingCamera blends from the
 * snapshot using a smoothstep of propn, then places the camera. Views that do not keep their mode
 * hand off to FREEMODE once the blend completes, where mouse, keyboard, swipe and pinch input
 * orbit and zoom around the focus from getTarget.
 */
using UnityEngine;
 
public class MouseOrbitZoom : MonoBehaviour {
    /// <summary>
    /// Static, so every instance reads and writes the same requested view; LateUpdate compares it
    /// against activeMode to detect a change.
    /// </summary>
    public static int mode = OVERHEAD;
    public int followFirstBoats; //set in inspector
    public Rect touchArea;											//area for swipe control
	public GUIText ourGUIText;
	
	public bool BreakCycle = false;
	
	//Media Request Variables
	public AnimationCurve CameraDistanceControl;

	/// <summary>
	/// When true, swingCamera leaves the current mode in place after the blend finishes instead of
	/// switching to FREEMODE.
	/// </summary>
	private bool keepMode = false;

   
   /// <summary>
   /// While set, the blend advances at the slower rate of 0.1 per second, and Update rerolls the
   /// view every randomTimeOut seconds.
   /// </summary>
   public bool random = false;
   private float randomTimeOutCount = 0f;
   public const int COASTLINE = 1;
   public const int COURSE = 2;
   public const int OVERHEAD = 3;
   public const int SIDE = 4;
   public const int DOWNWIND = 5;
   public const int UPWIND = 6;
   public const int CLOSEST = 7;
   public const int BLUEBOAT = 8;
   public const int YELLOWBOAT = 9;
   public const int RANDOM = 10;
   public const int FREEMODE = 11;
   public const int TARGETMODE = 12;
   
   public const int TARGETCENTRE = 0;
   public const int TARGETCOURSE = 1;
   public const int TARGETBLUE = 2;
   public const int TARGETYELLOW = 3;
   public const int TARGETMARK = 4;
   public const int TARGETTARGET = 5;
   /// <summary>
   /// Picks what getTarget focuses on and how getTargetDistance sizes the view in FREEMODE.
   /// FREEMODE does not change it, so free orbit stays on the subject of the last guided view.
   /// </summary>
   int CURRENTTARGET = TARGETCENTRE;
   
   public float minDist = 30f;
   /// <summary>
   /// Current yaw (x) and pitch (y) in degrees, written by each mode's case and accumulated by
   /// input in FREEMODE.
   /// </summary>
   private float x=0.0f;
   private float y=0.0f;
   /// <summary>
   /// User zoom offset, added to the computed distance only in the FREEMODE case. It is clamped
   /// there, and OVERHEAD and most setView calls reset it.
   /// </summary>
   private float additiveDist = 0.0f;
   private bool freeZoom = true;
   public float zoomMin = 0.4f;
   public float zoomMax = 15f;
   
   public int xSpeed = 2;
   public int ySpeed = 2;
   public float zoomSpeed = 0.2f;
   public float maxHeight = 1501f;
   public float viewComfortableDistance = 300f;
   
   public Vector3 coastlineViewTarget = new Vector3(-1500, 0, 700);
   public float coastlineViewHeight = 15000;
   public int modeCopy = OVERHEAD;
   public float randomTimeOut = 15f;
   public float yMinLimit = 1f;
   public float yMaxLimit = 90f;
   public float yviewangle = 10f;
   
   Transform transformLink;
   StateController stateLink;
   Quaternion startRot;
   float startDist;
   Quaternion targetRot;
   Vector3 targetPos = Vector3.zero;
   Vector3 focus = Vector3.zero;
   Vector3 startFocus = Vector3.zero;
   Transform targetModeFocus;


   /// <summary>
   /// Only reaches exactly 1 through the clamp in incrementProp, and swingCamera tests for that
   /// value before handing off to FREEMODE.
   /// </summary>
   float propn = 0f;	//how far into transition the system is
   float distance = 10.0f;
   float distanceMultiplier = 1f;
   public bool direct = false;
   /// <summary>
   /// Blend rate per second: 0.2 gives a five-second transition, and SetTargetMode's 1.3 gives
   /// about 0.77 s.
   /// </summary>
   float propnSpeed = 0.2f;  
   
   /// <summary>
   /// The mode whose blend is in progress. LateUpdate sets it, never to FREEMODE, and setView or
   /// SetTargetMode reset it to -1 to force a fresh transition.
   /// </summary>
   public int activeMode = -1;
   public float xSwipeSpeed = 10f; 
   public float ySwipeSpeed = 10f;  
   /// <summary>
   /// Divides the view distance on touch devices, so 2 halves it. It is kept between zoomMin and
   /// zoomMax.
   /// </summary>
   public float iosZoomRatio = 1f;  
   
    Ray ray;
	Vector2 lastSwipePos;
	float lastPinchDist;
	float pinchDist;
	bool pinching;
   /// <summary>
   /// Scales the blend factor. At 2 on touch devices the clamped lerps reach their target once the
   /// smoothstep passes 0.5, at the midpoint of propn.
   /// </summary>
   float lerpSpeed = 1f;

    /// <summary>
    /// Floors the state controller's suggested distance at viewComfortableDistance, so 120 becomes
    /// 300 with the default.
    /// </summary>
    float getTargetedDistance(int followFirstBoats)
    {
		return Mathf.Max(stateLink.getTargetedDistance(followFirstBoats),viewComfortableDistance);
    }

    Vector3 getAverageFirst ( int followFirstBoats)
    {
        return stateLink.getAverageFirst(followFirstBoats);
    }

    /// <summary>
    /// Links to the StateController on the object tagged "Engine". When a StartupConfig is present,
    /// its min/max viewport bounds become the camera Rect, so x from 0 to 0.5 gives the left half
    /// of the screen.
    /// </summary>
    void Awake()
    {
    	stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
        StartupConfig startupparams = GameObject.FindWithTag("StartupConfig").GetComponent<StartupConfig>();
        if (startupparams)
        {
            GetComponent<Camera>().rect = new Rect(startupparams.viewportXMin, startupparams.viewportYMin, startupparams.viewportXMax - startupparams.viewportXMin, startupparams.viewportYMax - startupparams.viewportYMin);
        }

        transformLink = transform;
    }

    // Use this for initialization
    void Start()
    {
 
   		// Touch platforms blend twice as fast and accept swipes anywhere. Below 1024 pixels wide,
   		// swipes also turn 1.5 times faster, so 10 becomes 15.
   		if( Application.platform == RuntimePlatform.IPhonePlayer ||
   			Application.platform == RuntimePlatform.Android )
   		{
   			lerpSpeed = 2f; 
			touchArea = new Rect(0,0, Screen.width, Screen.height);
			if( Screen.width < 1024)
			{
				xSwipeSpeed *= 1.5f;
				ySwipeSpeed *= 1.5f;
			}
   		}
   		
        // Seeds yaw and pitch from the starting orientation so the first free orbit continues from
        // it.
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;

    }
    
    /// <summary>
    /// Makes the next incrementProp return 1, so the current transition completes in one frame.
    /// </summary>
    public void overrideLerp(float p)
    {
    	direct = true;
    }

    /// <summary>
    /// Steps the zoom offset by 0.1 × zoomSpeed, which is 0.02 by default; true moves closer. The
    /// offset only takes effect in the FREEMODE distance.
    /// </summary>
    public void ZoomIn(bool zoomPlus)
    {
        if (zoomPlus)
        {
            additiveDist -= 0.1f * zoomSpeed;
        }
        else
        {
            additiveDist += 0.1f * zoomSpeed;
        }
    }

    /// <summary>
    /// Speed trials (format 0) have no blue/yellow pair, so the blue view becomes target mode.
    /// Choosing the view already active, or -1, replays it from the current pose, but only after
    /// the running blend has finished.
    /// </summary>
    public void setView(int view)
    {
        if (stateLink.getRaceFormat() == 0 && view == BLUEBOAT)			//speedtrials no blue yellow
            view = TARGETMODE;
        if( activeMode != TARGETMODE)
			additiveDist = 0.0f;
        // Copying activeMode into mode and clearing activeMode makes LateUpdate see a mismatch and
        // take a fresh snapshot of the same view.
        if (view == -1)
        {
            if (!Mathf.Approximately(propn, 1f))
                return;
            mode = activeMode;
            activeMode = -1;
            random = false;
        }
        else
        {
            if (view == RANDOM)
            {
                random = true;
            }
            else
            {
                if (view != activeMode)
                {
                    mode = view;
                    random = false;
                }
                else
                {
                    setView(-1);
                }
            }
        }
    }
    
    public void setCoastlineViewTarget(Vector3 targ)
    {
    	coastlineViewTarget = targ;
    }


    /// <summary>
    /// Random.Range with int bounds excludes the upper one, so this picks among COURSE through
    /// YELLOWBOAT (2 to 9), never COASTLINE, RANDOM or the free modes.
    /// </summary>
    void randomSwitch()
    {
        if (random)
        {
            mode = Random.Range(COURSE, RANDOM);
            additiveDist = 0.0f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (BreakCycle)
            return;
        
    	modeCopy = mode;

        // Clip planes grow with camera height: at a height of 100 the near plane is 26 and the far
        // plane is 41000.
        GetComponent<Camera>().nearClipPlane = (1f + 0.25f * transformLink.position.y);
        GetComponent<Camera>().farClipPlane = (40000f + 10f * transformLink.position.y);

        // The timer runs even when random is off; randomSwitch then does nothing.
        randomTimeOutCount += Time.deltaTime;
        if (randomTimeOutCount > randomTimeOut)
        {
            randomSwitch();
            randomTimeOutCount = 0;
        }
    }
    
    /// <summary>
    /// Jumps to TARGETMODE around trans with a fast 1.3-per-second blend. Clearing activeMode
    /// forces a new snapshot even if TARGETMODE was already active, and freeZoom re-enables the
    /// automatic zoom-in in getTargetDistance.
    /// </summary>
    public void SetTargetMode(Transform trans)
    {
    	freeZoom = true;
    	Debug.Log("Setting target");
    	
    	targetModeFocus = trans;
    	propn = 0;	//full swing
    	propnSpeed = 1.3f;
    	mode = TARGETMODE;
    	activeMode = -1;
    }

    /// <summary>
    /// Returns the next propn without storing it. The direct flag is one-shot and is cleared here.
    /// </summary>
    float incrementProp(float scale)
    {
        if( direct)
		{
			direct = false;
			return 1;
		}
		else
			return Mathf.Clamp(propn + scale * Time.deltaTime, 0f, 1f);
    }

    void LateUpdate ()
    {
        if (BreakCycle)
            return;
        
        // FREEMODE is excluded so the hand-off does not restart the blend. propn stays at 1, and
        // swingCamera keeps using the last snapshot fully blended.
        if (activeMode != mode && mode != FREEMODE)
        {
            startRot = transformLink.rotation;
            startDist = distance;
            startFocus = focus;
            propn = 0;
            activeMode = mode;
        }
        else
        {
            if (random)
            {
                propn = incrementProp(0.1f);
            }
            else
            {
                propn = incrementProp(propnSpeed);
            }
        }

        float distVal;
        // Smoothstep of propn that eases in and out: 0.25 gives 0.156, and 0.5 gives 0.5.
        float softCoef = propn * propn * (3-2*propn);


            switch (mode)
            {
 

                //cases 1-6 end with break because they set the camera already
                case COASTLINE:
                    // Fixed near-vertical view of a configurable point from coastlineViewHeight.
                    // keepMode holds it until another view is chosen.
                    CURRENTTARGET = TARGETCOURSE;
                    keepMode = true;
                    x = 0;
                    y = 85f;
                    swingCamera(x, y, coastlineViewTarget, coastlineViewHeight, softCoef);

                    break;

                case COURSE:
                    CURRENTTARGET = TARGETCOURSE;
                    keepMode = true;
                    x = 0;
                    y = 85f;
                    
                    // Returning skips positioning for this frame; the switch to OVERHEAD starts
                    // its own transition on the next LateUpdate.
                    if (!stateLink.hasBoats()) // no boats yet
                    {
                        mode = OVERHEAD;
                        return;
                    }
                    try
                    {
                        Vector3[] leg = stateLink.getLegEnds();
                        Vector3 primaryPoint = leg[0];
                        Vector3[] targets = new Vector3[2]{Vector3.zero, leg[1]};
                        if (primaryPoint == Vector3.zero)
                        {
                            mode = OVERHEAD;
                            return;
                        }
                        // Frames the midpoint of the current leg from 1.1 times its length. Ends
                        // (100,0,0) and (100,0,400) give focus (100,0,200) at distance 440.
                        swingCamera(x, y, (primaryPoint + targets[1]) / 2.0f, 1.1f * (primaryPoint - targets[1]).magnitude, softCoef);
                    }
                    catch (System.Exception)
                    {
                        mode = OVERHEAD;
                        return;
                    }
                    break;
 
                // Top-down view of the leading group, aligned to the course angle, at no less than
                // minDist or the comfortable distance. With keepMode off it hands off to FREEMODE
                // when the blend ends or, on touch devices, at the first touch.
                case OVERHEAD:
                    CURRENTTARGET = TARGETCENTRE;
                    keepMode = false;	//need fast pans
                    distanceMultiplier = 1f;
                    additiveDist = 0.0f;
                    x = stateLink.getCourseAngle();
                    y = 85f;
                    if (stateLink)
                        distVal = Mathf.Max(minDist, getTargetedDistance(followFirstBoats));
                    else
                        distVal = minDist + 20.0f;
                    swingCamera(x, y, getAverageFirst(followFirstBoats), distVal, softCoef);

                    break;
 
                case SIDE:
                    CURRENTTARGET = TARGETCENTRE;
                    keepMode = false;	//need fast pans
                    distanceMultiplier = 1f;
                    // Yaw is taken relative to the wind at the low yviewangle pitch. +90 here
                    // gives a side-on view, and +180 and +0 in the cases below give downwind and
                    // upwind views.
                    x = stateLink.getWindRot() + 90;  //const
                    y = yviewangle;

                    if (stateLink)
                        distVal = Mathf.Max(minDist, getTargetedDistance(followFirstBoats));
                    else
                        distVal = minDist + 20.0f;
                    swingCamera(x, y, getAverageFirst(followFirstBoats), distVal, softCoef);

                    break;
 
                case DOWNWIND:
                    CURRENTTARGET = TARGETCENTRE;
                    keepMode = false;	//need fast pans
                    distanceMultiplier = 1f;
                    x = stateLink.getWindRot() + 180;
                    y = yviewangle;
                    if (stateLink)
                        distVal = Mathf.Max(minDist, getTargetedDistance(followFirstBoats));
                    else
                        distVal = minDist + 20.0f;
                    swingCamera(x, y, getAverageFirst(followFirstBoats), distVal, softCoef);

                    break;
 
                case UPWIND:
                    CURRENTTARGET = TARGETCENTRE;
                    keepMode = false;	//need fast pans
                    distanceMultiplier = 1f;
                    x = stateLink.getWindRot();
                    y = yviewangle;
                    if (stateLink)
                        distVal = Mathf.Max(minDist, getTargetedDistance(followFirstBoats));
                    else
                        distVal = minDist + 20.0f;
                    swingCamera(x, y, getAverageFirst(followFirstBoats), distVal, softCoef);
                    break;
 
                case CLOSEST:
                    // This view has no framing of its own and redirects to OVERHEAD, whose
                    // transition begins on the next frame.
                    mode = OVERHEAD;
                    break;
 
                case BLUEBOAT:
                if (stateLink.getRaceFormat() == 0)
                    mode = OVERHEAD;
                CURRENTTARGET = TARGETBLUE;
                    keepMode = true;	//need fast pans
                    // Yaw is the bearing from blue to yellow plus 20 degrees. The camera sits 60
                    // units behind the blue boat, slightly off-axis, looking past a point 17 units
                    // above it toward the yellow boat.
                    Vector3 blueBoatPos = stateLink.getBlueBoatPos();
                    Vector3 otherBoatVec = stateLink.getYellowBoatPos() - blueBoatPos;
                    x = Quaternion.FromToRotation(Vector3.forward, otherBoatVec).eulerAngles.y + 20;
                    y = yviewangle;
                    swingCamera(x, y, blueBoatPos + new Vector3(0f, 17f, 0f), 60f, softCoef);
                    break;
 
                case YELLOWBOAT:
                if (stateLink.getRaceFormat() == 0)
                    mode = OVERHEAD;
                    CURRENTTARGET = TARGETYELLOW;
                    keepMode = true;	//need fast pans
                    // Mirror of the blue view, placing the camera behind the yellow boat and
                    // looking toward the blue one.
                    Vector3 yellowBoatPos = stateLink.getYellowBoatPos();
                    Vector3 otherBoatVec2 = stateLink.getBlueBoatPos() - yellowBoatPos;
                    x = Quaternion.FromToRotation(Vector3.forward, otherBoatVec2).eulerAngles.y + 20;
                    y = yviewangle;
                    swingCamera(x, y, yellowBoatPos + new Vector3(0f, 17f, 0f), 60f, softCoef);
                    break;
 





                case TARGETMODE:
                	CURRENTTARGET = TARGETTARGET;
                    keepMode = false;	//need fast pans
                    distanceMultiplier = 1f;
                    // Target mode shares FREEMODE's input handling, focused on targetModeFocus
                    // through TARGETTARGET.
                    goto case FREEMODE;

                case FREEMODE:
                    // The base distance comes from getTargetDistance, which also reacts to scroll
                    // and pinch input.
                    distVal = getTargetDistance();

                    if (mouseInScreen())
                    {
                        if (Application.platform == RuntimePlatform.IPhonePlayer ||
                            Application.platform == RuntimePlatform.Android)
                        {
                            if (!BreakCycle)
                            {
                                Vector2 swipeDelta = GetSwipe();
                                // Swipe deltas are in pixels and are scaled by the swipe speeds;
                                // an upward drag lowers the pitch.
                                x += swipeDelta.x * xSwipeSpeed;
                                y -= swipeDelta.y * ySwipeSpeed;
                            }
                        }
                        else
                        {
                            // On desktop, orbiting needs the left button held, and the mouse axes
                            // are scaled by xSpeed and ySpeed.
                            if (Input.GetMouseButton(0))
                            {
                                x += Input.GetAxis("Mouse X") * xSpeed;
                                y -= Input.GetAxis("Mouse Y") * ySpeed;
                            }
                        }
                    }
                    // Keeps pitch within yMinLimit to yMaxLimit, which is 1° to 90° by default.
                    y = ClampAngle(y, yMinLimit, yMaxLimit);
					
					// The scroll wheel and the +/= and - keys adjust the zoom offset; scrolling
					// forward moves closer.
					additiveDist -= Input.GetAxis("Mouse ScrollWheel") * zoomSpeed;
					if(Input.GetKey(KeyCode.Plus) || Input.GetKey(KeyCode.Equals)) 
						additiveDist -= 0.1f * zoomSpeed;
					if(Input.GetKey(KeyCode.Minus)) 
						additiveDist += 0.1f * zoomSpeed;
					
					
                   // Keeps the total distance between minDist and 5000 + 2 × distVal. With distVal
                   // 300 and minDist 30, additiveDist is limited to -270 to 5300, giving a
                   // distance of 30 to 5600.
                   additiveDist = Mathf.Clamp(additiveDist, (minDist-distVal), 5000 + distVal);
                   swingCamera(x, y, getTarget(), distVal + additiveDist, softCoef);

                    break;  //no targeted distance or focus needed
                default:
                    break;
        }
        if (transformLink.position.y < 0f)
            Debug.Log("less than zero");
    }

    /// <summary>
    /// In a desktop window, input counts only when the pointer is more than 70 pixels from the left
    /// and bottom edges and inside the screen. Fullscreen and touch devices always accept it.
    /// </summary>
    bool mouseInScreen()
    {
        if (Screen.fullScreen)
            return true;
        else if (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.Android)
            return true;
        else
            return (Input.mousePosition.x > 70f) && (Input.mousePosition.x < Screen.width) && (Input.mousePosition.y > 70f) && (Input.mousePosition.y < Screen.height);
    }
    
    /// <summary>
    /// The parameters x and y shadow the fields. In FREEMODE, distance eases toward targDist at
    /// lerpSpeed × 10 per second and focus snaps; otherwise distance and focus blend from the
    /// LateUpdate snapshot.
    /// </summary>
    void swingCamera(float x, float y, Vector3 targFocus, float targDist, float softProp)
    {
        if (mode == FREEMODE)
        {
            distance = Mathf.Lerp(distance, targDist, lerpSpeed * 10f * Time.deltaTime);
            focus = targFocus;
        }
        else
        {
            distance = Mathf.Lerp(startDist, targDist, lerpSpeed * softProp);
            focus = Vector3.Lerp(startFocus, targFocus, lerpSpeed * softProp);
        }

        targetRot = Quaternion.Euler(y, x, 0f);
        // Once propn is 1 this yields targetRot directly, so FREEMODE input turns the view without
        // easing.
        transformLink.rotation = Quaternion.Lerp(startRot, targetRot, lerpSpeed * softProp);

        // Places the camera distance units behind the focus along the rotation's forward axis.
        transformLink.position = transformLink.rotation * new Vector3(0.0f, 0.0f, -distance) + focus;
        transformLink.LookAt(focus);

		if( Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.Android )
		{
  			// On touch devices, a touch during the blend of a non-kept view hands control to
  			// FREEMODE at once. iosZoomRatio is then set so the current distance carries over:
  			// targeted 600 with distance 400 gives 1.5.
  			if(propn>0 && !keepMode && Input.touchCount>0)
				mode = FREEMODE;
				
			iosZoomRatio = getTargetedDistance(followFirstBoats)/distance;
			
		}
		// Non-kept views become FREEMODE once the blend completes.
		if(Mathf.Approximately(propn,1f) && keepMode==false)
			mode = FREEMODE;	
    }

    /// <summary>
    /// Focus for FREEMODE. Blue and yellow targets sit 17 units above their boat, and TARGETTARGET
    /// follows targetModeFocus while it exists. Every other value uses getAverageFirst for
    /// followFirstBoats.
    /// </summary>
    Vector3 getTarget()
    {
        switch (CURRENTTARGET)
        {
            case TARGETCENTRE: return getAverageFirst(followFirstBoats);
            case TARGETCOURSE: return getAverageFirst(followFirstBoats);
            case TARGETBLUE:
                return stateLink.getBlueBoatPos() + new Vector3(0f,17f,0f);

            case TARGETYELLOW:
                return stateLink.getYellowBoatPos() + new Vector3(0f,17f,0f);

            case TARGETMARK: return getAverageFirst(followFirstBoats);
            case TARGETTARGET:
            	if(targetModeFocus)
            		return targetModeFocus.position;
            	else
            		return getAverageFirst(followFirstBoats);
            default:
            	return getAverageFirst(followFirstBoats);
        }
    }

   /// <summary>
   /// Acts only in random mode, where it interrupts the rotation with the side view.
   /// </summary>
   public void pingCamera()
   {  
      if(random)
      {
         mode = SIDE;
         additiveDist = 0.0f;
      }
   }


    /// <summary>
    /// Base distance for FREEMODE, chosen by target. With a focus, TARGETTARGET zooms in
    /// automatically until the user first scrolls or uses two fingers. That first scroll turns the
    /// current distance into an additiveDist offset from the targeted distance so the view does not
    /// jump.
    /// </summary>
    float getTargetDistance()
    {
        float dist = 0f;
        switch (CURRENTTARGET)
        {
            case TARGETCOURSE: dist = coastlineViewHeight; break;
            case TARGETTARGET:
            	if(!targetModeFocus)
            		dist = Mathf.Max(minDist,maxHeight);
            	else
            	{
					if(Input.GetAxis("Mouse ScrollWheel") != 0f)
					{
						if(freeZoom)
							additiveDist = distance - getTargetedDistance(followFirstBoats);
						freeZoom = false;	//stop zooming on new target
					}
					if(Input.touchCount == 2)
						freeZoom = false;
					
					if(freeZoom)
					{
						if(Application.platform == RuntimePlatform.IPhonePlayer ||
						   Application.platform == RuntimePlatform.Android )
						{
							// Each frame of free zoom multiplies the ratio by 1.2, reaching
							// zoomMax of 15 from 1 in about 15 frames. This pulls the default
							// distance down to a fifteenth, but no closer than minDist.
							iosZoomRatio = Mathf.Clamp(iosZoomRatio * 1.2f, zoomMin, zoomMax);
							goto default;
						}
						else
							dist = Mathf.Min(minDist,maxHeight);
					}
					else
						goto default;
            	}
            	break;
            case TARGETBLUE: goto case TARGETYELLOW;
            case TARGETYELLOW: dist = 60f; break;

            case TARGETMARK: goto default;
            case TARGETCENTRE: goto default;
            default:
                if (stateLink)
                    dist = Mathf.Max(minDist, getTargetedDistance(followFirstBoats) * distanceMultiplier);
                else
                    dist = minDist + 20.0f;

                break;
        }
        if( Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.Android )
		{
			iosZoomRatio *= GetPinchRatio();
			iosZoomRatio = Mathf.Clamp(iosZoomRatio, zoomMin, zoomMax);

			// On touch devices the pinch-adjusted ratio divides the distance. dist 600 with ratio
			// 2 gives 300, the 0.4 floor gives 1500, and minDist is the lower bound.
			return Mathf.Max((dist/iosZoomRatio), minDist);
		}
		else
			return dist;
    }
    
    /// <summary>
    /// While exactly one finger touches, returns the pixel movement of finger 0 since the last
    /// call. Began records the start so the first frame gives no jump, and Ended passes on the last
    /// bit of movement.
    /// </summary>
    Vector2 GetSwipe()
    {
    	Vector2 swipeDelta = Vector2.zero;
    	if( Input.touchCount == 1)
    	{
			foreach( Touch touch in Input.touches)
			{
				swipeDelta = Vector2.zero;
				if( touch.fingerId == 0)
				{
					if( touch.phase == TouchPhase.Began)
						lastSwipePos = touch.position;
					if( touch.phase == TouchPhase.Moved)
					{
						swipeDelta = touch.position - lastSwipePos;
						lastSwipePos = touch.position;	
					}
					if( touch.phase == TouchPhase.Ended)
						swipeDelta = touch.position - lastSwipePos;
				}
			}
		}
		return swipeDelta;
    }

	/// <summary>
	/// While two fingers are down, returns the ratio of the current finger spread to the previous
	/// one, and 1 otherwise. Going from 200 to 220 pixels apart gives 1.1, which grows iosZoomRatio
	/// and brings the camera in by about 9%.
	/// </summary>
	public float GetPinchRatio()
	{
		float ratio = 1f;
		if( Input.touchCount == 2)
		{
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);
			
			if( t1.phase == TouchPhase.Began || t2.phase == TouchPhase.Began)
			{
				lastPinchDist = Vector2.Distance(t1.position, t2.position);
				pinching = true;
			}
			if( t1.phase == TouchPhase.Moved || t2.phase == TouchPhase.Moved)
			{
				// If the pinch began before tracking did, the first move only records the
				// baseline.
				if(!pinching)
				{
					lastPinchDist = Vector2.Distance(t1.position, t2.position);
					pinching = true;
				}
				else
				{
					pinchDist = Vector2.Distance(t1.position, t2.position);
					ratio = pinchDist/lastPinchDist;
					lastPinchDist = pinchDist;
				}
			}
			if( t1.phase == TouchPhase.Ended || t2.phase == TouchPhase.Ended)
				pinching = false;
		}
		return ratio;
	}

    /// <summary>
    /// Wraps the angle by at most one turn, then clamps, so -370 becomes -10 before being clamped
    /// to min.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
