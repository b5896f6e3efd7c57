/*
 * Abstract singleton base for boat-label drawers: the first instance persists across scenes and
 * duplicates remove their component. Subclasses implement Draw and DrawMarkIndents for a
 * YachtRace.
 */
using System;
using UnityEngine;

public abstract class BoatLabelDrawer : MonoBehaviour
{
	public static BoatLabelDrawer Instance {
		get {
			return BoatLabelDrawer.instance;
		}
	}

	public void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
		if(BoatLabelDrawer.instance) {
			UnityEngine.Object.Destroy(this.GetComponent<BoatLabelDrawer>());
			Debug.LogError("Duplicate attempt to create a Boat label Drawer");
			return;
		}
		BoatLabelDrawer.instance = this;
	}

	private static BoatLabelDrawer instance = null;

	public abstract void Draw(YachtRace race);

	public abstract void DrawMarkIndents(YachtRace race);
}
