/*
 * Flag whose texture and icon are both the current frame of the AnimatedTexture2D fetched in Awake
 * from the same GameObject.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AnimatedTexture2D)), Serializable()]
public class AnimatedFlag : Flag
{
	public AnimatedTexture2D flag;

	void Awake()
	{
		flag = GetComponent<AnimatedTexture2D>();
	}

	public override Texture2D Tex {
		get { return flag.Current; }
	}

	public override Texture2D Icon {
		get { return flag.Current; }
	}
}
