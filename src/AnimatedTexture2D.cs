using System;
using UnityEngine;

public class AnimatedTexture2D : MonoBehaviour
{
	public Texture2D[] targets;
	public float frameTime = 0.01f;
	private int idx;
	private float lastTime;
	public AnimatedTextureType type;
	public int playDirection = 1;
	private float currentTime;

	/// <summary>
	/// idx is wrapped by the length; an empty targets array throws.
	/// </summary>
	public Texture2D Current {
		get { return targets[idx % targets.Length]; }
	}

	public float Value {
		get { return (float)idx / (float)targets.Length; }
	}

	void Start()
	{
		// Random.Range with ints excludes the maximum, so the last frame is never the starting
		// one.
		idx = UnityEngine.Random.Range(0, targets.Length - 1);
	}

	void Update()
	{
		currentTime = Time.realtimeSinceStartup;
		if(currentTime - lastTime > frameTime) {
			switch(type) {
				case AnimatedTextureType.LOOP:
					// The loop wraps at Length, so every texture is shown. Example: 4 textures
					// cycle 0, 1, 2, 3.
					idx = (int)Mathf.Repeat(idx += playDirection, targets.Length);
					break;
				case AnimatedTextureType.FORWARDREVERSE:
					// Clamped at the ends; playDirection flips there, so the animation plays back
					// the other way.
					idx = Mathf.Clamp((idx += playDirection), 0, targets.Length - 1);
					if(idx == 0 || idx == targets.Length - 1) playDirection = -playDirection;
					break;
				default:
					break;
			}
			lastTime = currentTime;
		}
	}
}
