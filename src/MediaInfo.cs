using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The audio channels of one boat (key 255: the commentary feed), each shown as a button by
/// UI_audioControlMaster.
/// </summary>
public class MediaInfo
{
	public int boatKey;
	public string name;
	public Color colour;
	public List<mediaChannel> channels = new List<mediaChannel>();

	public MediaInfo(int boatKey, string name, Color colour)
	{
		this.boatKey = boatKey;
		this.name = name;
		this.colour = colour;
	}

	// Channels no longer listed lose their button, listed ones get a new or updated button.
	public void updateChannels(int[] theseChannels, bool bIsAudio)
	{
		UI_audioControlMaster master = GameObject.FindWithTag("UIObject").GetComponentInChildren<UI_audioControlMaster>();
		bool bCommentary = boatKey == 255;
		List<int> wanted = new List<int>(theseChannels);
		foreach (mediaChannel mc in channels.ToArray())
		{
			if (!wanted.Contains(mc.channel))
			{
				master.removeButton(mc);
				channels.Remove(mc);
			}
		}
		foreach (int ch in theseChannels)
		{
			mediaChannel mc = channels.Find(c => c.channel == ch);
			if (mc != null)
			{
				master.updateButton(mc, ch, name, colour, bCommentary);
			}
			else
			{
				mc = new mediaChannel();
				mc.channel = ch;
				mc.attachedButton = master.addButton(ch, name, colour, bCommentary);
				channels.Add(mc);
			}
		}
	}
}
