using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Resource loader.
/// Loads textures, spites, asset bundles or
/// other sorts of resources.
/// 
/// Checks local persistent data path for
/// previously cached files, and saves new
/// downloads to cache for reuse.
/// </summary>
public class ResourceLoader
{
	/// <summary>
	/// Results land in these public fields because a coroutine cannot return a value; read them
	/// once the coroutine has finished.
	/// </summary>
	public Texture2D thisTex;
	public Sprite thisSprite;
	public AssetBundle thisAssetBundle;
	public float progress;

	public byte[] zipFile = new byte[]{};
	
	/// <summary>
	/// Starts true. Only the terrain and asset bundle loaders set it to false when they begin.
	/// </summary>
	public bool bIsDone = true;
	public string error = string.Empty;

    /// <summary>
    /// Attempt to find and use a texture, caching is enabled by default
    /// </summary>
    /// <param name="thisItem">This item.</param>
    public IEnumerator findTexture(string thisItem)
    {
        thisTex = null;
        // Resources lookup uses only the bare file name, so "icons/boat.png" looks for "boat". A
        // built-in resource with that name wins over both cache and server.
        string fileSimple = Path.GetFileNameWithoutExtension(thisItem);
        Texture2D resObj = Resources.Load(fileSimple, typeof(Texture2D)) as Texture2D;
        if (resObj != null)
        {
            thisTex = resObj;
            yield return null;
            bIsDone = true;
            yield break;
        }
        //Try to download the resources from outside the build
        string persistentPath = Path.Combine(Application.persistentDataPath, thisItem);
        Debug.Log("\tpersistentPath: " + persistentPath);

        //if the item has already been cached, grab it instead
        if (File.Exists(persistentPath))
        {
            Debug.Log(fileSimple + " Exists");
            Texture2D tex;
            WWW filewww = new WWW(FileLoadManager.Instance.FormatFolderString(persistentPath));
            while (!filewww.isDone)
            {
                yield return null;
            }
            yield return null;

            // A failed cache read, or one that yields no texture, falls through to the server
            // download below.
            if (filewww.error != null)
            {
                Debug.Log("E:\tthisItem persistent download error: " + filewww.error);
                filewww.Dispose();
                bIsDone = true;
            }
            else
            {
                tex = filewww.texture;
                if (tex != null)
                {
                    Debug.Log("Persistent download of " + fileSimple + " successful");
                    thisTex = tex;
                    bIsDone = true;
                    yield break;
                }
            }
        }
        Debug.Log(fileSimple + " Does Not Exist");
        //If the file wasn't cached archived, download it and cache it
        {
            // The item path is appended to dataPath as is, with no separator added.
            WWW newfilewww = new WWW(StateController.Instance.dataPath + thisItem);

            Texture2D tex;
            yield return newfilewww;

            // On a download error, thisTex stays null and nothing is cached.
            if (newfilewww.error != null)
            {
                Debug.Log("E:\tthisItem download error: " + newfilewww.error);
                Debug.Log(newfilewww.url);
                // file was not successfully downloaded
                yield break;
            }
            // A non-readable texture keeps no CPU-side copy of its pixels, so scripts cannot read
            // them back.
            tex = newfilewww.textureNonReadable;

            // Only non-empty responses are cached. FileMode.Create overwrites any older copy at
            // the same path.
            if (newfilewww.bytes.Length > 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(persistentPath));
                FileStream saveFile = new FileStream(persistentPath, FileMode.Create);
                saveFile.Write(newfilewww.bytes,0,newfilewww.bytes.Length);
                saveFile.Close();
                Debug.Log("Cache saved: " + tex);
                Debug.Log("\tSavePath: " + persistentPath);
            }
            thisTex = tex;
        }
        bIsDone = true;
        yield return null;
    }
    /// <summary>
    /// Attempt to find and use a texture, caching is enabled by default
    /// </summary>
    /// <param name="thisItem">This item.</param>
    public IEnumerator findTexture(string basePath, string thisItem)
    {
        // Here basePath is the full download URL. thisItem only names the Resources asset and the
        // cache file. A Resources hit returns without waiting a frame.
        thisTex = null;
        string fileSimple = Path.GetFileNameWithoutExtension(thisItem);
        Texture2D resObj = Resources.Load(fileSimple, typeof(Texture2D)) as Texture2D;
        if (resObj != null)
        {
            thisTex = resObj;
            yield break;
        }

        //Try to download the resources from outside the build
        string persistentPath = Path.Combine(Application.persistentDataPath, thisItem);
        Debug.Log("\tpersistentPath: " + persistentPath);

        //if the item has already been cached, grab it instead
        if (File.Exists(persistentPath))
        {
            Debug.Log(fileSimple + " Exists");
            Texture2D tex;
            WWW filewww = new WWW(FileLoadManager.Instance.FormatFolderString(persistentPath));
            while (!filewww.isDone)
            {
                yield return null;
            }
            yield return null;

            if (filewww.error != null)
            {
                Debug.Log("E:\tthisItem persistent download error: " + filewww.error);
                filewww.Dispose();
                bIsDone = true;
            }
            else
            {
                tex = filewww.texture;
                if (tex != null)
                {
                    Debug.Log("Persistent download of " + fileSimple + " successful");
                    thisTex = tex;
                    bIsDone = true;
                    yield break;
                }
            }
        }
        Debug.Log(fileSimple + " Does Not Exist");

        //If the file wasn't cached archived, download it and cache it
        {
            WWW newfilewww = new WWW(basePath);

            Texture2D tex;
            yield return newfilewww;

            if (newfilewww.error != null)
            {
                Debug.Log("E:\tthisItem download error: " + newfilewww.error);
                Debug.Log(newfilewww.url);
                // file was not successfully downloaded
                yield break;
            }
            // Unlike the single-argument overload, this keeps a readable texture.
            tex = newfilewww.texture;

            if (newfilewww.bytes.Length > 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(persistentPath));
                FileStream saveFile = new FileStream(persistentPath, FileMode.Create);
                saveFile.Write(newfilewww.bytes,0,newfilewww.bytes.Length);
                saveFile.Close();
                Debug.Log("Cache saved: " + tex);
                Debug.Log("\tSavePath: " + persistentPath);
            }
            
            thisTex = tex;
        }
        bIsDone = true;
        yield return null;
    }
    /// <summary>
    /// Attempt to find and use a sprite asset, caching is enabled by default
    /// </summary>
    /// <param name="thisItem">This item.</param>
    public IEnumerator findSprite(string thisItem)
    {
        thisSprite = null;
        string fileSimple = Path.GetFileNameWithoutExtension(thisItem);
        Sprite resObj = Resources.Load(fileSimple, typeof(Sprite)) as Sprite;
        if (resObj != null)
        {
            thisSprite = resObj;
            yield break;
        }
        //Try to download the resources from outside the build
        string persistentPath = Path.Combine(Application.persistentDataPath, thisItem);
        Debug.Log("\tpersistentPath: " + persistentPath);

        //if the item has already been cached, grab it instead
        if (File.Exists(persistentPath))
        {
            Debug.Log(fileSimple + " Exists");
            Sprite sprite;
            WWW filewww = new WWW(FileLoadManager.Instance.FormatFolderString(persistentPath));
            while (!filewww.isDone)
            {
                yield return null;
            }
            yield return null;

            if (filewww.error != null)
            {
                Debug.Log("E:\tthisItem persistent download error: " + filewww.error);
                filewww.Dispose();
                bIsDone = true;
            }
            else
            {
                // The sprite spans the whole texture, with its pivot at the centre. Each read of
                // texture makes a new one, so it is read once.
                Texture2D fileTex = filewww.texture;
                sprite = Sprite.Create(fileTex, new Rect(0, 0, fileTex.width, fileTex.height), new Vector2(0.5f, 0.5f));
                if (sprite != null)
                {
                    Debug.Log("Persistent download of " + fileSimple + " successful");
                    thisSprite = sprite;
                    bIsDone = true;
                    yield break;
                }
            }
        }
        Debug.Log(fileSimple + " Does Not Exist");

        {
            WWW newfilewww = new WWW(StateController.Instance.dataPath + thisItem);

            Sprite sprite;
            yield return newfilewww;

            if (newfilewww.error != null)
            {
                Debug.Log("E:\tthisItem download error: " + newfilewww.error);
                Debug.Log(newfilewww.url);
                // file was not successfully downloaded
                yield break;
            }
            Texture2D newTex = newfilewww.texture;
            sprite = Sprite.Create(newTex, new Rect(0, 0, newTex.width, newTex.height), new Vector2(0.5f, 0.5f));
            if (newfilewww.bytes.Length > 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(persistentPath));
                FileStream saveFile = new FileStream(persistentPath, FileMode.Create);
                saveFile.Write(newfilewww.bytes,0,newfilewww.bytes.Length);
                saveFile.Close();
                Debug.Log("Cache saved: " + sprite);
                Debug.Log("\tSavePath: " + persistentPath);
            }
            thisSprite = sprite;
        }
        bIsDone = true;
        yield return null;
    }
	/// <summary>
	/// Finds the universal terrain file. This should not be a part of the default build, version will need to be updated
	/// when the file is active, and previous cached versions will need to be deleted if the version updates.
	/// </summary>
	/// <returns>The universal terrain file.</returns>
	/// <param name="serverPath">Server path.</param>
	/// <param name="thisItem">This item.</param>
	public IEnumerator findUniversalTerrain(string serverPath, string thisItem, bool bPrecache, int version)
	{
		// Clearing zipFile matters, because the download below is only kept if zipFile is still
		// empty.
		bIsDone = false;
		if(zipFile.Length > 0)
		{
			zipFile = new byte[]{};
		}

		//build file path based on version
		string persistentPath = Path.Combine(Application.persistentDataPath, version+thisItem);

		//if cache is on, try to download this file from cache
		if(bPrecache)
		{
			// The cache is read only with bPrecache. Otherwise the file always comes from
			// serverPath.
			string fileSimple = Path.GetFileNameWithoutExtension(thisItem);
			// Cache file names are prefixed with the version: version 3 and "terrain.zip" give
			// "3terrain.zip".
			Debug.Log("\tpersistentPath: " + persistentPath);
			//if the item has already been cached, grab it instead
			if(File.Exists(persistentPath))
			{
				Debug.Log(fileSimple + " Exists");
				WWW filewww = new WWW(FileLoadManager.Instance.FormatFolderString(persistentPath));
				while(!filewww.isDone)
				{
					yield return null;	
				}
				yield return null;
				
				if(filewww.error != null)
				{
					Debug.Log("E:\tthisItem persistent download error: " + filewww.error);
					filewww.Dispose();
					bIsDone = true;
				}
				else
				{
					zipFile = filewww.bytes;
					bIsDone = true;
					yield break;
				}
			}
			Debug.Log(fileSimple + " Does Not Exist");
		}

		//otherwise, download this file.
		{
			// Status goes to UI_MainMenuHandler when it exists, else to NGUI_MainMenuHandler.
			WWW newfilewww = new WWW(serverPath);

            if (UI_MainMenuHandler.Instance != null)
            { UI_MainMenuHandler.Instance.setHardSet("Downloading Terrain...", 0); }
            else
            { NGUI_MainMenuHandler.Instance.setHardLoadingDetails("Downloading Terrain...", 0, false); }

			// The loop also ends on error. Progress is scaled by 1.3 and clamped, so the bar is
			// full at about 77% of the download (0.77 × 1.3 ≈ 1).
			while(!newfilewww.isDone && newfilewww.error == null)
			{
                if (UI_MainMenuHandler.Instance != null)
                { UI_MainMenuHandler.Instance.setLoadingDetails("Downloading Terrain...", Mathf.Clamp01(newfilewww.progress * 1.3f)); }
                else
                {
                    NGUI_MainMenuHandler.Instance.setLoadingDetails("Downloading Terrain...", Mathf.Clamp01(newfilewww.progress * 1.3f));
                }
                yield return null;
            }

            if (UI_MainMenuHandler.Instance != null)
            { UI_MainMenuHandler.Instance.setHardLoadingDetails("Downloading Terrain...", 1, true); }
            else
            { NGUI_MainMenuHandler.Instance.setHardLoadingDetails("Downloading Terrain...", 1, true); }

            yield return newfilewww;

			// Only the terrain and asset bundle loaders record the failure in error.
			if(newfilewww.error != null)
			{
				Debug.Log("E:\tthisItem download error: " + newfilewww.error);
				Debug.Log(newfilewww.url);
				// file was not successfully downloaded
				error = newfilewww.error;
				bIsDone = true;
				yield break;
			}
			
			if(zipFile.Length == 0)
			{
				zipFile = newfilewww.bytes;
				//If caching, the file is cached and old unused versions are deleted.
				if(bPrecache)
				{
					SaveBytesAsFile(persistentPath, newfilewww.bytes);
					// Removes older versions 1 to version-1: version 3 deletes "1terrain.zip" and
					// "2terrain.zip". A version of 1 or less deletes nothing.
					for(int i=1;i<version;i++)
					{
						string oldRoadBundle = Path.Combine(Application.persistentDataPath, i+thisItem);
						if(File.Exists(oldRoadBundle))
						{
							Debug.Log("Removing old terrain file: " + oldRoadBundle);
							File.Delete(oldRoadBundle);
						}
					}
				}
			}
		}
		yield return null;
		bIsDone = true;
	}
    /// <summary>
    /// Finds an asset bundle. This should not be a part of the default build, version will need to be updated
    /// when the file is active, and previous cached versions will need to be deleted if the version updates.
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="serverPath">Server path.</param>
    /// <param name="thisItem">This item.</param>
    public IEnumerator findAssetBundle(string serverPath, string thisItem, bool bPrecache, int version)
	{
		bIsDone = false;
		// Unload(true) also destroys every object already loaded from the previous bundle.
		if(thisAssetBundle != null)
		{
			thisAssetBundle.Unload(true);
		}

		//build file path based on version
		string persistentPath = Path.Combine(Application.persistentDataPath, version+thisItem);

		//if cache is on, try to download this file from cache
		if(bPrecache)
		{
			string fileSimple = Path.GetFileNameWithoutExtension(thisItem);
			// Bundled Resources are checked only when bPrecache is set.
			AssetBundle ab = Resources.Load(fileSimple, typeof(AssetBundle)) as AssetBundle;
			if (ab != null)
			{
				thisAssetBundle = ab;
				bIsDone = true;
				yield break;
			}
			
			Debug.Log("\tpersistentPath: " + persistentPath);
			//if the item has already been cached, grab it instead
			if(File.Exists(persistentPath))
			{
				Debug.Log(fileSimple + " Exists");
				WWW filewww = new WWW(FileLoadManager.Instance.FormatFolderString(persistentPath));
				while(!filewww.isDone)
				{
					yield return null;	
				}
				yield return null;
				
				if(filewww.error != null)
				{
					Debug.Log("E:\tthisItem persistent download error: " + filewww.error);
					filewww.Dispose();
					bIsDone = true;
				}
				else
				{
					thisAssetBundle = filewww.assetBundle;
					bIsDone = true;
					yield break;
				}
			}
			Debug.Log(fileSimple + " Does Not Exist");
		}

		//otherwise, download this file.
		{
			WWW newfilewww = new WWW(serverPath);

            // Uses the same terrain label and 1.3 progress scaling as findUniversalTerrain.
            if (UI_MainMenuHandler.Instance != null)
            { UI_MainMenuHandler.Instance.setHardSet("Downloading Terrain...", 0); }
            else
            { NGUI_MainMenuHandler.Instance.setHardLoadingDetails("Downloading Terrain...", 0, false); }

			while(!newfilewww.isDone && newfilewww.error == null)
            {
                if (UI_MainMenuHandler.Instance != null)
                { UI_MainMenuHandler.Instance.setLoadingDetails("Downloading Terrain...", Mathf.Clamp01(newfilewww.progress * 1.3f)); }
                else
                {
                    NGUI_MainMenuHandler.Instance.setLoadingDetails("Downloading Terrain...", Mathf.Clamp01(newfilewww.progress * 1.3f));
                }
                yield return null;
            }
            if (UI_MainMenuHandler.Instance != null)
            { UI_MainMenuHandler.Instance.setHardLoadingDetails("Downloading Terrain...", 1, true); }
            else
            { NGUI_MainMenuHandler.Instance.setHardLoadingDetails("Downloading Terrain...", 1, true); }

            yield return newfilewww;

			if(newfilewww.error != null)
			{
				Debug.Log("E:\tthisItem download error: " + newfilewww.error);
				Debug.Log(newfilewww.url);
				// file was not successfully downloaded
				error = newfilewww.error;
				bIsDone = true;
				yield break;
			}
			
			if(thisAssetBundle == null)
			{
				thisAssetBundle = newfilewww.assetBundle;
				//If caching, the file is cached and old unused versions are deleted.
				if(bPrecache)
				{
					// Caches the raw bytes under the versioned name and deletes older versions, as
					// for terrain.
					SaveBytesAsFile(persistentPath, newfilewww.bytes);
					for(int i=1;i<version;i++)
					{
						string oldRoadBundle = Path.Combine(Application.persistentDataPath, i+thisItem);
						if(File.Exists(oldRoadBundle))
						{
							Debug.Log("Removing old terrain file: " + oldRoadBundle);
							File.Delete(oldRoadBundle);
						}
					}
				}
			}
		}
		yield return null;
		bIsDone = true;
	}

	void SaveBytesAsFile(string fPath, byte[] arr)
	{
		Debug.Log("Saving Binary file to: " + fPath);
		Directory.CreateDirectory(Path.GetDirectoryName(fPath));
		File.WriteAllBytes(fPath, arr);
	}

	/// <summary>
	/// With fullUnload true, assets loaded from the bundle are destroyed too. With false they stay,
	/// and so does the bundle reference.
	/// </summary>
	public void Dispose(bool fullUnload)
	{
		if(thisAssetBundle != null)
		{
			thisAssetBundle.Unload(fullUnload);

			//full unloads must regenerate the asset bundle each time it is called
			Debug.Log("Disposing AssetBundle (and thus terrain)");
			if(fullUnload)
			{
				thisAssetBundle = null;
			}
		}
	}
}
