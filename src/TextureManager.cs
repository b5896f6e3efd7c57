using UnityEngine;

/// <summary>
/// Holds the named textures that boat patches without an image file refer to.
/// </summary>
public class TextureManager : MonoBehaviour
{
	private static TextureManager instance = null;
	public static TextureManager Instance { get { return instance; } }

	public Texture2D[] textures;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The texture of that name, or null when none has it.
	/// </summary>
	public Texture2D getTexture(string texName)
	{
		foreach (Texture2D thisTex in textures)
		{
			if (thisTex.name == texName)
				return thisTex;
		}
		return null;
	}
}
