using UnityEngine;

/// <summary>
/// Puts the event's ocean texture, and where it lies, on the water material.
/// </summary>
public class cubeWaterDriver : MonoBehaviour
{
	private static cubeWaterDriver instance = null;
	public static cubeWaterDriver Instance { get { return instance; } }

	public Material waterMaterial;

	void Awake()
	{
		instance = this;
	}

	public void setTexture(Texture2D newTex)
	{
		waterMaterial.SetTexture("_MainTex", newTex);
	}

	public void setTexPosition(Vector4 texPosition)
	{
		waterMaterial.SetVector("_TexPosition", texPosition);
	}
}
