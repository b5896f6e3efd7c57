using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Singleton wrapper for downloading data files in our app
/// </summary>
public class DatafileDownloader : MonoBehaviour
{
    /// <summary>
    /// Phantom static instance that does all the work
    /// </summary>
    private static DatafileDownloader instance = null;

    protected bool ready = false;

    /// <summary>
    /// Download component
    /// </summary>
    private WWW wwwFile;

    /// <summary>
    /// Pass up the static instance we refer to in code
    /// </summary>
    public static DatafileDownloader Instance
    {
        get
        {
            return instance;
        }
    }

    public bool Ready { get { return this.ready; } }

    // Use this for initialization
    public void Awake()
    {
        // First instance wins; later ones remove only their component, leaving their GameObject in
        // place.
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(GetComponent<DatafileDownloader>());
            Debug.LogError("Duplicate attempt to create a DatafileDownloader");
        }
    }

    /// <summary>
    /// Pass the download progress on to the loading screen
    /// </summary>
    public void UpdateDLProgress()
    {
        // wwwFile must be assigned before this is called.
        LoadSceneGUI.progress = wwwFile.progress;
    }

}
