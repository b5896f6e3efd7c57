using UnityEngine;

/// <summary>
/// This is an abstract class for all camera behaviours.
/// </summary>
/// <remarks>Extend this class to produce new behaviors for the camera, e.g. a repelling camera to avoid obstructions</remarks>
public abstract class CameraBehaviour : MouseInputReceiver  {


    #region Properties

    protected Vector3 startPosition = Vector3.zero;
	protected Quaternion startRotation = Quaternion.identity;


#endregion
    


    protected Camera cam;

protected Transform camTrans;

protected CameraBehaviourCallback Complete;



    public Vector3 focus = Vector3.zero;



#region Properties





    public bool Run { get; set; }



    public Vector3 Position {

        get { return this.camTrans.position; }

    }



    public Quaternion Rotation {

        get { return this.camTrans.rotation; }

    }


    public CameraBehaviourCallback CompleteCallback {

        set { this.Complete = value; }

    }

    #endregion


        




/// <summary>
/// Takes the camera's current pose as the start pose, so anything built from this constructor
/// begins exactly where the camera already is.
/// </summary>
public CameraBehaviour(Camera cam) {

        this.cam = cam;

        this.camTrans = cam.transform;

    this.startPosition = this.camTrans.position;

    this.startRotation = this.camTrans.rotation;

}



/// <summary>
/// Uses the given start pose instead of the camera's current one. The camera is not moved until the
/// first UpdateCam.
/// </summary>
public CameraBehaviour(Camera cam, Vector3 startPosition, Quaternion startRotation) {

    this.startPosition = startPosition;

    this.startRotation = startRotation;

    this.cam = cam;

    this.camTrans = cam.transform;

}



/// <summary>
/// Derives the start rotation from looking at startFocus. If startFocus equals startPosition the
/// look direction is zero, which LookRotation cannot orient.
/// </summary>
public CameraBehaviour(Camera cam, Vector3 startPosition, Vector3 startFocus){
    Vector3 relativePos = new Vector3();
    relativePos = startFocus - startPosition;
    Quaternion rotation = Quaternion.LookRotation(relativePos);

    this.startPosition = startPosition;
    this.startRotation = rotation;
    this.cam = cam;
    this.camTrans = cam.transform;
}
    // Update is called once per frame
    public abstract void UpdateCam();

    public virtual void LateUpdateCam() { }

    public abstract Vector3 camTarget();

    public abstract bool ReceiveMouseButton(int mb, MouseButtonAction action);

    public abstract bool ReceiveMouseScroll(float scrollValue);

    public abstract bool RecieveGUIZoom(float thisZoom);


    // these convenience functions cleanly "S" the curves
    public static float SCurve(float t) {
        // Smoothstep: 0 maps to 0 and 1 maps to 1 with zero slope at both ends, so motion eases in
        // and out. For example 0.25 gives 0.15625 and 0.5 gives 0.5.
        return t * t * (3f - 2f * t);
    }



    /// <summary>
    /// Wraps by a single 360 at most, then clamps to [min, max]. Callers pass limits in degrees.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max) {

        if (angle < -360F)

            angle += 360F;

        if (angle > 360F)

            angle -= 360F;

        return Mathf.Clamp(angle, min, max);

    }


    /// <summary>
    /// Touch-only horizontal drag at half the first touch's pixel delta. Returns 0 when there is no
    /// touch; xSpeed is not applied here.
    /// </summary>
    protected virtual float InputX(float xSpeed) {
        if(Input.touchCount>0){
            return Input.touches[0].deltaPosition.x*0.5f ;

        }
        else return 0;
        
    }



    /// <summary>
    /// Vertical counterpart of InputX, with the same half scaling and the same 0 result when there
    /// is no touch.
    /// </summary>
    protected virtual float InputY(float ySpeed) {
        if(Input.touchCount>0){
            return Input.touches[0].deltaPosition.y*0.5f ;

        }else return 0;
    }


}



/// <summary>
/// Glides from the start pose to the end pose over timeInterval seconds, then calls Complete. It
/// only moves while Run is true.
/// </summary>
public class CameraTransition : CameraBehaviour {




#region Propers

    protected Vector3 endPosition = Vector3.zero;

    protected Quaternion endRotation = Quaternion.identity;

    protected float  time = 0;

    protected float  timeInterval = 1f;

#endregion



    /// <summary>
    /// Starts from wherever the camera currently is.
    /// </summary>
    public CameraTransition(Camera cam, Vector3 endPosition, Quaternion endRotation, float timeInterval) : base(cam) {

        this.endPosition = endPosition;

        this.endRotation = endRotation;

        this.timeInterval = timeInterval;

    }



    public CameraTransition(Camera cam, Vector3 startPosition, Vector3 endPosition, Quaternion startRotation,
		Quaternion endRotation, float timeInterval) : base(cam, startPosition, startRotation) {

        this.endPosition = endPosition;

        this.endRotation = endRotation;

        this.timeInterval = timeInterval;

    }



    /// <summary>
    /// Clears Run before invoking the callback, so a callback that removes this behaviour leaves it
    /// inactive.
    /// </summary>
    protected void Finish() {

        this.Run = false;


        if (this.Complete != null) {

            this.Complete(this);

        }
    }

	public override Vector3 camTarget(){
		Ray ray1 = this.cam.ViewportPointToRay(new Vector3(0.5f,0.5f,0f));
		// Point where the screen-centre ray meets the plane y = 0, stepping back along the ray by
		// height divided by the ray's y component.
		Vector3 idealCamTarget = this.cam.transform.position- ray1.direction*(this.cam.transform.position.y/ray1.direction.y);
		return idealCamTarget;
	}


    public override void UpdateCam() {

        if (!this.Run) {
            return;

        }



        // Normalised time through the eased curve. The clamp holds s at 1 once time passes
        // timeInterval, so the end pose is reached exactly.
        float s = SCurve(Mathf.Clamp01(this.time / this.timeInterval));



        this.camTrans.position = Vector3.Lerp(startPosition, endPosition, s);

        this.camTrans.rotation = Quaternion.Lerp(startRotation, endRotation, s);


        // Finish runs in the same frame the end pose is written. Time still advances afterwards,
        // but Run blocks further updates.
        if (Mathf.Approximately(s, 1.0f)) {

            Finish();

        }



        this.time += Time.deltaTime;



		// This adjusts the clipping planes. The biggest issue is whether or not parts of the sea should be visible when zoomed out
        // from a very high altitude, since visibility so far away could be a problem due to the curvature of the earth
        float h = cam.transform.position.y;
        float clipDistFOV = Mathf.Cos((cam.fieldOfView * 0.5f) * Mathf.Deg2Rad);
        float _near = 10; //clipping planes
        // Distance to the horizon over a sphere of radius 6.38e6, sqrt(2hR + h²). At h = 100 this
        // is about 35,720. Below the surface a fixed 20000 is used instead.
        float _far = h < 0? 20000 :(float) System.Math.Sqrt(2 * h * 6.38e6 + h * h);
        float mapMaxAlt = -20;
        Ray viewEdge = cam.ViewportPointToRay(new Vector3(0.5f, 1f, 0f));//top of camera viewing angle
        // Distance along the top edge of the view to the plane at mapMaxAlt. It is negative when
        // that edge points upward, and the check below then ignores it.
        float dist = (mapMaxAlt - h) / viewEdge.direction.y;
        //apply fov constant
        dist *= clipDistFOV;
        // The far plane only shrinks to the point where the top of the view hits the plane; it
        // never grows beyond the horizon distance.
        if (dist > 0 && dist < _far) _far = dist;
        this.cam.nearClipPlane = _near;
        this.cam.farClipPlane = _far;
    }

	//Reverse one way in which the near-clipping plane can mess with the transition, percentage wise to how high above the terrain the camera is.

	public override void LateUpdateCam(){
		// Runs after UpdateCam has set the planes, and only refines the near plane. Nothing
		// changes when there is no terrain.
		CTerrainObject terrain = GlobalSettings.Instance.TheTerrain;
		if(terrain){
			float h2;
			float h = cam.transform.position.y;
			float _near = cam.nearClipPlane;
			float _far = cam.farClipPlane;
			float clipDistFOV = Mathf.Cos((cam.fieldOfView * 0.5f) * Mathf.Deg2Rad);
			//check if NEAR plane should be updated based on clipping of cross on terrain
			float near2 = terrain.GetNearClipOfDrawnQuads();
			// Terrain-based near distance is accepted only when it lies between the current near
			// and far planes.
			if ((near2 > _near) && (near2 < _far)) _near = near2;
			//check if horizon is within camera view. If it is, then set to height 0
			float altitude = 0;
			if (h >  altitude) {
				Ray viewEdge = cam.ViewportPointToRay(new Vector3(0.5f, 0f, 0f));//bottom of camera viewing angle
				// Distance along the bottom view edge to sea level, scaled by the cosine of half
				// the FoV. It can only pull the near plane closer.
				h2 = (altitude - h) / viewEdge.direction.y;
				h2 *= clipDistFOV;
				if (h2 > 0 && h2 < _near) _near = h2;
			}
			// Caps near at half the camera height, e.g. 40 at y = 80, so the surface just below
			// stays in view.
			_near = Mathf.Min(cam.transform.position.y/2, _near);
			//set new near plane
			cam.nearClipPlane = _near;
		}
	}


	public override bool RecieveGUIZoom(float thisZoom){
		return false;
	}


	public override bool ReceiveMouseButton(int mb, MouseButtonAction action){
		return false;
	}
	public override bool ReceiveMouseScroll(float scrollValue){
		return false;
	}



}
	



/// <summary>
/// Orbit camera: the right button or Ctrl plus the left button rotates, the left button alone pans,
/// and scrolling zooms toward the cursor. Inputs set targets that the current values ease toward.
/// </summary>
public class MousePanRotateZoom : CameraBehaviour {



    #region Properties

    /// <summary>
    /// Hides the base focus, so code holding a CameraBehaviour reads the base field, not this one.
    /// </summary>
    public new Vector3 focus;

    public float panSpeed = 0.035f;
    
	public float distance = 400000f;

    public float xSpeed = 250.0f;
    
	public float ySpeed = 120.0f;
    
	public float minZoom = 25f;
    
	public float maxZoom = 500000f;

    public float zoomSpeed = 1f;
    
	public float yMinLimit = 2f;
    
	public float yMaxLimit = 90f;

    public float x = 90f;
    
	private float tanTheta;


    public  float y = 0.0f;



    private float zoomFactor = 1f;

    private float targetDist;

    private float targetX;

    private float targetY;

    private Vector3 targetFocus;

    private Vector3 position;

    #endregion





    /// <summary>
    /// Starts from the start rotation's Euler angles with a target distance of 100. targetFocus
    /// starts at startPosition.
    /// </summary>
    protected void Setup() {
		Vector3 angles = startRotation.eulerAngles;

		this.x = targetX = angles.y;

		this.y = targetY = angles.x;

        this.targetDist = 100f;


        this.targetFocus = startPosition;

		// Note that we want to know how wide a 2 pixel window is,
		// so fieldOfView is only the vertical FoV/2. The y focus of the camera is
		// one unit from the camera. The tangent is the ratio of opposite/adjacent.
		// If the FoV is doubled, then the opposite is the width of the 2 pixel window.
		// Therefore:
		// tan = 2 pixels / 2 units
		// So, a distance of 1 unit will have a window width of 2 pixels
		// That explains the equation below.
		this.tanTheta = Mathf.Tan(cam.fieldOfView / 2f * Mathf.Deg2Rad);
	}





    public MousePanRotateZoom(Camera cam) : base(cam) {

        Setup();

    }



    public MousePanRotateZoom(Camera cam, Vector3 startPosition, Quaternion startRotation)

        : base(cam, startPosition, startRotation) {

        Setup();

    }
	public override Vector3 camTarget(){
		return focus;
	}
    public override  void UpdateCam()
    {
		// Zoom toward the point under the mouse on the plane at focus height. A factor of 0.9
		// shrinks distance by 10% and moves the focus 10% toward that point.
		if (this.zoomFactor != 1f) {
			Vector3 desiredTarget = this.targetFocus;
			Ray mouseRay = this.cam.ScreenPointToRay (Input.mousePosition);
			// Rays flatter than -0.1 in y are skipped, keeping the hit point from running off
			// toward the horizon.
			if (mouseRay.direction.y < -0.1f) {
				float dist = (this.focus.y - mouseRay.origin.y) / mouseRay.direction.y;
				if (dist > 0f) {
					desiredTarget = mouseRay.GetPoint (dist);
				}
			}
		
			Vector3 sub = desiredTarget - this.targetFocus;
			sub *= this.zoomFactor;
			this.targetFocus = desiredTarget - sub;
			this.targetDist *= this.zoomFactor;
		}		
		// Clamped every frame, so targets set by input never leave the zoom and pitch limits.
		this.targetDist = Mathf.Clamp (this.targetDist, this.minZoom, this.maxZoom);
		this.targetY = CameraBehaviour.ClampAngle (this.targetY, this.yMinLimit, this.yMaxLimit);
		
		
		// Exponential easing: at 60 fps each value covers about 1/6 of the remaining gap per
		// frame.
		this.focus = Vector3.Lerp(this.focus,               this.targetFocus,           10 * Time.deltaTime);
		this.distance = Mathf.Lerp (this.distance, this.targetDist, 10 * Time.deltaTime);
		this.y = Mathf.Lerp (this.y, this.targetY, 10 * Time.deltaTime);
		this.x = Mathf.Lerp (this.x, this.targetX, 10 * Time.deltaTime);
		
		Quaternion rotation = Quaternion.Euler (this.y, this.x, 0f);
		// Places the camera `distance` behind the focus along the view direction, so the focus
		// stays at screen centre.
		this.position = rotation * new Vector3 (0f, 0f, -this.distance) + this.focus;
		
		camTrans.rotation = rotation;
		camTrans.position = this.position;
    }
    

    public override bool RecieveGUIZoom(float thisZoom)
    {
        return false;
    }
    public override  bool ReceiveMouseButton(int mb, MouseButtonAction action)
    {
        if(
            (
            (Input.GetKey(KeyCode.LeftControl) && (mb == 0 && action == MouseButtonAction.HELD)) ||
            (mb == 1 && action == MouseButtonAction.HELD)
            )
            )
        {
            if(InputManager.Instance.mouseFree()){
                this.targetX += Input.GetAxis("Mouse X") * this.xSpeed * 0.02f;
                this.targetY -= Input.GetAxis("Mouse Y") * this.ySpeed * 0.02f;
            }

        }
        else if(mb == 0 && action == MouseButtonAction.HELD)
        {
            // Pan step grows with distance and the tangent of half the FoV. At distance 1000 and a
            // 60° FoV, one axis unit moves about 20 units.
            float adjust = panSpeed * distance  * tanTheta;
            //The horizontal input should move the focus directly to the right on the screen, so the inputs
            //are rotated around the Y-axis by the camera's heading.
            float rotY = camTrans.eulerAngles.y * Mathf.Deg2Rad;
            float inputX = Input.GetAxis("Mouse X");
            float inputY = Input.GetAxis("Mouse Y");


            targetFocus.x -= adjust * (inputX * Mathf.Cos(rotY)   + inputY * Mathf.Sin(rotY));
            targetFocus.z -= adjust * (inputY * Mathf.Cos(rotY) - inputX * Mathf.Sin(rotY));
        }
        


        // Always reports the button as handled, even when nothing matched.
        return true;
    }
    public override  bool ReceiveMouseScroll(float scrollValue)
    {
		// Stored rather than applied. UpdateCam uses it every frame while it differs from 1.
		this.zoomFactor = 1f - (scrollValue * this.zoomSpeed);

        return true;
    }
}

    
    #region Actions

// Implement delegate to invoke end of transition

/// <summary>
/// Used in the CameraBehaviour class to make a simple callback when the behaviour has finished
/// </summary>
public delegate void CameraBehaviourCallback(CameraBehaviour cb);
#endregion
