/*
 * Drives the main camera from an ordered list of camera behaviours, where only element 0 is
 * updated each frame and receives mouse, scroll and GUI zoom input. Start registers the singleton,
 * waits for the input manager before subscribing, and can seed a top-down follow behaviour. Most
 * view changes read the current focus from element 0, clear the list and install a single new
 * behaviour starting from the camera's present position. setCameraMode maps mode numbers to those
 * views, and mode 0 makes Update pick a new random view every randomReset seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class implements a stack of camera behaviours, the top of which is the "active behaviour". If a new behaviour is pushed on top of it
/// the active behaviour will stop being updated and the new top will take control of the camera. If the current behaviour is popped off the stack, the top
/// most behaviour will resume control of the camera.
/// </summary>

public class CameraManager:MonoBehaviour,MouseInputReceiver {
    public CTerrainObject terrain;
    public List<CameraBehaviour> behaviourQueue = new List<CameraBehaviour>();

    #region Properties
    private static CameraManager instance = null;

    public static CameraManager Instance {

        get { return instance; }

    }

    /// <summary>
	/// AutoInit initializes the camera when it starts with a follow behaviour looking straight down
    /// </summary>

    public bool autoInit = true;

    #endregion



    #region Methods


    /// <summary>
    /// A second instance logs an error and destroys itself so Instance keeps pointing at the first
    /// one.
    /// </summary>
    IEnumerator Start() {

        if (instance != null) {



            Debug.LogError("More than one instance of the WelsatroCameraManager");
            Destroy(this);
            yield break;

        }



        instance = this;


        // Subscribing needs the input manager singleton, so this polls once per frame until it
        // exists.
        while (InputManager.Instance == null) {
            yield return null;
        
        }

		InputManager.Instance.SubscribeToMouseActions(InputManager.InputOrder.CameraManager,this);
        

        if (autoInit) {
            Camera_Follow follow = new Camera_Follow(Camera.main,terrain);
            follow.setTargetAngle(Quaternion.Euler(90,0,0));
			Initialize(follow);
        }

    }



    public void Clear() {

        behaviourQueue.Clear();

    }



    public void Initialize(CameraBehaviour behaviour) {

        behaviourQueue.Add(behaviour);

    }

    /// <summary>
    /// The camera is placed distance units back along the rotation's forward axis from target. The
    /// transition runs first at index 0 for 3 seconds; its completion callback removes it, which
    /// leaves the follow behaviour at index 0.
    /// </summary>
    public void TransitionTo(Vector3 target, Quaternion rotation, float distance) {

        CameraTransition trans = new CameraTransition(this.GetComponent<Camera>(), target + rotation * new Vector3(0, 0, -distance), rotation, 3f);
        trans.CompleteCallback = TransitionCompleted;
        behaviourQueue.Clear();
        behaviourQueue.Add(trans);
        behaviourQueue.Add(new Camera_Follow(this.GetComponent<Camera>(), GlobalSettings.Instance.TheTerrain, target + rotation * new Vector3(0, 0, -distance), target));

        trans.Run = true;

    }

	/// <summary>
	/// This and the view setters below read behaviourQueue[0], so the list must hold at least one
	/// behaviour when they are called.
	/// </summary>
	public void retargetCamera(){
		Vector3 target = behaviourQueue[0].focus;
		behaviourQueue.Clear();
		Camera_Follow newthing = new Camera_Follow(Camera.main, this.terrain,Camera.main.transform.position,target);
		newthing.setRetarget();
		behaviourQueue.Add(newthing);
	}

	/// <summary>
	/// setMode becomes -1, so Update's random timer, which only runs while setMode is 0, stops.
	/// </summary>
	public void followTarget(Transform thisTarget,Collider thisCollider){
		setMode = -1;
		Vector3 target = behaviourQueue[0].focus;
		behaviourQueue.Clear();
		Camera_Target thething = new Camera_Target(Camera.main, this.terrain,Camera.main.transform.position,target);
		thething.setRetarget(thisTarget,thisCollider);
		behaviourQueue.Add(thething);
	}

    protected void TransitionCompleted(CameraBehaviour cb) {

        behaviourQueue.Remove(cb);
    }

	void setCameraAngle(Quaternion newTargetAngle){
		Vector3 target = behaviourQueue[0].focus;
		behaviourQueue.Clear();
		Camera_Follow newthing = new Camera_Follow(Camera.main, this.terrain,Camera.main.transform.position,target);
		newthing.setRetarget();
		newthing.setTargetAngle(newTargetAngle);
		behaviourQueue.Add(newthing);
	}
	
	public Transform currentTarget(){
		if(behaviourQueue[0] is Camera_Target){
			camTarget=((Camera_Target)(behaviourQueue[0])).target;
			return ((Camera_Target)(behaviourQueue[0])).target;
		}
		return null;
	}

	void setCameraPosition(Vector3 newPosition, Quaternion newTargetAngle ,float newDistance){
		Vector3 target = behaviourQueue[0].focus;
		behaviourQueue.Clear();
		Camera_Position newthing = new Camera_Position(Camera.main, this.terrain,Camera.main.transform.position,target);
		//force the camera to go to a prefab position
		newthing.setRetarget();
		newthing.setCameraView(newPosition, newTargetAngle ,newDistance);
		behaviourQueue.Add(newthing);
	}
	public void pingCamera(){
		// Only in random mode: it jumps to the wind-lock view, then restores setMode to 0 and
		// records 4 so the next random pick will differ from it.
		if(lastRandom != 4 && setMode==0){//add lock on wind camera if random and ping as a "pingcamera")
					setCameraMode(4);
					setMode=0;
					lastRandom=4;
		}
	}
	public void setCameraMode(int mode){
		setMode=mode;
		if(setMode == 0){
			// Random.Range with int arguments returns 2 to 7 here, and 7 is shifted to 11, so
			// random picks are 2, 3, 4, 5, 6 or 11 and never 1 or 12. The loop rejects a repeat of
			// lastRandom; for example, drawing 7 gives 11, which follows a boat.
			int randomStep = lastRandom;
			while(randomStep==lastRandom){
				//1. Course View, 2. Destination View, 3. Leg course view, 4. Lock on Wind, 5. Wind Upwind View, 6. Downwind View
				randomStep = Mathf.FloorToInt(Random.Range(2,8));
				if(randomStep > 6){
					randomStep += 4;
                }
            }
			lastRandom = randomStep;
			mode = randomStep;
		}
		if(StateController.Instance && StateController.Instance.getActiveYachtRace()){
			if(mode == 1 ){
				setCameraPosition(new Vector3(StateController.Instance.coastlineTarget[0],0,StateController.Instance.coastlineTarget[2]),Quaternion.Euler(85,0,0),15000);
			}
			if(mode == 2){
				Vector3[] legEnds = StateController.Instance.getLegEnds();
				float courseAngle = StateController.Instance.getCourseAngle();
				//y is forward/backwards
				Vector3 legCenter = (legEnds[0] + legEnds[1])/2;
				//rotate
				Quaternion rotate = Quaternion.Euler(0, courseAngle, 0);
				Vector3 c1 = rotate*(legEnds[0] - legCenter);
                Vector3 c2 = rotate*(legEnds[1] - legCenter);
				// Looks down the leg from the course heading, and the distance is 1.5 times the
				// leg length.
				setCameraPosition(legCenter,Quaternion.Euler(85,courseAngle,0),(legEnds[0]-legEnds[1]).magnitude*1.5f);
			}
			if(mode == 3){
				setCameraAngle(Quaternion.Euler(85,StateController.Instance.getCourseAngle(),0));
			}
			if(mode == 4){
				setCameraAngle(Quaternion.Euler(10,StateController.Instance.getActiveYachtRace().getWindRot()+90,0));
			}
			if(mode == 5){
				setCameraAngle(Quaternion.Euler(5,StateController.Instance.getActiveYachtRace().getWindRot(),0));
			}
			if(mode == 6){
				setCameraAngle(Quaternion.Euler(5,StateController.Instance.getActiveYachtRace().getWindRot()+180,0));
			}
			if(mode == 11){
				// Picks an index from 0 to Count minus 1, so the race must have at least one
				// yacht.
				int randWrap = Mathf.RoundToInt(Random.Range(0,StateController.Instance.getActiveYachtRace().yachts.Count));
				Instance.followTarget(StateController.Instance.getActiveYachtRace().yachts[randWrap].contr.viewTarget,
                StateController.Instance.getActiveYachtRace().yachts[randWrap].contr.gameObject.GetComponent<Collider>());
            }
			if(mode == 12){
				BuoyWrapper buoyPick = null;
                int iter = 0;
                // Up to 16 random draws look for a buoy that should be visible; if none is found,
                // the view is left unchanged.
                while (buoyPick==null && iter<16){
                    int randBuoy = Mathf.RoundToInt(Random.Range(0,StateController.Instance.getActiveYachtRace().Buoys.Count));
				    if(StateController.Instance.getActiveYachtRace().Buoys[randBuoy].contr.shouldBeVisible()){
					    buoyPick=StateController.Instance.getActiveYachtRace().Buoys[randBuoy];
				    }
                    iter++;
                }
                if(buoyPick != null)
                {
                    Vector3 buoyPos = buoyPick.contr.gameObject.transform.position - behaviourQueue[0].focus;
                    // The heading comes from the buoy's offset relative to the current focus,
                    // using its y and x components, plus 90 degrees.
                    float buoyRot = Mathf.Atan(buoyPos.y/buoyPos.x)*Mathf.Rad2Deg + 90;
                    setCameraAngle(Quaternion.Euler(5,buoyRot,0));
                }
			}
		}

	}
	/// <summary>
	/// Returns false with a zero position when no behaviour is active.
	/// </summary>
	public bool getCameraFocus(out Vector3 position){
		if(behaviourQueue.Count>0){
			position = behaviourQueue[0].camTarget();
			return true;
		}
		position = Vector3.zero;
		return false;
		
	}

    void Update() {

		if(StateController.Instance.getActiveYachtRace()){
			if(Input.GetKey(KeyCode.Keypad1)){
				setCameraMode(11);//boat
			}
			if(Input.GetKey(KeyCode.Keypad0)){
				setCameraMode(0);//random
			}
		}
		
		// randomTime starts at 0, so entering random mode triggers a pick on the first frame and
		// then every randomReset seconds.
		if(setMode==0 && randomTime < Time.time){
			randomTime = Time.time+randomReset;
			setCameraMode(0);
		}
		
		
		if(behaviourQueue.Count > 0) {
			behaviourQueue[0].UpdateCam();
		}
	}



    /// <summary>
    /// Runs after every Update, so the active behaviour can adjust the camera after other scripts
    /// have moved it.
    /// </summary>
    void LateUpdate() {
		
		if(behaviourQueue.Count > 0) {
			behaviourQueue[0].LateUpdateCam();
		}
	}





    #region MouseInputReceiver



    /// <summary>
    /// Input goes only to the active behaviour; with an empty list it reports the input as
    /// unhandled.
    /// </summary>
    public bool ReceiveMouseButton(int mb, MouseButtonAction action)
    {
        if (this.behaviourQueue.Count > 0)
        {
            return this.behaviourQueue[0].ReceiveMouseButton(mb, action);
        }
        return false;
    }

    public bool ReceiveMouseScroll(float scrollValue)
    {
        if (behaviourQueue.Count > 0)
        {
            return behaviourQueue[0].ReceiveMouseScroll(scrollValue);
        }
        return false;
    }

    public bool commandGUIZoom(float thisZoom){
        if (behaviourQueue.Count > 0)
        {
            return behaviourQueue[0].RecieveGUIZoom(thisZoom);
        }
		
        return false;
    }

    #endregion



    #endregion
    
	
	float randomReset = 10f;//command mid-race camera to occur at these intervals
	float randomTime;
	public Transform camTarget;
	public GameObject targetObject;
	/// <summary>
	/// Starting at -1 lets the first random pick accept any mode.
	/// </summary>
	public int lastRandom = -1;
	/// <summary>
	/// 0 means random cycling, -1 means following a target, and other values are the last requested
	/// mode.
	/// </summary>
	public int setMode = 1;
}
