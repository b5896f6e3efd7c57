/*
 * Scene-persistent singleton that looks up flag textures by acronym. Start indexes the Flag
 * components under this object and keeps the first flag for each acronym. GetIcon and GetFlag
 * return blank for an unknown acronym.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagManager : MonoBehaviour {
	protected Dictionary<string, Flag> dicFlag;
	
	private static FlagManager instance = null;
	public static FlagManager Instance {
		get { return instance; }
	}

	public Texture2D blank;
	
	public void Awake () {
		DontDestroyOnLoad (this);

		if (instance) {
			Destroy (GetComponent<FlagManager>());
			Debug.LogError ("Duplicate attempt to create a file load manager");
		} else {
			instance = this;
		}
	}
	
	public void Start () {
		dicFlag = new Dictionary<string, Flag> ();
		Flag[] flagArr = GetComponentsInChildren<Flag>();
		foreach (Flag curFlag in flagArr) {
			if (!dicFlag.ContainsKey(curFlag.acronym))
				dicFlag.Add(curFlag.acronym, curFlag);
		}
	}

	/// <summary>
	/// Keys are stored as the flags give them but the query is lowercased, so only lowercase
	/// acronyms match; a call before Start finds no dictionary.
	/// </summary>
	public Texture2D GetIcon (string acronym) {
		if (dicFlag.ContainsKey(acronym.ToLower())) {
			return dicFlag[acronym.ToLower()].Icon;
		} else {
			return blank;
		}
	}

	public Texture2D GetFlag (string acronym) {
		if (dicFlag.ContainsKey(acronym.ToLower())) {
			return dicFlag[acronym.ToLower()].Tex;
		} else {
			return blank;
		}
	}
}
