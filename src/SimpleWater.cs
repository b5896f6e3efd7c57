/*
 * Each frame, in play and edit mode, builds two wave matrices from scroll, rotation and scale
 * settings and writes them to _WaveMatrix and _WaveMatrix2 on the renderer's shared material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleWater : MonoBehaviour
{
	public Vector3 PrimaryRotationV3;
	public Vector3 SecondaryRotationV3;

	public Vector3 PrimaryScroll;
	public Vector3 SecondaryScroll;
	
	public Vector3 PrimaryScale;
	public Vector3 SecondaryScale;
	
	Vector3 PrimaryOffset;
	Vector3 SecondaryOffset;

	Quaternion PrimaryRotation;
	Quaternion SecondaryRotation;	

    // Update is called once per frame
    void Update()
    {
		// Offsets grow without wrapping and keep advancing even when the renderer or material is
		// missing.
		PrimaryOffset+=PrimaryScroll*Time.deltaTime;
		SecondaryOffset+=SecondaryScroll*Time.deltaTime;
		
		PrimaryRotation.eulerAngles=PrimaryRotationV3;
		SecondaryRotation.eulerAngles=SecondaryRotationV3;

        if (!GetComponent<Renderer>())
            return;

        // Writing sharedMaterial gives every renderer using this material the same matrices.
        Material material = GetComponent<Renderer>().sharedMaterial;
        if (!material)
            return;

        // TRS applies scale first, then rotation, then the offset as translation.
        Matrix4x4 waveMatrix = Matrix4x4.TRS(PrimaryOffset, PrimaryRotation, PrimaryScale);
        material.SetMatrix("_WaveMatrix", waveMatrix); // Primary.
		
        waveMatrix = Matrix4x4.TRS(SecondaryOffset, SecondaryRotation, SecondaryScale);
        material.SetMatrix("_WaveMatrix2", waveMatrix); // Secondary.

    }
}
