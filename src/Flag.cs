using UnityEngine;

/// <summary>
/// A flag texture and icon, found by FlagManager under its acronym.
/// </summary>
public abstract class Flag : MonoBehaviour {
	public string acronym;

	public abstract Texture2D Tex { get; }

	public abstract Texture2D Icon { get; }
}
