/*
 * Builds a terrain hierarchy from an archive byte array. It reads a JSON index, creates one prefab
 * per entry, fills each from that entry's binary through fileWriter and optionally gives it a
 * texture, then activates the children. Any earlier terrain is destroyed and memory reclaimed
 * first, and the last instance to run Awake is exposed as Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class jsonFile
{
	/// <summary>
	/// Entries parsed from the index; each supplies mdl, and optionally img along with iX, iY and
	/// shader.
	/// </summary>
	public model[] elements;
}

public class UTRterrainLoader : MonoBehaviour 
{
	static UTRterrainLoader instance;
	public static UTRterrainLoader Instance {

		get
		{
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	string terrainFolder = "file:///Users/user/AppData/series/terrain/venue.utr";
	public GameObject terrainObjectPrefab;
	public Color transfCol = Color.white;

	public GameObject loadedTerrain;

	// Use this for initialization
	void Start () 
	{
	}

	byte[] reusableBuffer, reusableBuffer2, reusableBuffer3;

	public IEnumerator disposeTerrain()
	{
		Destroy(loadedTerrain);

		// Destroy is deferred to the end of the frame, so waiting one frame lets the terrain go
		// before unused assets are unloaded.
		yield return null;

		// clear up memory
		Resources.UnloadUnusedAssets();
		System.GC.Collect(0);
		System.GC.Collect(1);
		System.GC.Collect(2);
	}

	public IEnumerator loadTerrain(byte[] fileBytes, string terrainName)
	{
		if(loadedTerrain!=null)
		{
			yield return disposeTerrain();
		}

		loadedTerrain = new GameObject(terrainName);
		loadedTerrain.transform.SetParent(gameObject.transform);
		loadedTerrain.transform.localScale = Vector3.one;
		loadedTerrain.transform.localPosition = Vector3.zero;

		byte[] dbuff = lzma.decode2Buffer(string.Empty,"invt.json",null,fileBytes);
		
		jsonFile terrainContents = JsonUtility.FromJson<jsonFile>(System.Text.Encoding.UTF8.GetString(dbuff));
		yield return null;

		Debug.Log("Invt entries: " + terrainContents.elements.Length);

		for(int i = 0 ; i < terrainContents.elements.Length; i ++)
		{
			GameObject newTerrain = (GameObject)Instantiate(terrainObjectPrefab,gameObject.transform.position,gameObject.transform.rotation);
			newTerrain.name = terrainContents.elements[i].mdl;
			newTerrain.transform.SetParent( loadedTerrain.transform);
	
			// should be a bin and a jpg for each object -
	
			fileWriter thisFW = newTerrain.GetComponent<fileWriter>();
			// Waits for the import coroutine to finish, then for further frames until fileWriter
			// reports bDone.
			yield return StartCoroutine(thisFW.importObjectData(lzma.decode2Buffer(string.Empty,terrainContents.elements[i].mdl + ".bin",null,fileBytes)));


			while(!thisFW.bDone)
			{yield return null;}

			yield return null;

			// import the image.

			if(terrainContents.elements[i].img.Length > 0)
			{
				// LoadImage replaces the texture's size with the image's own, so iX and iY only
				// set the starting size.
				Texture2D newTexture = new Texture2D((int)terrainContents.elements[i].iX,(int)terrainContents.elements[i].iY);
				newTexture.LoadImage(lzma.decode2Buffer(string.Empty,terrainContents.elements[i].img,null,fileBytes));

				// An unknown shader name logs an error and falls back to Unlit/Texture.
				Shader ourShader = Shader.Find(terrainContents.elements[i].shader);
				if(ourShader == null)
				{
					Debug.LogError("No Shader Found");
					ourShader = Shader.Find("Unlit/Texture");
				}

				Material newMat = new Material(ourShader);
				newMat.mainTexture = newTexture;
				newTerrain.GetComponent<Renderer>().material = newMat;
			}
		}

		// once all terrain is loaded, switch on all the child elements
		if(this.loadedTerrain != null)
		{
			// Every child of the root is activated only after all entries have been processed.
			foreach(Transform t in this.loadedTerrain.transform)
			{
				t.gameObject.SetActive(true);	
			}
		}

		yield return null;

	}
}
