using UnityEngine;

/// <summary>
/// One audio channel of a media source and the button shown for it.
/// </summary>
public class mediaChannel
{
	public int channel;
	public GameObject attachedButton;
}
