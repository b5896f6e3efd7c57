/*
 * Scrolls the texture layers of a water material. Each frame three UV offsets advance by their
 * rates times the frame time and are wrapped by CleanOffset. While the Renderer is enabled, they
 * are written to thisMaterial under the names in Primaries, Secondaries and CombineMask, and a
 * sine wave drives the Fader property.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateWater : MonoBehaviour
{
	
	public float CombineSinTime=2;
	
	public Vector2 PrimaryAnimRate;
	public Vector2 SecondaryAnimRate;
	public Vector2 CombineAnimRate;
	
	Vector2 uvPrimary=Vector2.zero;
	Vector2 uvSecondary=new Vector2(0.3f, 0.6f);
	Vector2 uvCombineMask=Vector2.zero;
	
	public string[] Primaries;
	public string[] Secondaries;
	public string[] CombineMask;
	
	public string WaterColorCombine="_Color";
	
	Vector3 DeepVector;

	public float fadeDegree=0.25f;
	public float fadePeriod=0.5f;
	float fadeAmount=0.5f;

	public AnimationCurve waterFadeControl=new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.5f));
	
	GameObject thisCamera;
	
	public string Fader;
	
	public Material thisMaterial;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	float SubChannelActiveBlend=0;
	float StartShine;
	float StartRefl;
	Color StartSpecular;

	/// <summary>
	/// Moves each component back by one when it passes ±1, e.g. 1.2 becomes 0.2 and -1.3 becomes
	/// -0.3. It takes only one step per call, and leaves exactly ±1 as it is.
	/// </summary>
	Vector2 CleanOffset(Vector2 newOffset)
	{
		if(newOffset.x<-1) { newOffset.x++; } else
		if(newOffset.x>1) { newOffset.x--; }
		if(newOffset.y<-1) { newOffset.y++; } else
		if(newOffset.y>1) { newOffset.y--; }
		return newOffset;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		float fDeltaTime=Time.deltaTime;

		uvPrimary=CleanOffset(uvPrimary+(PrimaryAnimRate*fDeltaTime)); //repeat(-1 to 1).
		uvSecondary=CleanOffset(uvSecondary+(SecondaryAnimRate*fDeltaTime));
		uvCombineMask=CleanOffset(uvCombineMask+(CombineAnimRate*fDeltaTime));

		
		// Offsets keep advancing while the renderer is disabled; only the material writes are
		// skipped.
		if(GetComponent<Renderer>().enabled) {
		
			for(int i=0; i<Primaries.Length; i++) {
				thisMaterial.SetTextureOffset(Primaries[i], uvPrimary);
			}
			for(int i=0; i<Secondaries.Length; i++) {
				// Secondaries receive the secondary offset relative to the primary, not the raw
				// offset.
				thisMaterial.SetVector(Secondaries[i], uvSecondary-uvPrimary);
			}
			for(int i=0; i<CombineMask.Length; i++) {
				thisMaterial.SetVector(CombineMask[i], uvCombineMask);
			}
		
			if(Fader!=null) {
				// With fadeDegree 0.25 the value swings between 0.25 and 0.75.
				fadeAmount=Mathf.Sin(Time.time*fadePeriod)*fadeDegree+0.5f;
				thisMaterial.SetFloat(Fader, fadeAmount);
			}
		
		}
	}
	
}
