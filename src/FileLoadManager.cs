/*
 * Resolves a platform data folder and loads files from it through coroutines. Awake makes the
 * first instance the singleton and starts Initialize, which reads settings.xml beside the
 * application data, chooses the path separator, sets folder and then raises initialized. GetFile
 * packs a request and starts DownloadFile. DownloadFile waits for initialized and a free slot,
 * builds the URL with FormURL, and passes the WWW, or null on error, to the request's callback
 * with its feed-through object.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public delegate void WWWLoaded(WWW www, object load);

public enum FileType
{
    GL0,
    GL1,
    MANIFEST,
    TRIANGLES,
	EVENTSETTINGS,
	EVENTEQUIPMENT,
	ADHOCREQUEST,
	COURSEDATA,
	TERRAIN
}

public struct FileRequest
{
    public FileType type;
    public string file;
    public WWWLoaded wwwld;
    public object feedThroughData;
}

public class FileLoadManager : MonoBehaviour
{
    #region Singleton
    static FileLoadManager instance = null;
    public static FileLoadManager Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion

	public const string FORWARDSLASH = "/";
	public const string BACKSLASH = "\\";

    /// <summary>
    /// Counts requests still waiting in DownloadFile, while activeDownloadCount counts those whose
    /// WWW has started and not yet finished.
    /// </summary>
    public int queuedDownloadCount;
    public int activeDownloadCount;
    public int maxConcurrentDownloads = 10;

    public bool HasDownloadSlot
    {
        get
        {
            return queuedDownloadCount < maxConcurrentDownloads;
        }
    }

    public string folder = string.Empty;
    public string windowsEditorPlayerFolder = "C:/AlsaVio";
    public string windowsPlayerFolder = "C:/AlsaVio";

    public bool windowsEditorLoadFromDatapath;
    public bool windowsPlayerLoadFromDatapath;
    public bool osxPlayerLoadFromDatapath;
    public bool osxEditorLoadFromDatapath;
	public bool webPlayerLoadFromDatapath;

	public string webPlayerFolder;
    public string osxPlayerFolder;
    public string osxEditorPlayerFolder;

    public bool loadFromDataPath;
    public bool initialized;

    /// <summary>
    /// FormURL puts this between folder and file and swaps it in for each '/' in file; Initialize
    /// sets it per platform.
    /// </summary>
    string slash = "\\";

    void Awake()
    {
        // A duplicate destroys only this component, not its GameObject.
        if (instance)
        {
            Destroy(this);
            return;
        }

        instance = this;

        StartCoroutine(Initialize());
    }

    /// <summary>
    /// Each desktop and web case passes its own tag and fields by ref, so settings read from the
    /// file are written back to that platform's inspector fields. iPhone and unlisted platforms
    /// keep folder as set in the inspector but still raise initialized.
    /// </summary>
    IEnumerator Initialize()
    {
        WWW www;

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                break;
            case RuntimePlatform.OSXEditor:
                slash = "/";
                www = new WWW("file://" + Application.dataPath + slash + "settings.xml");

                yield return www;

                InitFolder(www, "osxeditorfolder", ref osxEditorPlayerFolder, ref osxEditorLoadFromDatapath);
                break;
            case RuntimePlatform.OSXPlayer:
                slash = "/";
                www = new WWW("file://" + Application.dataPath + slash + "settings.xml");

                yield return www;

                InitFolder(www, "osxplayerfolder", ref osxPlayerFolder, ref osxPlayerLoadFromDatapath);
                break;
            case RuntimePlatform.WindowsEditor:
                slash = "\\";
                www = new WWW("file://" + Application.dataPath + slash + "settings.xml");

                yield return www;

                InitFolder(www, "windowseditorfolder", ref windowsEditorPlayerFolder, ref windowsEditorLoadFromDatapath);

                break;
            case RuntimePlatform.WindowsPlayer:
                slash = "\\";

                www = new WWW("file://" + Application.dataPath + slash + "settings.xml");

                yield return www;
                InitFolder(www, "windowsplayerfolder", ref windowsPlayerFolder, ref windowsPlayerLoadFromDatapath);
                break;
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
                slash = "/";

                www = new WWW(Application.dataPath + slash + "settings.xml");

                yield return www;

                InitFolder(www, "webplayerfolder", ref webPlayerFolder, ref webPlayerLoadFromDatapath);
                break;
        }
        initialized = true;
    }

    void InitFolder(WWW www, string xmltag, ref string srcFolder, ref bool loadFromDataPath)
    {
        Debug.Log(www.url);


        // Without settings, folder comes from this platform's inspector values.
        if (www.error != null)
        {
            Debug.Log("error loading settings " + www.error);
            folder = loadFromDataPath ? Application.dataPath : srcFolder;
            return;


        }

        XMLParser xmlParser = new XMLParser();
        XMLNode settings = xmlParser.Parse(www.text);

        XMLNode setNode = settings.GetNode("settings>0");

        if (setNode != null)
        {
            // A missing platform tag leaves setNode null, and the inspector's values decide.
            setNode = setNode.GetNode(xmltag + ">0");

            if (setNode != null)
            {
                // An attribute that does not parse as a bool sets loadFromDataPath to false.
                bool.TryParse(setNode.GetValue("@usedatapath"), out loadFromDataPath);
                srcFolder = setNode.GetValue("@folder");
            }
        }


        folder = loadFromDataPath ? Application.dataPath : srcFolder;


    }

    void Update()
    {

    }

    public void GetFile(FileType type, string file, WWWLoaded wwwld, object feedThroughData)
    {
        FileRequest req = new FileRequest();

        req.type = type;
        req.file = file;
        req.wwwld = wwwld;
        req.feedThroughData = feedThroughData;

        StartCoroutine(DownloadFile(req));
    }
	
    public IEnumerator DownloadFile(FileRequest req)
    {
        // Polls once per frame until Initialize has finished and fewer than maxConcurrentDownloads
        // downloads are running.
        queuedDownloadCount++;

        while (!initialized || activeDownloadCount >= maxConcurrentDownloads)
        {
            yield return 0;
        }

        queuedDownloadCount--;
        activeDownloadCount++;

        WWW www = new WWW(FormURL(req.type, req.file, !Application.isWebPlayer));
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
            activeDownloadCount--;
            req.wwwld(null, req.feedThroughData);
            yield break;
        }

        // The slot is freed before the mouse wait, so another download can start while this result
        // is held back until both the left and right buttons are up.
        activeDownloadCount--;

        while (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            yield return 0;
        }

        req.wwwld(www, req.feedThroughData);
    }
	
	/// <summary>
	/// Overwrites the file at the unprefixed FormURL path; data must be a byte[] when binary is set
	/// and a string otherwise. A wrong type or an I/O error is caught and only logged, so the
	/// caller gets no failure signal; only the web-player check throws.
	/// </summary>
	public void WriteFile(FileType type, string file, object data, bool binary)
	{
		if (Application.isWebPlayer)
		{
			throw new Exception("Can't perform this operation in webplayer");
		}
		
		string dest = FormURL(type, file, false);
		
		try
		{
			if (binary)
			{
				byte[] fileData = (byte[])data;
	
				using (FileStream fs = new FileStream(dest, FileMode.Create))
				{
					using (BinaryWriter w = new BinaryWriter(fs))
					{
						w.Write(fileData);	
					}
				}	
			}
			else
			{
				string fdata = (string)data;
				
				using (StreamWriter fw = new StreamWriter(dest, false))
				{
					fw.Write(fdata);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);	
		}
	}

    public string FormURL(FileType type, string file, bool addPrefix)
    {
        string prepend = addPrefix ? "file://" : string.Empty;

        switch (type)
        {
            case FileType.ADHOCREQUEST:
                if (Application.isWebPlayer)
                {
                    return (prepend + folder + slash + file.Replace("/", slash));
                }

                return (prepend + file);
            case FileType.GL0:
                return (prepend + file);
			case FileType.EVENTEQUIPMENT:
			case FileType.MANIFEST:
			case FileType.TRIANGLES:
			case FileType.EVENTSETTINGS:
			case FileType.COURSEDATA:
			case FileType.TERRAIN:
				return (prepend + folder + slash + file.Replace("/", slash));
            default:
                Debug.Log("Unhandled Filetype: " + type.ToString());
                return string.Empty;
        }
    }

	/// <summary>
	/// A path under the event data folder, as a file:// URL when addPrefix is set.
	/// </summary>
	public string FormDownLoadFileString(string path, bool addPrefix)
	{
		// Joins with '/' whatever the platform separator: folder D:/data and path e1/a.txt give
		// D:/data/e1/a.txt plus any prefix.
		return (addPrefix ? "file://" : string.Empty) + folder + FORWARDSLASH + path;
	}

	public string FormDownLoadFileString(string eventFolder, string file, bool addPrefix = true)
	{
		return FormDownLoadFileString(eventFolder + FORWARDSLASH + file, addPrefix);
	}

	/// <summary>
	/// A local file path as a file:// URL.
	/// </summary>
	public string FormatFolderString(string path)
	{
		return "file://" + path;
	}

}
