/*
 * Serializable record of one audio stream: url, type, id, version and channel, plus playing and on
 * flags and an attached button.
 */
using System;
using UnityEngine;
[System.Serializable]
public class AudioInfo
{
	public string url;
	public string type;
	public string id;
	public int version;
	public int channel = -1; 
	public bool isPlaying;
	public bool isOn;
	public GameObject attachedButton;
    // constructor
    public AudioInfo(string url,string type,string id, int version, int channel)
	{
		this.url = url;
		this.type = type;
		this.id = id;
		this.version = version;
		this.channel = channel;
	}
}
