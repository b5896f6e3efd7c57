using UnityEngine;

/// <summary>
/// Persistent-style holder of shared settings and debug counters, reached through Instance.
/// </summary>
public class GlobalSettings : MonoBehaviour {
	
	private static GlobalSettings instance = null;
	public static GlobalSettings Instance {
		get { return instance; }
	}
	
	public LayerMask mouseOverLayerMask;
	
	public bool drawBoundingBoxes;

	public Material quadMaterial;
	/// <summary>
	/// Each read creates a new material copy, which the caller must own and destroy.
	/// </summary>
	public Material QuadMaterialInstance {
		get { return Instantiate(quadMaterial); }
	}

	// DEBUG INFO
	public float MBytesLoaded; 		// how much memory is being used by textures
	public int TexturesLoaded;		// how many textures have been loaded
	public int MeshesLoaded;		// how many meshes have been created
	public int QuadsCreated;		// total number of quads created
	public int QuadsRenderedThisFrame; 	// how many quads were actually culled and rendered this frame
	public int QuadsRenderedLastFrame; 	// how many quads were actually culled and rendered last frame

	public Matrix4x4[] Submask;

	public Matrix4x4 One = new Matrix4x4();
		
	public int Quality {
		get { return QualitySettings.GetQualityLevel(); }
	}
	
	public void SetQuality (int quality) {
		QualitySettings.SetQualityLevel(quality);
	}
	
	public CTerrainObject TheTerrain;
	
	public GUIStyle Panel;
	public GUIStyle Button;
	
	void Awake () {
		// A later duplicate removes only this component, so Instance stays the first one.
		if (instance) {
			Destroy (this);
			return;
		}
		
		instance = this;
		
	}
	
	void Update () {
		// B toggles drawing bounding boxes.
		if (Input.GetKeyDown(KeyCode.B))
			drawBoundingBoxes = !drawBoundingBoxes;
	}
}
