/*
 * Drives an orbit camera around a focus point for a yacht race view. Mouse handlers change target
 * yaw, pitch and focus. Scroll and GUI calls set zoom factors. Each frame, UpdateCam pulls the
 * group centre and radius from CameraFramer, applies zoom and limits, and eases the focus. It then
 * places the camera on an orbit sphere, either snapping or blending while bLerpZero is set, and
 * picks clip planes. LateUpdateCam runs afterwards and only tightens the near plane using terrain
 * and water distances.
 */
using UnityEngine;

public class Camera_Follow : CameraBehaviour
{
	/// <summary>
	/// Passed unchanged to CameraFramer.getListBounds each time the group bounds are read.
	/// </summary>
	public int followTargets = 14;
	/// <summary>
	/// Set by setTargetAngle; UpdateCam blends toward it only while both bLerpAngle and bLerpZero
	/// are true.
	/// </summary>
	Quaternion targetAngle = new Quaternion();
	bool bLerpAngle;

	public float focusSpeed = 2.0f;
	public float panSpeed = 0.25f;

	public float distance = 10.0f;

	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;

	public float x = 0.0f;
	public float y = 0.0f;
	/// <summary>
	/// Tangent of half the vertical field of view, set in Setup, so right-drag panning covers more
	/// ground the farther the camera is.
	/// </summary>
	float tanTheta;

	public float minZoom = 50.0f;
	public float maxZoom = 4000.0f;

	public float zoomSpeed = 1.0f;

	public float yMinLimit = 15.0f;
	public float yMaxLimit = 89.5f;

	public bool doFocusPointRegrounding = true;
	public bool useTerrainClippingSuggestions = true;

	float targetDist;
	float targetX;
	float targetY;
	Vector3 targetFocus;

	/// <summary>
	/// Set by scroll and multiplied into targetDist every frame while it differs from 1; it is not
	/// reset here, so it keeps applying until a scroll value of 0 sets it back to 1.
	/// </summary>
	float zoomFactor = 1f;
	
	/// <summary>
	/// One-shot factor: UpdateCam applies it once, then resets it to 1.
	/// </summary>
	float guiZoomFactor = 1f;

	// In the event we are "dragginng" the editor using the mouse cursor. This will take care of it.
	bool draggingGroundPoint = false;
	/// <summary>
	/// World x, y, z of the ground point under the cursor when the right button went down; y is the
	/// focus height at that moment.
	/// </summary>
	double[] clickGroundPt = new double[3] {0,0,0};
	
	private Vector4 cameraLimits;
	private Vector3 localCameraOffset;
	protected Vector3 cameraCenter;
	protected float groupRadius;
	public bool bLerpZero = true;
	public bool bScaleZero = false;
	/// <summary>
	/// Blend progress from 0 to 1. With a 0.02 s frame and retargetSpeed 0.75 it grows by 0.015 per
	/// frame, so a blend takes about 67 frames.
	/// </summary>
	public float lerpValue = 0f;
	protected float retargetSpeed = 0.75f;
	
	public CTerrainObject terrain;
	
	public CameraFramer cameraInterfaceLink;
    private Vector3 position;

    /// <summary>
    /// These constructors give focus and distance defaults before Setup copies them into the
    /// targets.
    /// </summary>
    public Camera_Follow(Camera cam, CTerrainObject terrain) : base(cam)
    {
        this.terrain = terrain;
        focus.Set(444.7f, 122.5f, 328.4f);
        distance = 2000.0f;
        Setup();
    }
    public Camera_Follow(Camera cam, CTerrainObject terrain, Vector3 startPosition, Quaternion startRotation) : base(cam, startPosition, startRotation)
    {
        this.terrain = terrain;
        focus.Set(444.7f, 122.5f, 328.4f);
        distance = 2000.0f;
        Setup();
    }
    public Camera_Follow(Camera cam, CTerrainObject terrain, Vector3 startPosition, Vector3 startFocus) : base(cam, startPosition, startFocus)
    {
        this.terrain = terrain;
        Vector3 delta = new Vector3();
        delta = startFocus - startPosition;
        focus = startFocus;
        // For a start position (0,0,0) and focus (3,0,4) this gives a distance of 5.
        distance = delta.magnitude;
        Setup();
    }

    /// <summary>
    /// Restarts the blend toward the group bounds from lerpValue 0.
    /// </summary>
    public void setRetarget()
    {
        lerpValue = 0;
        bLerpZero = true;
        bScaleZero = true;
    }

    public void setTargetAngle(Quaternion newAngle)
    {
        bLerpAngle = true;
        // eulerAngles returns 0 to 360, so a pitch of -10 reads as 350 and clamps to yMaxLimit,
        // 89.5.
        newAngle = Quaternion.Euler(Mathf.Clamp(newAngle.eulerAngles[0], yMinLimit, yMaxLimit), newAngle.eulerAngles[1], newAngle.eulerAngles[2]);
        targetAngle = newAngle;
        bLerpZero = true;
        lerpValue = 0;
    }
    /// <summary>
    /// Must run after focus and distance are set, because it copies them and startRotation into the
    /// target fields.
    /// </summary>
    protected void Setup() {
		Vector3 angles = startRotation.eulerAngles;
		x = targetX = angles.y;
		y = targetY = angles.x;
		tanTheta = Mathf.Tan((cam.fieldOfView/2) * Mathf.Deg2Rad);

		targetDist = distance;
		targetFocus = focus;
		cameraInterfaceLink = CameraFramer.Instance;
	}
	
	protected virtual void getCameraInterfaceValues(){
		cameraInterfaceLink.getListBounds(out cameraCenter, out groupRadius, out cameraLimits, followTargets);
	}
	
	private Vector3 withinBounds(Vector3 thisVector, Vector4 theseBounds){
		float thisRadius = (new Vector2(theseBounds[0], theseBounds[2]) - new Vector2(theseBounds[1], theseBounds[3])).magnitude / 2;
		thisRadius = 0f;
		Vector3 thisPoint = new Vector3(((theseBounds[0]+theseBounds[1])/2),0,((theseBounds[2]+theseBounds[3])/2));
		if((thisVector - thisPoint).magnitude > thisRadius){
			return(thisPoint + (thisVector - thisPoint).normalized * thisRadius);
		}else{
			return thisVector;
		}
	}
	
	public override Vector3 camTarget(){
		return focus;
	}
	
	public override bool RecieveGUIZoom(float zoomIn){
		guiZoomFactor = zoomIn;
		return true;
	}

	/// <summary>
	/// Returns false unless the button is down or held this frame; otherwise it always returns
	/// true.
	/// </summary>
	public override bool ReceiveMouseButton(int mb, MouseButtonAction action) {
		if(!Input.GetMouseButtonDown(mb) && !Input.GetMouseButton(mb))
			return false;

		// Left drag, or Ctrl with right drag, orbits, but only while InputManager reports the
		// mouse as free.
		if ((Input.GetKey (KeyCode.LeftControl) && mb == 1 && action == MouseButtonAction.HELD) || (mb == 0 && action == MouseButtonAction.HELD)) {

			if(InputManager.Instance.mouseFree()){
				targetX += InputX (xSpeed);
				targetY -= InputY (ySpeed);
			}
		}
		else if ((mb == 1) && (action == MouseButtonAction.HELD)) {
			float dyawdeg = -0.1f * Input.GetAxis ("Mouse X");
			float dpitchdeg = -0.1f * Input.GetAxis ("Mouse Y");
			
			// Intersects the cursor ray with the horizontal plane at the clicked height and moves
			// the focus by the opposite of the shift, so the clicked point stays under the cursor.
			if (draggingGroundPoint) {
				if (dyawdeg != 0f || dpitchdeg != 0f) {
					Ray ray = cam.ScreenPointToRay (Input.mousePosition);
					// Rays that point down by 0.1 or less are ignored, because nearly flat rays
					// give huge hit distances.
					if (ray.direction.y < -0.1f) {
						// For origin y 100, plane y 0 and direction y -0.5, lambda is 200.
						double lambda = (clickGroundPt [1] - ray.origin.y) / ray.direction.y;
						if (lambda > 0) {
							double gx, gz;
							gx = ray.origin.x + lambda * ray.direction.x;
							gz = ray.origin.z + lambda * ray.direction.z;
							focus.x = (float)(focus.x - (gx - clickGroundPt [0]));
							focus.z = (float)(focus.z - (gz - clickGroundPt [2]));
							targetFocus.x = focus.x;
							targetFocus.z = focus.z;
						}
					}
				}
			} else {
				// Without a ground hit, screen deltas are rotated by the camera yaw into world x
				// and z; sideways motion is damped by 0.3.
				float xyfactor = panSpeed * distance * tanTheta;
				float yawrad = camTrans.eulerAngles.y * Mathf.Deg2Rad;
				float xdelta = dyawdeg * 0.3f;
				float ydelta = dpitchdeg;
				targetFocus.x += xyfactor * (xdelta * Mathf.Cos (yawrad) + ydelta * Mathf.Sin (yawrad));
				targetFocus.z += xyfactor * (-xdelta * Mathf.Sin (yawrad) + ydelta * Mathf.Cos (yawrad));
			}
		}
		
		if ((mb == 1) && (action == MouseButtonAction.DOWN)) {
			draggingGroundPoint = false;
			Ray ray = cam.ScreenPointToRay (Input.mousePosition);
			if (ray.direction.y < -0.1f) {
				// Drag mode starts only if the ray hits the plane at focus height in front of the
				// camera.
				double lambda = (focus.y - ray.origin.y) / ray.direction.y;
				if (lambda > 0) {
					draggingGroundPoint = true;
					clickGroundPt [0] = ray.origin.x + lambda * ray.direction.x;
					clickGroundPt [1] = focus.y;
					clickGroundPt [2] = ray.origin.z + lambda * ray.direction.z;
				}
			}
		}

		return true;
		
	}
	
	public override void UpdateCam () {
		// No active race means the camera is not updated at all.
		if (StateController.Instance.getActiveYachtRace() == null)
			return;
		
		if(cameraInterfaceLink){
			// While blending, the target slides toward the group centre by lerpValue. Otherwise it
			// snaps to the centre. If the framer is missing, it is fetched again and used next
			// frame.
			if(bLerpZero){
				getCameraInterfaceValues();				
				targetFocus = Vector3.Slerp(targetFocus, cameraCenter, lerpValue);
			}else{
				localCameraOffset = Vector3.zero;
				getCameraInterfaceValues();				
				targetFocus = cameraCenter;
			}
			
		}else{
			cameraInterfaceLink = CameraFramer.Instance;
		}
		
		if ((zoomFactor != 1f)) {
			targetDist = targetDist * zoomFactor;
		}
		if(guiZoomFactor != 1f){
			targetDist *= guiZoomFactor;
			guiZoomFactor = 1f;
		}
		
		targetDist = Mathf.Clamp(targetDist, minZoom, maxZoom);
		targetY = ClampAngle(targetY, yMinLimit, yMaxLimit);
		x = targetX;
		y = targetY;
		distance = targetDist;		
		// Focus eases by focusSpeed times the larger of frame and race delta, clamped to 1; for
		// example 2 × 0.02 moves it 4% of the gap each frame.
		focus = Vector3.Lerp (focus, targetFocus, focusSpeed * Mathf.Clamp01(Mathf.Max(Time.deltaTime, StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime)));
		Quaternion rotation = Quaternion.Euler (y, x, 0);
		if(bLerpZero){
			if(bLerpAngle){
				rotation = Quaternion.Lerp(rotation, targetAngle, lerpValue);
				// Writing the blended angle back to the targets keeps the camera at that angle
				// once the blend ends.
				targetX = rotation.eulerAngles[1];
				targetY = ClampAngle(rotation.eulerAngles[0], yMinLimit, yMaxLimit);
			}
		}
		// Places the camera distance units behind the focus along the view, shifted sideways by
		// frameOffset scaled with distance.
		position = rotation * new Vector3 (0, 0, -distance) + focus + camTrans.right*distance*CameraFramer.Instance.frameOffset;
		
		if(bLerpZero){ // playing the lerp to a new location and zoom
			lerpValue = Mathf.Clamp01(lerpValue + Mathf.Clamp01(Mathf.Max(Time.deltaTime, StateController.Instance.getActiveYachtRace().RaceTimeLink.raceDeltaTime)) * retargetSpeed);
			if(cameraInterfaceLink){
				// A floor of 10 keeps the blended distance at least 30.
				if(groupRadius < 10f){
					groupRadius = 10f;
				}
				distance = Mathf.Lerp(distance, groupRadius*3, lerpValue);
				targetDist = distance;
				position = rotation * new Vector3 (0, 0, -distance) + focus + camTrans.right*distance*CameraFramer.Instance.frameOffset;
			}
			// Blending from the current transform by a growing lerpValue lands exactly on the
			// target when lerpValue reaches 1.
			camTrans.position = Vector3.Slerp(camTrans.position, position, lerpValue);
			camTrans.rotation = Quaternion.Lerp (camTrans.rotation, rotation, lerpValue);
			if (lerpValue >= 1) {
				bLerpZero = false;
				bLerpAngle = false;
			}
		} else { // Just updating as usual
			camTrans.rotation = rotation;
			camTrans.position = position;
		}
		
		if (useTerrainClippingSuggestions && terrain != null) {
			float camHeight = position.y;
			
			float nearClipPlane = 1;	
			float farClipPlane;
			float effectiveFieldOfView = 0.5f * cam.fieldOfView * Mathf.Deg2Rad;
			float cost = Mathf.Cos (effectiveFieldOfView);
			
            // Horizon distance over a sphere of radius 6.38E6; for a height of 100 this is about
            // 35722. Below zero height it falls back to 20000.
            farClipPlane = camHeight < 0 ? 20000f : ((float)System.Math.Sqrt(2 * camHeight * 6.38E6 + camHeight * camHeight));

            float waterHeight = -20;
            // The ray through the top centre of the view is measured to a plane at -20 and scaled
            // by cos of half the FOV. It is used only when it is positive and shorter than the
            // horizon distance.
            Ray upperScreenRay = cam.ViewportPointToRay (new Vector3 (.5f, 1f, 0));
            float upperScreenDist = (waterHeight - camHeight) / upperScreenRay.direction.y;
            upperScreenDist *= cost;
            if (upperScreenDist > 0 && upperScreenDist < farClipPlane) {
                farClipPlane = upperScreenDist;
            }
			
			cam.nearClipPlane = nearClipPlane;
			
			cam.farClipPlane = farClipPlane;
		}
	}

	public override void LateUpdateCam() {
		if( terrain == null )
			return;
		
		float camHeight = cam.transform.position.y;
		
		float nearClipPlane = cam.nearClipPlane;
		float farClipPlane = cam.farClipPlane;
		
		float effectiveFieldOfView = 0.5f * cam.fieldOfView * Mathf.Deg2Rad;
		float cost = Mathf.Cos (effectiveFieldOfView);
		
		// The terrain suggestion is taken only if it lies between the current near and far planes.
		float terrainNearClip = terrain.GetNearClipOfDrawnQuads();
		if(terrainNearClip > nearClipPlane && terrainNearClip < farClipPlane){
			nearClipPlane = terrainNearClip;
		}
		
		// Water plane height is hardcoded since I don't seem to be able to get unity to return the water object's transform
		
		float waterHeight = 0;
		// Grab distance to water plane
		if (camHeight > waterHeight) {
			// The bottom-centre ray distance to the water plane, scaled by cos of half the FOV,
			// can only pull the near plane closer.
			Ray lowerScreenRay = cam.ViewportPointToRay (new Vector3 (.5f, 0, 0));
			float lowerScreenDist = (waterHeight - camHeight) / lowerScreenRay.direction.y;
			lowerScreenDist *= cost;
			if (lowerScreenDist > 0 && lowerScreenDist < nearClipPlane) {
				nearClipPlane = lowerScreenDist;
			}
		}
		
		// Caps the near plane at half the camera height.
		nearClipPlane = Mathf.Min( cam.transform.position.y / 2.0f, nearClipPlane);
		
		cam.nearClipPlane = nearClipPlane;
	}

	public void MoveFocus(float dx, float dy) {
	}

	public override bool ReceiveMouseScroll(float scrollValue) {
		// For example, a scroll of 0.1 with zoomSpeed 1 gives 0.9, which cuts the distance by 10%
		// each frame.
		zoomFactor = (1 - scrollValue * zoomSpeed);
		return true;
	}
}
