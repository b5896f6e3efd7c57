/*
 * Returns two fixed textures, set through public fields, as the flag's image and icon.
 */
using UnityEngine;

public class StaticFlag : Flag {
	
	public Texture2D tex;
	public Texture2D icon;
	
	//Flag Class
	public override Texture2D Tex {
		get { return tex; }
	}
	
	public override Texture2D Icon {
		get { return icon; }
	}
	
}
