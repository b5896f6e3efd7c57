/*
 * Turns a wing sail each frame toward an angle derived from the yacht's angle to the wind and
 * broadcasts the result as wingAngle. It is shown or hidden by whether its bit is set in the sails
 * mask. With manualOverride, angle is used directly after clamping and the mask is ignored.
 */
using UnityEngine;

public class WingParentMorph : reciever_Sail
{
	YachtRace yachtRaceLink;
	public int sailID = 1;
	public float MaxSailAngle;
	public bool manualOverride;
	public float angle;
	public float offsetAngle;
	public Transform baseTransformLink;
	Transform transformLink;
	float sailAngle;
	float targetAngle;
	Vector3 tempV;
	public bool zUp;
	private bool sailUsed;
	private Renderer rend;
	
	void Awake(){
		if(!baseTransformLink)
			baseTransformLink = transform.parent.parent.parent;
		
		transformLink = transform;
		// The renderer is fetched only off iPhone and Android, and Update toggles visibility only
		// on those same platforms.
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			rend = GetComponent<Renderer>();
	}

    private void Start()
    {
        yachtRaceLink = transform.root.GetComponent<YachtRace>();
    }

	public override void Sail(byte sails){
		if(manualOverride) return;
		// sailID is a bit flag, so with sailID 1 a mask of 3 marks the sail as used.
		sailUsed =  (sails & sailID) > 0;
	}
	
	void Update(){
		if(yachtRaceLink){
			angle = yachtRaceLink.getAngleToWind(baseTransformLink.eulerAngles.y);
		}
		
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{

			if(rend.enabled != sailUsed){
				rend.enabled = sailUsed;
				foreach(Transform child in transformLink)
                {
                    if(child.GetComponent<Renderer>())
						child.GetComponent<Renderer>().enabled = sailUsed;
                }
			}
            
		}
		 
		// Automatic mapping sends an angle of 180 to 0, 90 to MaxSailAngle / 2 and 0 to
		// MaxSailAngle, all clamped to ±MaxSailAngle.
		targetAngle = manualOverride ? Mathf.Clamp(angle, -MaxSailAngle, MaxSailAngle) :  Mathf.Clamp(-MaxSailAngle * (angle  - 180)/180 , -MaxSailAngle, MaxSailAngle);
        sailAngle = Mathf.LerpAngle(sailAngle, targetAngle, 5.0f * Time.deltaTime);
        tempV = transformLink.localEulerAngles;
		
		if(zUp){
			tempV.z = sailAngle - 90;
		}
		else {
			tempV.y = sailAngle + offsetAngle;
		}
		
		transformLink.localEulerAngles = tempV;
		
		BroadcastMessage("wingAngle", sailAngle, SendMessageOptions.DontRequireReceiver);
	}
}
