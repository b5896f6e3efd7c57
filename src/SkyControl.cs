/*
 * Drives a skybox material and a sun light from a day-progress value. Start builds two curves from
 * dawnDuration; while updateSky is set, LateUpdate calls UpdateSkyBox every frame, blending the
 * sun colour, placing four flare matrices from the sun's yaw and setting the cloud and night
 * blends. SetDetails lets other code set sun rotation, light and flare directly.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SkyControl : MonoBehaviour {
	
	public bool updateSky;
	public float sunBrightness=1;
	public float clearness;

	public bool northernHemisphere=true;
	public float sunMiddayAngle=90f;
	public float sunMaxArc=45f;
	
	public float dayTime;
	
	public float dayProgress=0.5f;
	public float dawnDuration=0.1f;
	
		
	
	private AnimationCurve dawnSunFlareIntensity;
	private AnimationCurve dayNight;
	public Color sunFlare;
	public Color flareClear;

	public Color sunLow;
	public Color sunHigh;
	
	public Vector3 sunflareSpread;
	
	public Material skyboxMaterial;
	
	public GameObject sunObject;
	public LensFlare sunLense;
	
	public AnimationCurve sunFlareX;
	public AnimationCurve sunFlareY;
	public AnimationCurve sunFlareZ;
	
	void Start () {
		// Flare intensity rises from 0 to 1 over dawnDuration, holds, and drops to 0 at 1,
		// repeating up to 2. These curves are built only here, so later changes to dawnDuration
		// take effect only when Start runs again.
		dawnSunFlareIntensity=new AnimationCurve(new Keyframe(0,0), new Keyframe(dawnDuration, 1), new Keyframe(1-dawnDuration,1), new Keyframe(1,0), 
			new Keyframe(1+dawnDuration, 1), new Keyframe(2-dawnDuration,1), new Keyframe(2,0));
		// Night blend is 1 around progress 0, 1 and 2 and 0 between; with dawnDuration 0.1 it is 0
		// from 0.05 to 0.95.
		dayNight=new AnimationCurve(new Keyframe(-dawnDuration/2,1), new Keyframe(dawnDuration/2, 0), new Keyframe(1-dawnDuration/2,0), new Keyframe(1,1), new Keyframe(1+dawnDuration/2,0),
			new Keyframe(2-dawnDuration/2,0), new Keyframe(2+dawnDuration/2,1));
	}
	void SetSunFlare(float flareRotation) {

		// Wraps the angle into [-180,180), e.g. 270 becomes -90.
		if(flareRotation>=180) {flareRotation=-(360-flareRotation);}
		if(flareRotation<-180) {flareRotation=360+flareRotation;}

		Vector3 sunflareRotation=Vector3.zero;
		
		sunflareRotation.x=flareRotation/90;
		Matrix4x4 matrix=Matrix4x4.TRS(sunflareRotation,Quaternion.identity,sunflareSpread);		
		skyboxMaterial.SetMatrix("_FlareBack", matrix); //back
		
		sunflareRotation.x=(flareRotation-90)/90;
		matrix=Matrix4x4.TRS(sunflareRotation,Quaternion.identity,sunflareSpread);		
		skyboxMaterial.SetMatrix("_FlareLeft", matrix);

		sunflareRotation.x=(flareRotation+90)/90;
		matrix=Matrix4x4.TRS(sunflareRotation,Quaternion.identity,sunflareSpread);		
		skyboxMaterial.SetMatrix("_FlareRight", matrix);

		// Example: 45 degrees gives back 0.5, left -0.5, right 1.5 and front -1.5; the sign test
		// keeps the front offset within ±2.
		if(flareRotation>0) {sunflareRotation.x=(flareRotation-180)/90;}
		else {sunflareRotation.x=(flareRotation+180)/90;}
		matrix=Matrix4x4.TRS(sunflareRotation,Quaternion.identity,sunflareSpread);		
		skyboxMaterial.SetMatrix("_FlareFront", matrix);

	}
	/// <summary>
	/// Acts only when sunObject is set. The clearness parameter, not the field, sets the cloud
	/// blend: 1 gives black, 0 white.
	/// </summary>
	public void SetDetails(Vector3 sunRotation, float sunIntensity, float flareBrightness, Color sunColor, Color flareColor, float clearness) {
		if(sunObject) {
			
			sunObject.transform.eulerAngles=sunRotation;

			Light main=sunObject.GetComponent<Light>();
			main.intensity=sunIntensity;
			main.color=sunColor;
			
			
			LensFlare lf=sunObject.GetComponent<LensFlare>();
			lf.color=flareColor;
			lf.brightness=flareBrightness;
			
			skyboxMaterial.SetColor("_CloudCombine", Color.white*(1f-clearness));
		}
	}
	void UpdateSkyBox() {

		if(skyboxMaterial) {

			skyboxMaterial.SetColor("_SunColor", Color.Lerp(sunFlare, flareClear, dawnSunFlareIntensity.Evaluate(dayProgress)));


			// localEulerAngles yields 0 to 360 degrees, which SetSunFlare wraps first.
			if(sunObject) {SetSunFlare(sunObject.transform.localEulerAngles[1]);}

			skyboxMaterial.SetColor("_CloudCombine", Color.white*(1f-clearness));
			skyboxMaterial.SetColor("_NightCombine", Color.white*dayNight.Evaluate(dayProgress)); 
		}
	}
	public void setXMLData() {
		
	}
	
	void LateUpdate() {
		
		if(updateSky) {UpdateSkyBox();}
	}
}
